using System;

namespace Module.Catalog.Models
{
    /// <summary>
    /// Data shape for one selectable option of a catalog item, with price, fee, weight and label
    /// fields. SelectMaterialItem turns the chosen option into an OrderItemDTO.
    /// </summary>
    public class CatalogOptionViewModel
    {
        public string CatalogOptionId { get; set; }
        public string CatalogOptionName { get; set; }
        public string Description { get; set; }
        public string AreaName { get; set; }
        public string PriceType { get; set; }
        public string Editor { get; set; }
        public string LastUpdated { get; set; }
        /// <summary>
        /// Also shown in the action sheet text next to CatalogOptionName and Quantifier.
        /// </summary>
        public decimal PricePerUnit { get; set; }
        public decimal  PercentTippingFee { get; set; }
        public decimal  AmountTippingFee { get; set; }
        public string Quantifier { get; set; }
        public string ImageUri { get; set; }
        public int WeightInGram { get; set; }
        public string Type { get; set; }
        public string SubType { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal Csr { get; set; }
        public string LabelName { get; set; }
    }
}

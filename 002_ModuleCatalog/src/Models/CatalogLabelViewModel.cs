/*
 * Data shape for one catalog label from the catalog service, with its pricing, fee and weight
 * values. SelectMaterialLabel copies most of these fields into an OrderItemDTO.
 */
using System;

namespace Module.Catalog.Models
{
    public class CatalogLabelViewModel
    {
        public string Type { get; set; }
        public string SubType { get; set; }
        public string CatalogLabelId { get; set; }
        public string Description { get; set; }
        public string Editor { get; set; }
        public string LastUpdated { get; set; }
        /// <summary>
        /// Name is copied into both OrderItemDTO.Name and OrderItemDTO.LabelName.
        /// </summary>
        public string Name { get; set; }
        public string AreaName { get; set; }
        public string PriceType { get; set; }
        public decimal PricePerUnit { get; set; }
        public decimal PercentTippingFee { get; set; }
        public decimal AmountTippingFee { get; set; }

        public decimal TotalPrice { get; set; }
        /// <summary>
        /// Copied into OrderItemDTO.Identifier.
        /// </summary>
        public string Quantifier { get; set; }
        public decimal Csr { get; set; }
        public int WeightInGram { get; set; }
        public string ImageUri { get; set; }
    }
}

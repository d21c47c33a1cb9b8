/*
 * Holds one line item of an order and converts it to the catalog OrderItemDTO, the item form used
 * by IssueDirectOrderCommand, PaymentMethodModel and ProcessSchedulePickupCommand.
 */
using System;
using Module.Catalog.Models;

namespace Module.Ordering.Models
{
    public class OrderItem
    {
        public string Id { get; set; }
        public int OrderId { get; set; }
        public string Type { get; set; }
        public string SubType { get; set; }
        public string Name { get; set; }
        public string OptionName { get; set; }
        public string Description { get; set; }
        public DateTime TimeStamp { get; set; }
        public int Quantity { get; set; }
        public string Identifier { get; set; }
        public decimal PricePerQuantity { get; set; }
        public string ImageUri { get; set; }
        public string LabelName { get; set; }
        public string PriceType { get; set; }
        public decimal Csr { get; set; }
        public decimal TippingFeeAmount { get; set; }
        public decimal TippingFeePercentage { get; set; }
        public int WeightInGram { get; set; }
        /// <summary>
        /// Computed on each read and never stored: Quantity 3 at PricePerQuantity 2.50 gives 7.50,
        /// with the int quantity widened to decimal before multiplying.
        /// </summary>
        public decimal TotalAmount => Quantity * PricePerQuantity;

        /// <summary>
        /// Copies fields one to one, except that the tipping fee pair becomes PercentageFee and
        /// AmountFee; Id, OrderId and TotalAmount are not copied, and both mode flags default to
        /// true.
        /// </summary>
        public OrderItemDTO ToDTO(bool isBuyMode = true, bool isEditMode = true)
        {
            return new OrderItemDTO()
            {
                Description = Description,
                Identifier = Identifier,
                ImageUri = ImageUri,
                Name = Name,
                OptionName = OptionName,
                PricePerQuantity = PricePerQuantity,
                Quantity = Quantity,
                Type = Type,                
                SubType = SubType,
                WeightInGram = WeightInGram,
                PercentageFee = TippingFeePercentage,
                AmountFee = TippingFeeAmount,
                TimeStamp = TimeStamp,
                Csr = Csr,
                LabelName = LabelName,
                PriceType = PriceType,
                IsBuyMode = isBuyMode,
                IsEditMode = isEditMode,
            };
        }
    }
}

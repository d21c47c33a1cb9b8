/*
 * Assigns a seller, by id and username, to the direct order with OrderId; it is the input to
 * IOrderingService.SetSellerDirectOrder and can be built empty or in one call.
 */
namespace Module.Ordering.Models
{
    public class SetSellerDirectOrderCommand
    {
        public SetSellerDirectOrderCommand()
        {
        }

        public SetSellerDirectOrderCommand(int orderId, string sellerId, string sellerUsername)
        {
            OrderId = orderId;
            SellerId = sellerId;
            SellerUsername = sellerUsername;
        }

        public int OrderId { get; set; }
        public string SellerId { get; set; }
        public string SellerUsername { get; set; }
    }
}

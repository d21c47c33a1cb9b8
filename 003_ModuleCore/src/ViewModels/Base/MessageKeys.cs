/*
 * Holds string constants used as message keys, so that each use of a key refers to one constant
 * instead of repeating a literal.
 */
namespace Module.Core.ViewModels.Base
{
    /// <summary>
    /// Each value is identical to its constant's name. When adding a key, give it a string that no
    /// existing constant uses, because two keys with the same value could not be told apart.
    /// </summary>
    public class MessageKeys
    {
        public const string DeleteOrderItem = "DeleteOrderItem";
        public const string AddOrderItem = "AddOrderItem";
        public const string PickupPlace = "PickupPlace";
        public const string AddOrderItemQuantity = "AddOrderItemQuantity";
        public const string DeleteOrderItemQuantity = "DeleteOrderItemQuantity";
        public const string OpenWebView = "OpenWebView";
        public const string ChangeTab = "ChangeTab";
        public const string ChangeMenuTab = "ChangeMenuTab";
        public const string Login = "Login";
        public const string ViewTransactionHistory = "ViewTransactionHistory";
        public const string ViewOrderDetails = "ViewOrderDetails";
        public const string ViewCatalogItem = "ViewCatalogItem";
        public const string SelectCatalogItem = "SelectCatalogItem";
        public const string SelectLabelItem = "SelectLabelItem";
        public const string DeleteBanking = "DeleteBanking";
        public const string BankingDeleted = "BankingDeleted";
        public const string BankingAdded = "BankingAdded";
        public const string SelectBanking = "SelectBanking";
        public const string SelectPrepaidOption = "SelectPrepaidOption";
        public const string SelectPhoneNumber = "SelectPhoneNumber";
        public const string SelectBillerCompany = "SelectBillerCompany";
        public const string SelectMenu = "SelectMenu";
        public const string Navigate = "Navigate";
    }
}

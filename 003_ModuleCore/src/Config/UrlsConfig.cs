/*
 * Each method returns the path, and the query where there is one, for one backend call as a plain
 * string, grouped by service area in nested static classes. Methods without arguments return a
 * fixed path. Methods with arguments pass every string argument through Esc before splicing it in,
 * so characters such as '&', '?', '/' or spaces stay inside their own segment or field. Nothing is
 * cached or shared, so the methods can be called in any order and from any thread.
 */
using System;

namespace Module.Core.Config
{
    /// <summary>
    /// Relative paths of the backend operations. Each is joined to its service endpoint in
    /// GlobalSetting with UriHelper.CombineUri; every value that goes into a path or query is escaped
    /// here.
    /// </summary>
    public static class UrlsConfig
    {
        /// <summary>
        /// Null becomes an empty string first because Uri.EscapeDataString throws on null; a null
        /// id therefore leaves an empty segment between the surrounding slashes. Escaping also
        /// covers '/', so "x/y" becomes "x%2Fy" and stays one segment, and "a b&amp;c" becomes
        /// "a%20b%26c".
        /// </summary>
        private static string Esc(string value) => Uri.EscapeDataString(value ?? string.Empty);

        /// <summary>
        /// Wallet operations, under GlobalSetting.WalletEndpoint (queries) and BaseWalletEndpoint
        /// (commands).
        /// </summary>
        public static class WalletOperations
        {
            /// <summary>
            /// The id goes into the path and the area into the query, each escaped on its own: id
            /// "u 1" with area "north" gives "/api/v1/wallets/user/u%201/main" style paths such as
            /// "/api/v1/wallets/user/u%201?area=north".
            /// </summary>
            public static string GetWalletsByUserId(string id, string area) => $"/api/v1/wallets/user/{Esc(id)}?area={Esc(area)}";
            public static string GetMainWalletByUserId(string id, string area) => $"/api/v1/wallets/user/{Esc(id)}/main?area={Esc(area)}";
            /// <summary>
            /// These three share the "/api/v1/wallets/user/{id}" prefix and differ only in the
            /// suffix after it.
            /// </summary>
            public static string GetCompanyWalletByUserId(string id) => $"/api/v1/wallets/user/{Esc(id)}/company";
            public static string GetWalletHistory(string id) => $"/api/v1/wallets/user/{Esc(id)}/history";
            public static string GetTransactionDetailsById(string id) => $"/api/v1/transactions/{Esc(id)}";
            /// <summary>
            /// Paths from here on in this class take no input, so nothing needs escaping.
            /// </summary>
            public static string FinnetActivation() => "/api/v1/wallets/finnet/activation";
            public static string FinnetConfirmation() => "/api/v1/wallets/finnet/confirmation";
            public static string DorvenorActivation() => "/api/v1/wallets/dorvenor/activation";
            public static string RequestTopup() => "/api/v1/wallets/topup";
            public static string RequestAuditTopup() => "/api/v1/wallets/topup/audit";
            public static string RequestWithdrawal() => "/api/v1/wallets/withdrawal";
            public static string RequestPG() => "/api/v1/wallets/pg";
            public static string GetAllBankingVendors() => "/api/v1/banking/vendors";
            public static string GetAllUserBankingById(string id) => $"/api/v1/banking/user/{Esc(id)}";
            public static string AddNewUserBanking() => "/api/v1/banking/add";
            public static string RemoveUserBanking() => "/api/v1/banking/remove";
        }

        /// <summary>
        /// Biller operations, under GlobalSetting.WalletEndpoint (bills) and BaseWalletEndpoint
        /// (payments).
        /// </summary>
        public static class BillerOperations
        {
            /// <summary>
            /// Every query value is escaped separately, so a product "A&amp;B" gives
            /// "product=A%26B" and cannot open a new field.
            /// </summary>
            public static string GetPrepaidCreditByProduct(string product, string vendor) => $"/api/v1/biller/prepaid/credit?product={Esc(product)}&vendor={Esc(vendor)}";
            public static string GetPrepaidInternetByProduct(string product, string vendor) => $"/api/v1/biller/prepaid/internet?product={Esc(product)}&vendor={Esc(vendor)}";
            public static string PayPrepaidMobile() => "/api/v1/biller/prepaid/mobile/pay";
            public static string GetPrepaidElectricity(string customerNo, string vendor) => $"/api/v1/biller/prepaid/electricity?customerNo={Esc(customerNo)}&vendor={Esc(vendor)}";
            public static string PayPrepaidElectricity() => "/api/v1/biller/prepaid/electricity/pay";
            public static string GetPrepaidElectricityDetails() => "/api/v1/biller/prepaid/electricity/details";
            public static string GetPostpaidElectricity(string customerNo, string vendor) => $"/api/v1/biller/postpaid/electricity?customerNo={Esc(customerNo)}&vendor={Esc(vendor)}";
            public static string PayPostpaidElectricity() => "/api/v1/biller/postpaid/electricity/pay";
            public static string GetPostpaidTelkom(string customerNo, string vendor) => $"/api/v1/biller/postpaid/telkom?customerNo={Esc(customerNo)}&vendor={Esc(vendor)}";
            public static string PayPostpaidTelkom() => "/api/v1/biller/postpaid/telkom/pay";
            public static string GetPostpaidPDAMList(string vendor) => $"/api/v1/biller/postpaid/pdam/list?vendor={Esc(vendor)}";
            /// <summary>
            /// The three values keep the order customerNo, product, vendor.
            /// </summary>
            public static string GetPostpaidPDAM(string customerNo, string product, string vendor) => $"/api/v1/biller/postpaid/pdam?customerNo={Esc(customerNo)}&product={Esc(product)}&vendor={Esc(vendor)}";
            public static string PayPostpaidPDAM() => "/api/v1/biller/postpaid/pdam/pay";
            public static string GetPostpaidMobileList(string vendor) => $"/api/v1/biller/postpaid/mobile/list?vendor={Esc(vendor)}";
            /// <summary>
            /// productCodes and companyCodes each arrive as one string, so any separator inside
            /// them is escaped too; a comma, for example, reaches the server as %2C.
            /// </summary>
            public static string GetPostpaidMobile(string customerNo, string productCodes, string companyCodes, string vendor) => $"/api/v1/biller/postpaid/mobile?customerNo={Esc(customerNo)}&productCodes={Esc(productCodes)}&companyCodes={Esc(companyCodes)}&vendor={Esc(vendor)}";
            public static string PayPostpaidMobile() => "/api/v1/biller/postpaid/mobile/pay";
            /// <summary>
            /// amountBill is sent as the text it is given; a plain digit string such as "10000"
            /// passes through Esc unchanged.
            /// </summary>
            public static string GetPostpaidBPJS(string customerNo, string amountBill, string vendor) => $"/api/v1/biller/postpaid/bpjs?customerNo={Esc(customerNo)}&amountBill={Esc(amountBill)}&vendor={Esc(vendor)}";
            public static string PayPostpaidBPJS() => "/api/v1/biller/postpaid/bpjs/pay";
        }

        /// <summary>
        /// Catalog operations, under GlobalSetting.CatalogEndpoint.
        /// </summary>
        public static class CatalogOperations
        {
            public static string GetMaterialGroup() => "/api/v1/catalog/groups";
            /// <summary>
            /// Items and labels take the same three query values in the same order.
            /// </summary>
            public static string GetMaterialItems(string subType, string areaName, string priceType) => $"/api/v1/catalog/items?subType={Esc(subType)}&areaName={Esc(areaName)}&priceType={Esc(priceType)}";
            public static string GetMaterialLabels(string subType, string areaName, string priceType) => $"/api/v1/catalog/labels?subType={Esc(subType)}&areaName={Esc(areaName)}&priceType={Esc(priceType)}";
        }

        /// <summary>
        /// Ordering operations, under GlobalSetting.BaseOrderingEndpoint.
        /// </summary>
        public static class OrderOperations
        {
            public static string ConfirmDirectOrder() => "/api/v1/orders/direct/confirm";
            public static string IssueDirectOrder() => "/api/v1/orders/direct/issue";
            public static string SetSellerDirectOrder() => "/api/v1/orders/direct/seller";
            /// <summary>
            /// The int is written by interpolation without escaping; 42 gives "/api/v1/orders/42".
            /// </summary>
            public static string GetOrderDetailById(int id) => $"/api/v1/orders/{id}";
            public static string GetWaitingPaymentOrderByUserId(string id) => $"/api/v1/orders/user/{Esc(id)}/waiting-payment";
            public static string GetOngoingOrderByUserId(string id) => $"/api/v1/orders/user/{Esc(id)}/ongoing";
            public static string GetHistoryOrdersByUserId(string id) => $"/api/v1/orders/user/{Esc(id)}/history";
            public static string CreateNewSchedulePickup() => "/api/v1/schedule-pickups/create";
            public static string ProcessSchedulePickup() => "/api/v1/schedule-pickups/process";
            public static string ProcessPaymentSchedulePickup() => "/api/v1/schedule-pickups/process-payment";
            public static string GetSchedulePickup(int orderId) => $"/api/v1/schedule-pickups/{orderId}";
            /// <summary>
            /// Both dates use the round-trip "o" format; a Local date carries an offset such as
            /// "+07:00", a Utc date ends in "Z", and an Unspecified one has neither. Escaping turns
            /// '+' into %2B and ':' into %3A, so the offset's '+' is not read as a space in the
            /// query.
            /// </summary>
            public static string GetOngoingSchedulePickupByQuery(string geocoding, DateTime startDate, DateTime endDate) => $"/api/v1/schedule-pickups/ongoing?geocoding={Esc(geocoding)}&startDate={Esc(startDate.ToString("o"))}&endDate={Esc(endDate.ToString("o"))}";
            public static string CreateNewSubscriptionPickup() => "/api/v1/subscriptions/create";
            public static string EditSubscriptionLocation() => "/api/v1/subscriptions/location";
            public static string Unsubscribe() => "/api/v1/subscriptions/unsubscribe";
            public static string GetSubscriptionInfo(string userId) => $"/api/v1/subscriptions/user/{Esc(userId)}/info";
            public static string GetSubscriptionId(string userId) => $"/api/v1/subscriptions/user/{Esc(userId)}/id";
            public static string GetSubscriptionPrice() => "/api/v1/subscriptions/price";
            /// <summary>
            /// The geocoding text is escaped like any other value; a comma inside it becomes %2C.
            /// </summary>
            public static string RetrieveAndNotifyNearbySubscription(string geocoding, string area) => $"/api/v1/subscriptions/nearby?geocoding={Esc(geocoding)}&area={Esc(area)}";
            public static string PickupSubscription() => "/api/v1/subscriptions/pickup";
            public static string GetCoverageSubscriptionPickup() => "/api/v1/subscriptions/coverage";
            public static string GetMCByUserId(string userId) => $"/api/v1/mc/user/{Esc(userId)}";
        }

        /// <summary>
        /// Account operations of the identity server, under GlobalSetting.BaseIdentityEndpoint.
        /// </summary>
        public static class IdentityOperations
        {
            /// <summary>
            /// Identity paths are all fixed and take no arguments.
            /// </summary>
            public static string VerifyLoginPhone() => "/api/v1/account/verify-login-phone";
            public static string VerifyPhone() => "/api/v1/account/verify-phone";
            public static string VerifyIsNotRegisteredDevice() => "/api/v1/account/verify-unregistered-device";
            public static string VerifyDevice() => "/api/v1/account/verify-device";
            public static string VerifyEmail() => "/api/v1/account/verify-email";
            public static string RegisterByPin() => "/api/v1/account/register";
            public static string ForgetPin() => "/api/v1/account/forget-pin";
            public static string ChangePin() => "/api/v1/account/change-pin";
            public static string UpgradeAccount() => "/api/v1/account/upgrade";
            public static string QueryUsers() => "/api/v1/users/query";
            public static string GetIdentity() => "/api/v1/identity";
        }
    }
}

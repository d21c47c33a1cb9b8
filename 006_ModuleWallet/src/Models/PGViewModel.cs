/*
 * Builds an HTML page whose hidden form posts order, user and location data to BaseUrl by itself.
 * Remark packs the payment method, four area levels, coordinates, user name and user id into a
 * pipe-delimited string, then Base64-encodes its UTF-8 bytes. Remark has no setter and is
 * recomputed from the current properties on every read. ToHTML HTML-encodes every value, Remark
 * included, and adds a script that submits the form after 500 milliseconds.
 */
using System.Globalization;
using System.Net;
using System.Text;

namespace Module.Wallet.Models
{
    public class PGViewModel
    {
        public string ProdDesc { get; set; }
        public string UserId { get; set; }
        public string UserName { get; set; }
        public string UserEmail { get; set; }
        public string UserContact { get; set; }
        public string PaymentMethod { get; set; }
        public string AreaLevel1 { get; set; }
        public string AreaLevel2 { get; set; }
        public string AreaLevel3 { get; set; }
        public string AreaLevel4 { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public string Remark
        {
            get
            {
                // Produces "Key=value|" pairs, each one ending with '|', and null properties
                // become empty values. Latitude and Longitude use the invariant culture, so the
                // decimal separator is a point whatever the device locale.
                string str = "PaymentMethod=" + PaymentMethod + "|AreaLevel1=" + AreaLevel1 + "|AreaLevel2=" + AreaLevel2 + "|AreaLevel3=" + AreaLevel3 + "|AreaLevel4=" + AreaLevel4 + "|Latitude=" + Latitude.ToString(CultureInfo.InvariantCulture) + "|Longitude=" + Longitude.ToString(CultureInfo.InvariantCulture) + "|UserName=" + UserName + "|UserId=" + UserId + "|";
                // Base64 output uses only letters, digits, '+', '/' and '=', none of which
                // HtmlEncode changes, so the posted Remark is the Base64 text itself.
                return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(str));
            }
        }
        public string RefNo { get; set; }
        public string Amount { get; set; }
        public string Currency { get; set; }
        public string BaseUrl { get; set; }

        /// <summary>
        /// UserId, PaymentMethod, the area levels and the coordinates are not posted as separate
        /// inputs; they reach the form only inside Remark. BaseUrl appears twice, as the form
        /// action and as a hidden field.
        /// </summary>
        public string ToHTML()
        {
            // HtmlEncode turns quotes into entities, so a value such as O'Neil becomes O&#39;Neil
            // and cannot end the single-quoted attribute early.
            return "<html><body><form name='form' action='" + WebUtility.HtmlEncode(BaseUrl) + "' method='post'>" +
                   "<input type='hidden' name='ProdDesc' value='" + WebUtility.HtmlEncode(ProdDesc) + "'/>" +
                   "<input type='hidden' name='UserName' value='" + WebUtility.HtmlEncode(UserName) + "'/>" +
                   "<input type='hidden' name='UserEmail' value='" + WebUtility.HtmlEncode(UserEmail) + "'/>" +
                   "<input type='hidden' name='UserContact' value='" + WebUtility.HtmlEncode(UserContact) + "'/>" +
                   "<input type='hidden' name='Remark' value='" + WebUtility.HtmlEncode(Remark) + "'/>" +
                   "<input type='hidden' name='RefNo' value='" + WebUtility.HtmlEncode(RefNo) + "'/>" +
                   "<input type='hidden' name='Amount' value='" + WebUtility.HtmlEncode(Amount) + "'/>" +
                   "<input type='hidden' name='Currency' value='" + WebUtility.HtmlEncode(Currency) + "'/>" +
                   "<input type='hidden' name='BaseUrl' value='" + WebUtility.HtmlEncode(BaseUrl) + "'/>" +
                   "</form><script>function submit(){document.form.submit();}setTimeout(submit, 500)</script></body></html>";

        }
    }
}

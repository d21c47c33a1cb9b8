/*
 * Carries the phone, one-time code, customer status code and customer name for the
 * FinnetConfirmation call.
 */
namespace Module.Wallet.Models
{
    public class FinnetConfirmationCommand
    {
        public FinnetConfirmationCommand()
        {
        }

        /// <summary>
        /// Copies all four arguments unchanged; CustStatusCode is a string, like custStatusCode on
        /// FinnetActivationResponse.
        /// </summary>
        public FinnetConfirmationCommand(string phone, string otp, string custStatusCode, string custName) : this()
        {
            Phone = phone;
            Otp = otp;
            CustStatusCode = custStatusCode;
            CustName = custName;
        }

        public string Phone { get; set; }
        public string Otp { get; set; }
        public string CustStatusCode { get; set; }
        public string CustName { get; set; }
    }
}

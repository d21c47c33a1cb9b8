/*
 * Wraps a single phone number as the request object for FinnetActivation.
 */
namespace Module.Wallet.Models
{
    public class FinnetActivationCommand
    {
        public FinnetActivationCommand()
        {
        }

        public FinnetActivationCommand(string phone) : this()
        {
            Phone = phone;
        }

        public string Phone { get; set; }
    }
}

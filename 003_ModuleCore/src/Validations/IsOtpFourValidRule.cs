/*
 * Passes when the string has exactly four characters of any kind; null fails and args is ignored.
 */
namespace Module.Core.Validations
{
    public class IsOtpFourValidRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public bool Check(string value, object args)
        {
            if (value == null) return false;

            return value.Length == 4;

        }
    }
}

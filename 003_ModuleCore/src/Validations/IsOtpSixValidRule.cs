/*
 * Passes when the string has exactly six characters of any kind; null fails and args is ignored.
 */
namespace Module.Core.Validations
{
    public class IsOtpSixValidRule : IValidationRule<string>
    {
        public string ValidationMessage { get; set; }

        public bool Check(string value, object args)
        {
            if (value == null) return false;

            return value.Length == 6;

        }
    }
}

/*
 * Passes only for text that parses as an int of 1 or more; args is ignored.
 */
namespace Module.Core.Validations
{
    public class IsNotZeroOrNegativeRule : IValidationRule<string>
    {
        public IsNotZeroOrNegativeRule()
        {

        }
        public string ValidationMessage { get; set; }
        public bool Check(string value, object args)
        {
            var val = 0;

            if (value == null) return false;

            // Surrounding spaces and a sign are allowed, so " 7 " passes while "0", "-3" and "7.5"
            // fail.
            if (!int.TryParse(value, out val))
            {
                return false;
            }

            if(val <= 0)
            {
                return false;
            }

            return true;
        }
    }
}

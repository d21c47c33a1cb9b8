/*
 * Passes when the value parses as an int no larger than the int in args. For args 100, "100"
 * passes and "101" fails.
 */
namespace Module.Core.Validations
{
    public class IsNotMoreThanRule : IValidationRule<string>
    {
        public IsNotMoreThanRule()
        {

        }
        public string ValidationMessage { get; set; }
        public bool Check(string value, object args)
        {
            var val = 0;
            var value2 = 0;

            if (args == null) return false;
            if (value == null) return false;

            // Null, non-numeric or out-of-range text on either side fails the check.
            if (!int.TryParse(value, out val))
            {
                return false;
            }

            if (!int.TryParse(args.ToString(), out value2))
            {
                return false;
            }

            if (val > value2)
            {
                return false;
            }

            return true;
        }
    }
}

/*
 * Checks that an integer string lies within an inclusive range given in args as "min|max".
 */
namespace Module.Core.Validations
{
    using System.Linq;

    public class IsNotLessAndNotMoreThanRule : IValidationRule<string>
    {
        public IsNotLessAndNotMoreThanRule()
        {

        }
        public string ValidationMessage { get; set; }
        public bool Check(string value, object args)
        {
            var val = 0;
            var first = 0;
            var second = 0;

            if (args == null) return false;
            if (value == null) return false;

            // The first and last segments are the bounds, so "1|10" accepts "1" through "10".
            // Without a '|' both bounds come from the same number, so "5" allows only 5; any
            // middle segments are ignored.
            var range = args.ToString().Split('|');

            // Non-numeric or out-of-range text for the value or either bound fails instead of
            // throwing.
            if (!int.TryParse(value, out val))
            {
                return false;
            }

            if (!int.TryParse(range.First(), out first))
            {
                return false;
            }

            if (!int.TryParse(range.Last(), out second))
            {
                return false;
            }

            if(val < first)
            {
                return false;
            }

            if(val > second)
            {
                return false;
            }

            return true;
        }
    }
}

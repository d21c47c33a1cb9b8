/*
 * Checks that a string's length lies within an inclusive range given in args as "min|max"; the
 * characters themselves are not inspected.
 */
namespace Module.Core.Validations
{
    using System;
    using System.Linq;
    public class LengthFromToDigitRule : IValidationRule<string>
    {
        public LengthFromToDigitRule()
        {

        }

        public string ValidationMessage { get; set; }

        public bool Check(string value, object args)
        {
            var val = value;
            var first = 0;
            var second = 0;

            if (args == null) return false;
            if (value == null) return false;

            // The first and last segments are the bounds: with "2|4", "abc" passes and "abcde"
            // fails. Without a '|' the one number is both bounds, and bounds that do not parse
            // fail.
            var range = args.ToString().Split('|');

            if (!int.TryParse(range.First(), out first))
            {
                return false;
            }

            if (!int.TryParse(range.Last(), out second))
            {
                return false;
            }

            if(val.Length < first)
            {
                return false;
            }

            if(val.Length > second)
            {
                return false;
            }

            return true;
        }
    }
}

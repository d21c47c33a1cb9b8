/*
 * Passes when non-blank text parses as a 32-bit int. "-42" passes, "4.2" fails, and "3000000000"
 * fails by overflow.
 */
using System;

namespace Module.Core.Validations
{
    public class OnlyNumberRule : IValidationRule<string>
    {
        public OnlyNumberRule()
        {

        }

        public string ValidationMessage { get; set; }

        public bool Check(string value, object args)
        {
            var v = value;

            if (value == null) return false;

            if (String.IsNullOrWhiteSpace(v)) return false;

            int out_int = 0;

            if (int.TryParse(v, out out_int)) return true;

            return false;
        }
    }
}

/*
 * Passes only when the value equals the string in args, with case-sensitive ordinal equality, and
 * is not blank; a null value or null args fails.
 */
using System;

namespace Module.Core.Validations
{
    public class IsEqualRule : IValidationRule<string>
    {
        public IsEqualRule()
        {

        }

        public string ValidationMessage { get; set; }

        public bool Check(string value, object args)
        {
            if (value == null) return false;

            var v = (string)value;

            if (args == null) return false;

            var r = (string)args;

            if (value != r) return false;

            return !String.IsNullOrWhiteSpace(v);
        }
    }
}

/*
 * Accepts text made only of ASCII letters and spaces. It also accepts null, empty or
 * whitespace-only input, so an unfilled field counts as valid.
 */
namespace Module.Core.Validations
{
    using System;
    using System.Text.RegularExpressions;

    public class OnlyLetterRule : IValidationRule<string>
    {
        public OnlyLetterRule()
        {

        }

        public string ValidationMessage { get; set; }

        public bool Check(string value, object args)
        {
            if (value == null)
            {
                value = "";
            }

            var v = value;

            // Accented letters, digits and punctuation fall outside the pattern: "Anna Lee"
            // passes, "Ann3" fails.
            if (Regex.IsMatch(v, "^[a-zA-Z ]+$"))
            {
                return true;
            }
            else
            {
                if (String.IsNullOrWhiteSpace(v))
                {
                    return true;
                }

                return false;
            }
        }
    }
}

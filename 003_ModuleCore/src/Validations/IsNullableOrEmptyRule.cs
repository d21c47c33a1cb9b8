/*
 * Accepts every value, null included, and ignores args, so this rule never adds an error.
 */
namespace Module.Core.Validations
{
    public class IsNullableOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value, object args)
        {
            return true;
        }
    }
}

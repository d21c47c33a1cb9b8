/*
 * Requires a non-blank string and ignores args. For any T other than string the as-cast yields
 * null, so the check fails.
 */
namespace Module.Core.Validations
{
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value, object args)
        {
            if (value == null) return false;

            var obj = value as string;

            return !string.IsNullOrWhiteSpace(obj);
        }
    }
}

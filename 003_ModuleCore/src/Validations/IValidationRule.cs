namespace Module.Core.Validations
{
    /// <summary>
    /// A rule a value must pass. args carries the rule's bounds or the value to compare with.
    /// </summary>
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value, object args);
    }
}

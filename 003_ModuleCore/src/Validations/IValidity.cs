namespace Module.Core.Validations
{
    /// <summary>
    /// Something whose value has been checked against its rules.
    /// </summary>
    public interface IValidity
    {
        bool IsValid { get; set; }
    }
}

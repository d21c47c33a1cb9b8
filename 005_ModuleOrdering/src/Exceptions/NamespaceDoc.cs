namespace Module.Ordering.Exceptions
{
    /// <summary>
    /// Exceptions of the ordering module; the ones in use come from Module.Core.Exceptions.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class NamespaceDoc
    {
    }
}

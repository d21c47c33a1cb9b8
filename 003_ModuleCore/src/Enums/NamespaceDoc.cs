namespace Module.Core.Enums
{
    /// <summary>
    /// Enumerations shared by the modules.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class NamespaceDoc
    {
    }
}

namespace Module.Core.Resources.Strings
{
    /// <summary>
    /// Text resources shared by the modules' screens.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class NamespaceDoc
    {
    }
}

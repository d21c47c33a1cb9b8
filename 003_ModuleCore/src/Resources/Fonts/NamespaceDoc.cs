namespace Module.Core.Resources.Fonts
{
    /// <summary>
    /// Font resources shared by the modules' screens.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class NamespaceDoc
    {
    }
}

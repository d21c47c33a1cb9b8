namespace Module.Core.Services.Navigation
{
    /// <summary>
    /// Navigation services shared by the modules.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class NamespaceDoc
    {
    }
}

namespace Module.Core.Services.Identity
{
    /// <summary>
    /// Identity services shared by the modules.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class NamespaceDoc
    {
    }
}

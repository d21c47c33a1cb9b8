namespace Module.Core.Services.RedirectNavigation
{
    /// <summary>
    /// Services that send the user on to outside pages and back.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class NamespaceDoc
    {
    }
}

namespace Module.Core.Base
{
    /// <summary>
    /// Base pages and view models shared by the app's shells.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class NamespaceDoc
    {
    }
}

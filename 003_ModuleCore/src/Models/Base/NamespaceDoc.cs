namespace Module.Core.Models.Base
{
    /// <summary>
    /// Base types of the models shared by the modules.
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal class NamespaceDoc
    {
    }
}

using System.Threading.Tasks;

namespace Module.Core.Services
{
    /// <summary>
    /// The installed app version and the store's.
    /// </summary>
    public interface IUpdateService
    {
        string VersionName { get; }

        string VersionCode { get; }

        /// <summary>
        /// True when the installed version is at least the one in the store.
        /// </summary>
        Task<bool> CheckVersion();

        Task OpenStore();
    }
}

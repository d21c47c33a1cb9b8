using System;
using System.Threading.Tasks;

namespace Module.Core.Models.User
{
    /// <summary>
    /// Sets up the PIN screen: its title, whether it offers to sign out, and what runs with the
    /// entered PIN (returning whether the PIN was taken).
    /// </summary>
    public class PinModel
    {
        public string Title { get; set; }
        public bool IsLogoutEnabled { get; set; }
        public Func<string, Task<bool>> NextCommand { get; set; }
    }
}

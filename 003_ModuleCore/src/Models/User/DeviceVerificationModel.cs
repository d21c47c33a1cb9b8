using System;
using System.Threading.Tasks;

namespace Module.Core.Models.User
{
    /// <summary>
    /// Sets up the one-time code screen: the text shown, the code length, what runs with the code
    /// and how a new code is asked for (returning whether one was sent).
    /// </summary>
    public class DeviceVerificationModel
    {
        public string Description { get; set; }
        public int MaxLength { get; set; }
        public Func<string, Task> NextAction { get; set; }
        public Func<Task<bool>> ResendAction { get; set; }
    }
}

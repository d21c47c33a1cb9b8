using System;
using System.Threading.Tasks;

namespace Module.Core.Services.SignalRHub
{
    /// <summary>
    /// The live connection to the server's notification hub, which pushes payment results.
    /// </summary>
    public interface ISignalRService
    {
        /// <summary>
        /// A payment or subscription payment failed; the handler gets the event as JSON.
        /// </summary>
        event Func<string, Task> ErrorCommand;

        /// <summary>
        /// A subscription payment went through; the handler gets the event as JSON.
        /// </summary>
        event Func<string, Task> SuccessCommand;

        Task ConnectAsync();

        Task DisconnectAsync();
    }
}

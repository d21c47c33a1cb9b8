using System;

namespace Module.Core.Events
{
    /// <summary>
    /// Events the platform raises for the shared screens.
    /// </summary>
    public static class GlobalEvents
    {
        /// <summary>
        /// An SMS meant for the app arrived (the platform's SMS receiver calls SendSMSReceived).
        /// </summary>
        public static event EventHandler<SMSEventArgs> OnSMSReceived;

        public static void SendSMSReceived(object sender, string message)
        {
            OnSMSReceived?.Invoke(sender, new SMSEventArgs(message));
        }
    }
}

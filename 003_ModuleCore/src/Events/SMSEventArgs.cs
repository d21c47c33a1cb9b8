using System;

namespace Module.Core.Events
{
    /// <summary>
    /// Text of an SMS the phone received for the app.
    /// </summary>
    public class SMSEventArgs : EventArgs
    {
        public SMSEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}

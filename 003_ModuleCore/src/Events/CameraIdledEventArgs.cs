using System;
using Module.Core.Models.Maps;

namespace Module.Core.Events
{
    /// <summary>
    /// The map camera came to rest at Position.
    /// </summary>
    public class CameraIdledEventArgs : EventArgs
    {
        public CameraIdledEventArgs(CameraPosition position)
        {
            Position = position;
        }

        public CameraPosition Position { get; }
    }
}

using Module.Core.Events;
using Module.Core.Models.Maps;
using System;
using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace Module.Core.Controls
{
    /// <summary>
    /// Map that passes camera moves between the shared view models and the platform renderer:
    /// SendMoveCamera asks the renderer to move, and the renderer reports where the camera came to
    /// rest through SendCameraIdled.
    /// </summary>
    public class CustomMap : Map
    {
        public CustomMap()
        {
            CustomPins = new List<CustomPin>();
        }

        public List<CustomPin> CustomPins { get; set; }

        public event EventHandler<CameraIdledEventArgs> CameraIdled;

        public event EventHandler<CameraUpdate> OnMoveCamera;

        public void SendMoveCamera(CameraUpdate cameraUpdate)
        {
            OnMoveCamera?.Invoke(this, cameraUpdate);
        }

        public void SendCameraIdled(CameraPosition position)
        {
            CameraIdled?.Invoke(this, new CameraIdledEventArgs(position));
        }
    }
}

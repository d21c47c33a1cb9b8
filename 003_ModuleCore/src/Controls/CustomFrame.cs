using Xamarin.Forms;

namespace Module.Core.Controls
{
    /// <summary>
    /// Frame with a radius for each corner. The Android renderer reads it and rounds the corners
    /// one by one.
    /// </summary>
    public class CustomFrame : Frame
    {
        public static new readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(CustomFrame));

        public new CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
    }
}

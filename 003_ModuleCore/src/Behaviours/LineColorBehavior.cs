using Xamarin.Forms;

namespace Module.Core.Behaviours
{
    /// <summary>
    /// Attached line colour for entries. The Android EntryLineColorEffect tints the entry's
    /// underline with it.
    /// </summary>
    public static class LineColorBehavior
    {
        public static readonly BindableProperty LineColorProperty =
            BindableProperty.CreateAttached("LineColor", typeof(Color), typeof(LineColorBehavior), Color.Default);

        public static Color GetLineColor(BindableObject view)
        {
            return (Color)view.GetValue(LineColorProperty);
        }
    }
}

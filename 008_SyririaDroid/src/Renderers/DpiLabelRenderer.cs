/*
 * Pins an Android label's text size to the Forms FontSize in density-independent pixels, so the
 * system font-scale setting does not enlarge it. The size is set again each time a new element
 * gets a native control and on every element property change.
 */
using System.ComponentModel;
using Android.Content;
using Android.Util;
using Android.Widget;
using Syriria.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Syriria.Droid.Renderers
{
    public class DpiLabelRenderer : LabelRenderer
    {
        public DpiLabelRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetFontSizeAgain();
            base.OnElementPropertyChanged(sender, e);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null && e.NewElement != null)
            {
                SetFontSizeAgain();
            }
        }

        private void SetFontSizeAgain()
        {
            var control = Control;
            var element = Element;

            if (control != null && element != null)
            {
                // Example: FontSize 14 gives 14 dip, which is 28 physical pixels on a screen of
                // density 2.0, whatever the user's font scale.
                control.SetTextSize(ComplexUnitType.Dip, (float)element.FontSize);
            }
        }
    }
}

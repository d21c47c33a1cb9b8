/*
 * Gives every Forms Entry a rounded, lightly shaded box in place of the native underline and sets
 * its text size in dip units from FontSize, so it ignores the system font scale. The size is
 * reapplied on each property change.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Syriria.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(DpiEntryRenderer))]
namespace Syriria.Droid.Renderers
{
    public class DpiEntryRenderer : EntryRenderer
    {
        public DpiEntryRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        /// <summary>
        /// The size is reapplied before the base handles the change, on every property change and
        /// not only on font changes.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetFontSizeAgain();
            base.OnElementPropertyChanged(sender, e);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);

            if (Control != null && e.NewElement != null)
            {
                //Hide underline
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);

                //Padding is neded to setStroke to work properly
                Control.SetPadding(40,20,20,20);

                //Stroke style 
                var strokeDrawable = new GradientDrawable();
                // Stroke width is 1 pixel, white; the fill is black at alpha 10 of 255 (about 4
                // percent), so the box only slightly darkens what lies behind it.
                strokeDrawable.SetStroke(1, Android.Graphics.Color.White);
                strokeDrawable.SetColor(Android.Graphics.Color.Argb(10, 0, 0, 0));
                // Radius of 20 pixels on every corner.
                strokeDrawable.SetCornerRadius(20); //20 for medium editor,input, 40 for bigger editor
                Control.SetBackground(strokeDrawable);

                // Only reached with a new element and a native control, since the styling and
                // sizing here both depend on them.
                SetFontSizeAgain();
            }
        }

        void SetFontSizeAgain()
        {
            var formsTextBox = Control;
            Entry textBox = Element;

            if (formsTextBox != null && textBox != null)
            {
                formsTextBox.SetTextSize(Android.Util.ComplexUnitType.Dip, (float)textBox.FontSize);
            }
        }
    }
}

/*
 * Gives every Forms Editor a rounded, lightly shaded box in place of the native underline. Its
 * text size is set in dip units from FontSize when the element attaches and on each property
 * change.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Widget;
using Syriria.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Editor), typeof(DpiEditorRenderer))]
namespace Syriria.Droid.Renderers
{
    public class DpiEditorRenderer : EditorRenderer
    {
        public DpiEditorRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetFontSizeAgain();
            base.OnElementPropertyChanged(sender, e);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Editor> e)
        {
            base.OnElementChanged(e);

            if (Control != null && e.NewElement != null)
            {
                //Hide underline
                Control.SetBackgroundColor(Android.Graphics.Color.Transparent);

                //Padding is neded to setStroke to work properly
                Control.SetPadding(40, 20, 20, 20);

                //Stroke style
                var strokeDrawable = new GradientDrawable();
                // One-pixel white border; Argb(10, 0, 0, 0) fills with black at alpha 10 of 255,
                // about 4 percent.
                strokeDrawable.SetStroke(1, Android.Graphics.Color.White);
                strokeDrawable.SetColor(Android.Graphics.Color.Argb(10, 0, 0, 0));
                // The corner radius is in pixels.
                strokeDrawable.SetCornerRadius(20); //20 for medium editor,input, 40 for bigger editor
                // This drawable becomes the background in place of the transparent colour set
                // above.
                Control.SetBackground(strokeDrawable);
            }

            // Runs outside the check above, so the size is set even when no new element arrives,
            // as long as the control and the current element exist.
            SetFontSizeAgain();
        }

        void SetFontSizeAgain()
        {
            var formsTextBox = Control;
            Editor textBox = Element;

            if (formsTextBox != null && textBox != null)
            {
                formsTextBox.SetTextSize(Android.Util.ComplexUnitType.Dip, (float)textBox.FontSize);
            }
        }
    }
}

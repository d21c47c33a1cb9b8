/*
 * Restyles every Forms Picker through the AppCompat picker renderer. The native field gets a dark
 * gray hint, a single line of text, a font from the app's assets, centred text and a stroke-only
 * background. Its text size is set in dip units on attach and on each property change.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Syriria.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(Picker), typeof(DpiPickerRenderer))]
namespace Syriria.Droid.Renderers
{
    public class DpiPickerRenderer : Xamarin.Forms.Platform.Android.AppCompat.PickerRenderer
    {
        public DpiPickerRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        /// <summary>
        /// Every property change reapplies the size before the base renderer processes it.
        /// </summary>
        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetFontSizeAgain();
            base.OnElementPropertyChanged(sender, e);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);

            var oldRenderable = e.NewElement;
            var newRenderable = Element;

            if (Control != null)
            {
                //Carry over attributes
                oldRenderable.TextColor = newRenderable.TextColor;
                oldRenderable.BackgroundColor = newRenderable.BackgroundColor;

                //Change hint color
                Control.SetHintTextColor(Android.Graphics.Color.DarkGray);

                //Wordwrapping
                Control.SetSingleLine(true);

                //Add font
                Control.SetTypeface(Typeface.CreateFromAsset(Context.Assets, "Mina/Mina-Regular.ttf"), TypefaceStyle.Normal);

                //Add outline
                Control.Gravity = GravityFlags.Center;


                // A zero stroke width means no visible border; the drawable takes the place of the
                // default background and its underline.
                var strokeDrawable = new GradientDrawable();
                strokeDrawable.SetStroke(0, Android.Graphics.Color.White);
                Control.SetBackground(strokeDrawable);

                SetFontSizeAgain();
            }
        }

        void SetFontSizeAgain()
        {
            var formsTextBox = Control;
            Picker textBox = Element;

            if (formsTextBox != null && textBox != null)
            {
                // FontSize is read as dip here, so a value of 14 stays 14 dip at any system font
                // scale.
                formsTextBox.SetTextSize(Android.Util.ComplexUnitType.Dip, (float)textBox.FontSize);
            }
        }
    }
}

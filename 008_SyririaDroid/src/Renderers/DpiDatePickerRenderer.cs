/*
 * Restyles every Forms DatePicker on Android. After the base renderer builds the native field, it
 * sets a dark gray hint, a font from the app's assets, centred text and a plain stroke background.
 * The text is sized in dip units at that point and on every property change.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Syriria.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(DatePicker), typeof(DpiDatePickerRenderer))]
namespace Syriria.Droid.Renderers
{
    public class DpiDatePickerRenderer : DatePickerRenderer
    {
        public DpiDatePickerRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetFontSizeAgain();
            base.OnElementPropertyChanged(sender, e);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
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

                //Add font
                Control.SetTypeface(Typeface.CreateFromAsset(Context.Assets, "Mina/Mina-Regular.ttf"), TypefaceStyle.Normal);

                //Add outline
                Control.Gravity = GravityFlags.Center;


                // A GradientDrawable with a zero-width stroke draws no border; it replaces the
                // default background, so the underline is gone.
                var strokeDrawable = new GradientDrawable();
                strokeDrawable.SetStroke(0, Android.Graphics.Color.White);
                Control.SetBackground(strokeDrawable);

                SetFontSizeAgain();
            }
        }

        /// <summary>
        /// Density-independent units keep the text the same physical size regardless of the system
        /// font-scale setting; nothing is set while either the control or the element is missing.
        /// </summary>
        void SetFontSizeAgain()
        {
            var formsTextBox = Control;
            DatePicker textBox = Element;

            if (formsTextBox != null && textBox != null)
            {
                formsTextBox.SetTextSize(Android.Util.ComplexUnitType.Dip, (float)textBox.FontSize);
            }
        }
    }
}

/*
 * Makes every Forms Button set its native text size in density-independent pixels, so the size
 * does not follow the system font-scale setting. The size is applied when the element attaches and
 * on each of its property changes.
 */
using System.ComponentModel;
using Android.Content;
using Syriria.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Button), typeof(DpiButtonRenderer))]
namespace Syriria.Droid.Renderers
{
    public class DpiButtonRenderer : ButtonRenderer
    {
        public DpiButtonRenderer(Context context) : base(context)
        {
            AutoPackage = false;
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            SetFontSizeAgain();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            SetFontSizeAgain();
            base.OnElementPropertyChanged(sender, e);
        }

        void SetFontSizeAgain()
        {
            var formsButton = Control;
            Button button = Element;

            if (formsButton != null && button != null)
            {
                // ToScaledPixel gives the Forms font size, which is then read as dip units rather
                // than sp.
                formsButton.SetTextSize(Android.Util.ComplexUnitType.Dip, button.Font.ToScaledPixel());
            }
        }
    }
}

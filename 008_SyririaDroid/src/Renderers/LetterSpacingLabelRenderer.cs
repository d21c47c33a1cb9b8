/*
 * Renders LetterSpacingLabel elements on Android, registered through the assembly attribute below.
 * When an element is attached, its LetterSpacing is copied to the native TextView, layout is
 * refreshed and the font size is pinned in dip as in DpiLabelRenderer. Later property changes only
 * set the size again, not the spacing.
 */
using System.ComponentModel;
using Android.Content;
using Android.Util;
using Android.Widget;
using Syriria.Droid.Renderers;
using Module.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(LetterSpacingLabel), typeof(LetterSpacingLabelRenderer))]
namespace Syriria.Droid.Renderers
{
    public class LetterSpacingLabelRenderer : LabelRenderer
    {
        protected LetterSpacingLabel LetterSpacingLabel { get; private set; }

        public LetterSpacingLabelRenderer(Context context) : base(context)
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

            // A null new element means the renderer is being detached, so nothing is read and
            // LetterSpacingLabel keeps the previous label.
            if (e.NewElement == null)
            {
                return;
            }

            // The cast throws unless the element is a LetterSpacingLabel. It is captured for each
            // new element, as a recycled renderer gets another label.
            LetterSpacingLabel = (LetterSpacingLabel)Element;

            var spacing = LetterSpacingLabel.LetterSpacing;
            // Android measures letter spacing in ems: 0.1 on 20-dip text adds about 2 dip between
            // characters.
            Control.LetterSpacing = spacing;
            UpdateLayout();

            SetFontSizeAgain();
        }

        private void SetFontSizeAgain()
        {
            var control = Control;
            var element = Element;

            if (control != null && element != null)
            {
                control.SetTextSize(ComplexUnitType.Dip, (float)element.FontSize);
            }
        }
    }
}

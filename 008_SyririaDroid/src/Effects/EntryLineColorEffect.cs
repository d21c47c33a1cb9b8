/*
 * Recolours the native text field's background by applying a colour filter to its background
 * drawable, using the line colour that LineColorBehavior holds for the element. The colour is
 * applied on attach and again whenever that colour property changes.
 */
using System;
using Android.Graphics;
using Android.Widget;
using Module.Core.Behaviours;
using Syriria.Droid.Effects;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ResolutionGroupName("SyririaApp")]
[assembly: ExportEffect(typeof(EntryLineColorEffect), nameof(EntryLineColorEffect))]
namespace Syriria.Droid.Effects
{
    /// <summary>
    /// Tints the native EditText background with the colour from LineColorBehavior; it is resolved
    /// as "SyririaApp.EntryLineColorEffect".
    /// </summary>
    public class EntryLineColorEffect : PlatformEffect
    {
        EditText control;

        protected override void OnAttached()
        {
            try
            {
                // The cast yields null for any native control that is not an EditText, and
                // UpdateLineColor then does nothing.
                control = Control as EditText;
                UpdateLineColor();
            }
            catch (Exception e) 
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Clearing the reference makes later property-change callbacks skip the update.
        /// </summary>
        protected override void OnDetached() => control = null;

        protected override void OnElementPropertyChanged(System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (args.PropertyName == LineColorBehavior.LineColorProperty.PropertyName)
            {
                UpdateLineColor();
            }
        }

        void UpdateLineColor()
        {
            try
            {
                if (control != null)
                {
                    var lineEditorColor = LineColorBehavior.GetLineColor(Element);
                    // SrcAtop paints the colour only over pixels the background already draws,
                    // keeping its shape and transparency; a null Background throws here and the
                    // error goes to App Center.
                    control.Background.SetColorFilter(lineEditorColor.ToAndroid(), PorterDuff.Mode.SrcAtop);
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
    }
}

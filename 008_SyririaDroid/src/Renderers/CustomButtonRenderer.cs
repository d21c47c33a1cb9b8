/*
 * Android renderer for the CustomButton control that keeps the native button's text gravity and
 * text size in step with the Forms element. When an element is attached, and again on every
 * property change, it recomputes gravity from the two alignment properties and reapplies the font
 * size in Dip units. AlignmentExtensions maps each Forms TextAlignment to an Android flag, and the
 * vertical and horizontal gravity results are OR-ed together into one Gravity value.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Module.Core.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CustomButton), typeof(Syriria.Droid.Renderers.CustomButtonRenderer))]
namespace Syriria.Droid.Renderers
{	
	public class CustomButtonRenderer : ButtonRenderer
	{
		public CustomButtonRenderer(Context context) : base(context)
		{
			AutoPackage = false;
		}

		protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Button> e)
		{
			// Base runs first so that the native Control exists before alignment and size are
			// applied to it.
			base.OnElementChanged(e);
			UpdateAlignment();
			SetFontSizeAgain();
		}

		protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{			
			if (e.PropertyName == CustomButton.VerticalTextAlignmentProperty.PropertyName ||
				e.PropertyName == CustomButton.HorizontalTextAlignmentProperty.PropertyName)
			{
				UpdateAlignment();
			}

			// Runs for every property name, not just font-related ones; unlike the alignment
			// update it has no filter.
			SetFontSizeAgain();

			base.OnElementPropertyChanged(sender, e);
		}

		private void SetFontSizeAgain()
		{
			Android.Widget.Button button = Control;
			Xamarin.Forms.Button myButton = Element;

			// Either may be null when no element is attached, and the call then does nothing.
			if (button != null && myButton != null)
			{
				button.SetTextSize(Android.Util.ComplexUnitType.Dip, myButton.Font.ToScaledPixel());
			}						
		}

		private void UpdateAlignment()
		{
			var button = Element as CustomButton;
			if (button == null || Control == null)
				return;

			// Gravity flags combine by bitwise OR: vertical Center with horizontal Start gives
			// CenterVertical | Left, so the text is centred top-to-bottom and sits flush left.
			Control.Gravity = button.VerticalTextAlignment.ToDroidVerticalGravity() | button.HorizontalTextAlignment.ToDroidHorizontalGravity();
		}
	}

	public static class AlignmentExtensions
	{
		public static Android.Views.TextAlignment ToDroidTextAlignment(this Xamarin.Forms.TextAlignment alignment)
		{
			switch (alignment)
			{
				case Xamarin.Forms.TextAlignment.Start:
					return Android.Views.TextAlignment.ViewStart;
				case Xamarin.Forms.TextAlignment.End:
					return Android.Views.TextAlignment.ViewEnd;
				case Xamarin.Forms.TextAlignment.Center:
					return Android.Views.TextAlignment.Center;
				default:
					// Only Start, End and Center are mapped; any other value, such as an undefined
					// cast integer, throws with that value in the message.
					throw new System.InvalidOperationException(alignment.ToString());
			}
		}

		public static GravityFlags ToDroidHorizontalGravity(this Xamarin.Forms.TextAlignment alignment)
		{
			switch (alignment)
			{
				case Xamarin.Forms.TextAlignment.Start:
					return GravityFlags.Left;
				case Xamarin.Forms.TextAlignment.End:
					return GravityFlags.Right;
				case Xamarin.Forms.TextAlignment.Center:
					return GravityFlags.CenterHorizontal;
				default:
					throw new System.InvalidOperationException(alignment.ToString());
			}
		}

		public static GravityFlags ToDroidVerticalGravity(this Xamarin.Forms.TextAlignment alignment)
		{
			switch (alignment)
			{
				case Xamarin.Forms.TextAlignment.Start:
					return GravityFlags.Top;
				case Xamarin.Forms.TextAlignment.End:
					return GravityFlags.Bottom;
				case Xamarin.Forms.TextAlignment.Center:
					return GravityFlags.CenterVertical;
				default:
					throw new System.InvalidOperationException(alignment.ToString());
			}
		}
	}
}

/*
 * Android renderer for CustomFrame that gives each corner its own radius. It runs when an element
 * is attached and when the CornerRadius or CustomFrame property changes. It converts the four
 * corner values from density-independent units to pixels and writes them into the control's
 * GradientDrawable background.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Syriria.Droid.Renderers;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(Module.Core.Controls.CustomFrame), typeof(CustomFrameRenderer))]
namespace Syriria.Droid.Renderers
{
	public class CustomFrameRenderer : Xamarin.Forms.Platform.Android.AppCompat.FrameRenderer
	{
		public CustomFrameRenderer(Context context) : base(context)
		{
		}
		protected override void OnElementChanged(ElementChangedEventArgs<Frame> e)
		{
			base.OnElementChanged(e);
			if (e.NewElement != null)
			{
				if (Control != null)
				{
					UpdateCornerRadius();
				}
			}
		}

		protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			base.OnElementPropertyChanged(sender, e);

			if (e.PropertyName == "CornerRadius" || e.PropertyName == "CustomFrame")
			{
				UpdateCornerRadius();
			}
		}

		void UpdateCornerRadius()
		{
			// Only a GradientDrawable background takes per-corner radii here; any other background
			// type leaves the corners as they are.
			if (Control.Background is GradientDrawable gradientDrawable)
			{
				var cornerRadius = (Element as Module.Core.Controls.CustomFrame)?.CornerRadius;
				if (cornerRadius == null)
					return;


				var topLeft = Context.ToPixels(cornerRadius.Value.TopLeft);
				var topRight = Context.ToPixels(cornerRadius.Value.TopRight);
				var bottomLeft = Context.ToPixels(cornerRadius.Value.BottomLeft);
				var bottomRight = Context.ToPixels(cornerRadius.Value.BottomRight);

				// Android expects four x/y pairs clockwise from top-left, so bottom-right comes
				// before bottom-left, and each corner uses one value for both axes: TopLeft 8 at
				// density 2 gives 16, 16.
				var radii = new float[8]{
					topLeft, topLeft,         // Top Left
                    topRight, topRight,       // Top Right
                    bottomRight, bottomRight, // Bottom Right 
                    bottomLeft, bottomLeft    // Bottom Left
                };

				gradientDrawable.SetCornerRadii(radii);
			}
		}
	}
}

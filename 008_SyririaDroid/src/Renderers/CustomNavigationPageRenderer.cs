using Android.Content;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Syriria.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android.AppCompat;
using static Android.Support.V7.Widget.Toolbar;

[assembly: ExportRenderer(typeof(Module.Core.Views.CustomNavigationView), typeof(CustomNavigationPageRenderer))]
namespace Syriria.Droid.Renderers
{
    /// <summary>
    /// Gives the toolbar title of the menu root page its own font and black text.
    /// </summary>
    public class CustomNavigationPageRenderer : NavigationPageRenderer
    {
        private Toolbar toolbar;

        public CustomNavigationPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // Layout can run before any page is pushed, and there is no title to style then.
            if(Element.CurrentPage == null)
                return;

            toolbar = FindViewById<Toolbar>(Resource.Id.action_bar);
            if (toolbar != null)
            {
                // The title TextView is added to the toolbar later, so it is styled when it shows
                // up. Layout runs again and again, so a waiting subscription is not doubled.
                toolbar.ChildViewAdded -= ToolbarChildViewAdded;
                toolbar.ChildViewAdded += ToolbarChildViewAdded;
            }
        }

        private void ToolbarChildViewAdded(object sender, ViewGroup.ChildViewAddedEventArgs e)
        {
            // An exact type match, so subclasses of AppCompatTextView are skipped.
            if (e.Child.GetType() == typeof(AppCompatTextView))
            {
                var textView = (AppCompatTextView)e.Child;
                textView.Typeface = Typeface.CreateFromAsset(Context.Assets, "Mina/Mina-Regular.ttf");
                textView.SetTextColor(Android.Graphics.Color.Black);

                //We don't want to do over and over that we make more heavy code and the alocate affect negatively.
                toolbar.ChildViewAdded -= ToolbarChildViewAdded;
            }
        }
    }
}

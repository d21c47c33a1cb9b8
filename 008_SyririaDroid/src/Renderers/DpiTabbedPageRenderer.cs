/*
 * Tracks tab selection on the bottom navigation bar of a Forms TabbedPage, so the chosen tab's
 * title takes SelectedTabColor and the previously chosen one goes back to UnselectedTabColor.
 * OnElementChanged finds the bottom bar among the renderer's children and subscribes to its
 * selection event. Each selection recolours the titles, lets the base renderer switch pages, and
 * then records the item id in lastItemId for the next selection.
 */
using Android.Content;
using Android.OS;
using Android.Support.Design.Internal;
using Android.Support.Design.Widget;
using Android.Views;
using Android.Widget;
using Syriria.Droid.Renderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms.Platform.Android.AppCompat;

[assembly: ExportRenderer(typeof(TabbedPage), typeof(DpiTabbedPageRenderer))]
namespace Syriria.Droid.Renderers
{
    public partial class DpiTabbedPageRenderer: TabbedPageRenderer
    {
        TabbedPage tabbedPage;
        BottomNavigationView bottomNavigationView;
        /// <summary>
        /// -1 means no tab has been coloured yet, so the first selection has nothing to reset.
        /// </summary>
        int lastItemId = -1;
        public DpiTabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);

            // The handler is removed from the bar found for the old element before a new search
            // may replace it.
            if (e.OldElement != null && bottomNavigationView != null)
            {
                bottomNavigationView.NavigationItemSelected -= BottomNavigationView_NavigationItemSelected;
            }

            if (e.NewElement != null)
            {
                tabbedPage = e.NewElement;
                // If more than one child is a BottomNavigationView, the last one found is kept.
                for (var i = 0; i < ChildCount; i++)
                {
                    if (GetChildAt(i) is BottomNavigationView view)
                    {
                        bottomNavigationView = view;
                    }
                }
                if (bottomNavigationView != null)
                {
                    bottomNavigationView.NavigationItemSelected += BottomNavigationView_NavigationItemSelected;
                }
            }
        }

        /// <summary>
        /// Colours the title of a tab item; an item without a title view is left as it is.
        /// </summary>
        void SetTabItemTextColor(BottomNavigationItemView bottomNavigationItemView, Android.Graphics.Color textColor)
        {
            if (bottomNavigationItemView == null)
            {
                return;
            }
            // Only direct TextView children are coloured; labels nested deeper inside the item are
            // not reached.
            for (var i = 0; i < bottomNavigationItemView.ChildCount; i++)
            {
                if (bottomNavigationItemView.GetChildAt(i) is TextView title)
                {
                    title.SetTextColor(textColor);
                }
            }
        }

        void ChangeToButton(ref BottomNavigationItemView item)
        {
            item.RemoveAllViews();

            LinearLayout linearLayout = new LinearLayout(Context);
            linearLayout.Orientation = Orientation.Horizontal;
            linearLayout.SetGravity(GravityFlags.Center);

            ImageView imageView = new ImageView(Context);
            imageView.SetImageResource(2131165383);
            imageView.SetScaleType(ImageView.ScaleType.FitCenter);

            linearLayout.AddView(imageView);

            item.AddView(linearLayout);
        }

        void TabbedChanged(object sender, EventArgs e)
        {
            Android.Graphics.Color textColor = tabbedPage.UnselectedTabColor.ToAndroid();
            Android.Graphics.Color colorSelected = tabbedPage.SelectedTabColor.ToAndroid();

            BottomNavigationMenuView bottomNavigationMenuView = bottomNavigationView.GetChildAt(0) as BottomNavigationMenuView;

            if (lastItemId != -1)
            {
                SetTabItemTextColor(bottomNavigationMenuView.GetChildAt(lastItemId) as BottomNavigationItemView, textColor);
            }

            SetTabItemTextColor(bottomNavigationMenuView.GetChildAt(2) as BottomNavigationItemView, colorSelected);

            lastItemId = 2;
        }

        void BottomNavigationView_NavigationItemSelected(object sender, BottomNavigationView.NavigationItemSelectedEventArgs e)
        {
            Android.Graphics.Color textColor = tabbedPage.UnselectedTabColor.ToAndroid();
            Android.Graphics.Color colorSelected = tabbedPage.SelectedTabColor.ToAndroid();

            // The menu view is taken as the bar's first child; item ids are then used as child
            // positions in it, so an item with id 1 is looked up as the second child.
            BottomNavigationMenuView bottomNavigationMenuView = bottomNavigationView.GetChildAt(0) as BottomNavigationMenuView;

            if (lastItemId != -1)
            {
                SetTabItemTextColor(bottomNavigationMenuView.GetChildAt(lastItemId) as BottomNavigationItemView, textColor);
            }

            // A position that holds no item view gives null, which SetTabItemTextColor ignores.
            SetTabItemTextColor(bottomNavigationMenuView.GetChildAt(e.Item.ItemId) as BottomNavigationItemView, colorSelected);

            // The base handler performs the actual page switch after the colours are set.
            base.OnNavigationItemSelected(e.Item);

            // Stored after the switch, so the next selection resets this tab's title.
            lastItemId = e.Item.ItemId;
        }
    }
}

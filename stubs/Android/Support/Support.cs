// Stands in for the Android Support libraries (v4 notifications, v7 toolbar/text view/card view, design bottom
// navigation) as bound for Xamarin.Android.
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.App
{
    public class NotificationCompat : Java.Lang.Object
    {
        public const int PriorityHigh = 1;
        public const int VisibilityPublic = 1;

        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context, string channelId)
            {
                _notification.ChannelId = channelId;
            }

            public Builder SetContentTitle(string title)
            {
                _notification.Title = title;
                return this;
            }

            public Builder SetContentText(string text)
            {
                _notification.Text = text;
                return this;
            }

            /// <summary>
            /// The icon, auto-cancel, show-when, priority, visibility and defaults setters ignore
            /// their argument here, whereas the support library's builder stores each one on the
            /// notification.
            /// </summary>
            public Builder SetSmallIcon(int icon) => this;

            public Builder SetAutoCancel(bool autoCancel) => this;

            public Builder SetShowWhen(bool show) => this;

            public Builder SetPriority(int priority) => this;

            public Builder SetVisibility(int visibility) => this;

            public Builder SetDefaults(int defaults) => this;

            public Builder SetContentIntent(PendingIntent intent)
            {
                _notification.ContentIntent = intent;
                return this;
            }

            public Builder SetChannelId(string channelId)
            {
                _notification.ChannelId = channelId;
                return this;
            }

            /// <summary>
            /// Build returns the one Notification this builder fills, so a setter called after
            /// Build still changes it; the support library makes a new notification on each build.
            /// </summary>
            public Notification Build() => _notification;
        }
    }
}

namespace Android.Support.V4.Content
{
    public static class ContextCompat
    {
    }
}

namespace Android.Support.V7.Widget
{
    public class Toolbar : ViewGroup
    {
        public Toolbar(Context context) : base(context)
        {
        }
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context)
        {
        }
    }

    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context)
        {
        }
    }
}

namespace Android.Support.Design.Internal
{
    public class BottomNavigationMenuView : ViewGroup
    {
        public BottomNavigationMenuView(Context context) : base(context)
        {
        }
    }

    public class BottomNavigationItemView : FrameLayout
    {
        public BottomNavigationItemView(Context context) : base(context)
        {
        }
    }
}

namespace Android.Support.Design.Widget
{
    using Android.Support.Design.Internal;

    /// <summary>Bottom tabs: child 0 is the menu view, which holds one item view (with its title) per tab.</summary>
    public class BottomNavigationView : FrameLayout
    {
        public BottomNavigationView(Context context) : base(context)
        {
            AddView(new BottomNavigationMenuView(context));
        }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        internal void AddItem(string title)
        {
            var item = new BottomNavigationItemView(Context);
            item.AddView(new TextView(Context) { Text = title });
            ((ViewGroup)GetChildAt(0)).AddView(item);
        }

        /// <summary>A handler set on the event replaces the renderer's own listener, as in the binding.</summary>
        internal bool Select(IMenuItem item)
        {
            var handler = NavigationItemSelected;
            if (handler == null)
            {
                return false;
            }
            handler(this, new NavigationItemSelectedEventArgs(item));
            return true;
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(IMenuItem item)
            {
                Item = item;
            }

            public IMenuItem Item { get; }

            public bool Handled { get; set; }
        }
    }
}

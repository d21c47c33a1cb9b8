namespace Syriria.Droid
{
    /// <summary>
    /// Ids of the app's Android resources (drawables, layouts, view ids) as the Android build
    /// numbers them.
    /// </summary>
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int ic_stat_ic_notification = 0x7F0700A1;
            public const int icons8_mountain_64 = 0x7F0700B4;
        }

        public partial class Id
        {
            public const int action_bar = 0x7F080032;
            public const int marker_snippet = 0x7F0800D1;
            public const int marker_title = 0x7F0800D2;
        }

        public partial class Layout
        {
            public const int maps_marker = 0x7F0B0045;
        }
    }
}

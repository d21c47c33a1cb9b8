// Stands in for Android.Views and Android.Widget from Mono.Android: native views hold the properties renderers
// set on them, so a renderer runs as on a phone; nothing is drawn.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Views
{
    [Flags]
    public enum GravityFlags
    {
        Left = 3,
        Right = 5,
        Top = 48,
        Bottom = 80,
        CenterVertical = 16,
        CenterHorizontal = 1,
        Center = 17
    }

    public enum TextAlignment
    {
        Center = 4,
        ViewStart = 5,
        ViewEnd = 6
    }

    public interface IMenuItem
    {
        int ItemId { get; }

        string Title { get; }
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Id { get; set; }

        public ViewGroup Parent { get; internal set; }

        public Drawable Background { get; private set; }

        public Android.Content.Res.Resources Resources => Context?.Resources;

        public (int Left, int Top, int Right, int Bottom) Padding { get; private set; }

        public void SetBackground(Drawable background) => Background = background;

        public void SetBackgroundColor(Color color) => Background = new ColorDrawable(color);

        public void SetPadding(int left, int top, int right, int bottom) => Padding = (left, top, right, bottom);

        public virtual T FindViewById<T>(int id) where T : View
        {
            return Id == id ? this as T : null;
        }

        protected virtual void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context)
        {
        }

        public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;

        public void AddView(View child)
        {
            // A child that already has a parent is not checked for, so it ends up listed in two
            // groups; Android throws in that case.
            _children.Add(child);
            child.Parent = this;
            ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
        }

        public void RemoveAllViews()
        {
            foreach (var child in _children)
            {
                child.Parent = null;
            }
            _children.Clear();
        }

        public override T FindViewById<T>(int id)
        {
            var found = base.FindViewById<T>(id);
            for (int i = 0; found == null && i < _children.Count; i++)
            {
                found = _children[i].FindViewById<T>(id);
            }
            return found;
        }

        public class ChildViewAddedEventArgs : EventArgs
        {
            public ChildViewAddedEventArgs(View parent, View child)
            {
                Parent = parent;
                Child = child;
            }

            public View Parent { get; }

            public View Child { get; }
        }
    }

    /// <summary>
    /// Inflating a layout gives a view group whose views are made as they are first looked up by id, since
    /// the layout files themselves are not read.
    /// </summary>
    public class LayoutInflater : Java.Lang.Object
    {
        private readonly Context _context;

        internal LayoutInflater(Context context)
        {
            _context = context;
        }

        /// <summary>
        /// The root is not used: Android adds the inflated views to a given root and returns the
        /// root, where this returns the new layout on its own.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) => new InflatedLayout(_context) { Id = resource };

        private sealed class InflatedLayout : Android.Widget.LinearLayout
        {
            public InflatedLayout(Context context) : base(context)
            {
            }

            public override T FindViewById<T>(int id)
            {
                var found = base.FindViewById<T>(id);
                if (found == null)
                {
                    // So no id lookup gives null here, where Android gives null for an id the
                    // layout lacks; the view type asked for needs a constructor that takes just a
                    // Context.
                    found = (T)Activator.CreateInstance(typeof(T), Context);
                    found.Id = id;
                    AddView(found);
                }
                return found;
            }
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum Orientation
    {
        Horizontal = 0
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; }

        public float TextSize { get; private set; }

        public ComplexUnitType TextSizeUnit { get; private set; }

        public GravityFlags Gravity { get; set; }

        public float LetterSpacing { get; set; }

        public Typeface Typeface { get; set; }

        public TypefaceStyle TypefaceStyle { get; private set; }

        public Color TextColor { get; private set; }

        public Color HintTextColor { get; private set; }

        public bool SingleLine { get; private set; }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSizeUnit = unit;
            TextSize = size;
        }

        public void SetTextColor(Color color) => TextColor = color;

        public void SetHintTextColor(Color color) => HintTextColor = color;

        public void SetTypeface(Typeface typeface, TypefaceStyle style)
        {
            Typeface = typeface;
            TypefaceStyle = style;
        }

        public void SetSingleLine(bool singleLine) => SingleLine = singleLine;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context)
        {
        }
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }

        public Orientation Orientation { get; set; }

        public GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) => Gravity = gravity;
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public enum ScaleType
        {
            FitCenter
        }

        public int ImageResource { get; private set; }

        public ScaleType Scale { get; private set; }

        public void SetImageResource(int resId) => ImageResource = resId;

        public void SetScaleType(ScaleType scaleType) => Scale = scaleType;
    }
}

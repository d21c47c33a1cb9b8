// Stands in for the renderer bases of Xamarin.Forms.Platform.Android (and its AppCompat namespace): a renderer
// is made for each element whose type has an exported renderer, gets the element, makes its native control and
// follows the element's property changes and effects, as on a phone.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using AButton = Android.Widget.Button;
using AColor = Android.Graphics.Color;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class PlatformEffect : PlatformEffect<ViewGroup, AView>
    {
    }

    public abstract class VisualElementRenderer<TElement> : ViewGroup, IVisualElementRenderer, IEffectControlProvider where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => this;

        protected bool AutoPackage { get; set; } = true;

        internal virtual AView NativeControl => this;

        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChanged;

        public void SetElement(TElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
            }
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
            if (element != null)
            {
                ((IElementController)element).EffectControlProvider = this;
            }
        }

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        /// <summary>
        /// Does nothing in this stub, whereas Xamarin.Forms lays out the renderer's native view
        /// here.
        /// </summary>
        public void UpdateLayout()
        {
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            ElementChanged?.Invoke(this, e);
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                platformEffect.SetContainer(this);
                platformEffect.SetControl(NativeControl);
            }
        }

        public override void Dispose()
        {
            if (Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
                ((IElementController)Element).EffectControlProvider = null;
            }
            base.Dispose();
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        internal override AView NativeControl => Control;

        protected virtual TNativeView CreateNativeControl() => default(TNativeView);

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
            if (control != null)
            {
                AddView(control);
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(CreateNativeControl());
            }
            base.OnElementChanged(e);
        }
    }

    public class ButtonRenderer : ViewRenderer<Button, AButton>
    {
        public ButtonRenderer(Context context) : base(context)
        {
        }

        protected override AButton CreateNativeControl() => new AButton(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);
            if (Control != null && e.NewElement != null)
            {
                Control.Text = e.NewElement.Text;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Button.TextProperty.PropertyName && Control != null)
            {
                Control.Text = Element.Text;
            }
        }
    }

    public class LabelRenderer : ViewRenderer<Label, TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        protected override TextView CreateNativeControl() => new TextView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (Control != null && e.NewElement != null)
            {
                Control.Text = e.NewElement.Text;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Label.TextProperty.PropertyName && Control != null)
            {
                Control.Text = Element.Text;
            }
        }
    }

    /// <summary>
    /// The Entry, Editor, DatePicker and Picker renderers in this stub only make an underlined
    /// EditText. Unlike Xamarin.Forms, they copy none of the element's properties (text, date,
    /// selected item) to the control and send no edits back to the element.
    /// </summary>
    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context) : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context).WithUnderline();
    }

    public class EditorRenderer : ViewRenderer<Editor, EditText>
    {
        public EditorRenderer(Context context) : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context).WithUnderline();
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        public DatePickerRenderer(Context context) : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context).WithUnderline();
    }

    public static class ColorExtensions
    {
        public static AColor ToAndroid(this Color self)
        {
            if (self.IsDefault)
            {
                return AColor.Black;
            }
            return AColor.Argb((int)(255 * self.A), (int)(255 * self.R), (int)(255 * self.G), (int)(255 * self.B));
        }
    }

    public static class FontExtensions
    {
        public static float ToScaledPixel(this Font self)
        {
            if (self.IsDefault)
            {
                return 14;
            }
            if (self.UseNamedSize)
            {
                return (float)Device.GetNamedSize(self.NamedSize, typeof(Label), false);
            }
            return (float)self.FontSize;
        }
    }

    public static class ContextExtensions
    {
        public static float ToPixels(this Context self, double dp) => (float)Math.Round(dp * Device.Info.ScalingFactor);
    }

    internal static class EditTextExtensions
    {
        /// <summary>A text field's own background is the underline drawable.</summary>
        internal static EditText WithUnderline(this EditText editText)
        {
            editText.SetBackground(new Drawable());
            return editText;
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(Context context) : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context).WithUnderline();
    }

    public class FrameRenderer : ViewRenderer<Frame, CardView>
    {
        public FrameRenderer(Context context) : base(context)
        {
        }

        protected override CardView CreateNativeControl()
        {
            var cardView = new CardView(Context);
            cardView.SetBackground(new GradientDrawable());
            return cardView;
        }
    }

    /// <summary>
    /// This stub renderer only holds its element. Xamarin.Forms' renderer shows the navigation
    /// stack's pages and a toolbar, and this one does neither.
    /// </summary>
    public class NavigationPageRenderer : VisualElementRenderer<NavigationPage>
    {
        public NavigationPageRenderer(Context context) : base(context)
        {
        }
    }

    /// <summary>Bottom tabs: a BottomNavigationView with one item per page; selecting an item shows its page.</summary>
    public class TabbedPageRenderer : VisualElementRenderer<TabbedPage>
    {
        private BottomNavigationView _bottomNavigationView;

        public TabbedPageRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TabbedPage> e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
            {
                e.OldElement.PagesChanged -= OnPagesChanged;
            }
            if (e.NewElement != null)
            {
                if (_bottomNavigationView == null)
                {
                    _bottomNavigationView = new BottomNavigationView(Context);
                    AddView(_bottomNavigationView);
                }
                e.NewElement.PagesChanged += OnPagesChanged;
                OnPagesChanged(e.NewElement, EventArgs.Empty);
            }
        }

        private void OnPagesChanged(object sender, EventArgs e)
        {
            ((ViewGroup)_bottomNavigationView.GetChildAt(0)).RemoveAllViews();
            foreach (var page in Element.Children)
            {
                _bottomNavigationView.AddItem(page.Title);
            }
        }

        public virtual bool OnNavigationItemSelected(IMenuItem item)
        {
            if (Element == null || item.ItemId < 0 || item.ItemId >= Element.Children.Count)
            {
                return false;
            }
            Element.CurrentPage = Element.Children[item.ItemId];
            return true;
        }

        /// <summary>The user taps tab <paramref name="index"/>.</summary>
        internal void TapTab(int index)
        {
            var item = new MenuItem(index, Element.Children[index].Title);
            if (!_bottomNavigationView.Select(item))
            {
                OnNavigationItemSelected(item);
            }
        }

        private sealed class MenuItem : Java.Lang.Object, IMenuItem
        {
            public MenuItem(int itemId, string title)
            {
                ItemId = itemId;
                Title = title;
            }

            public int ItemId { get; }

            public string Title { get; }
        }
    }
}

/*
 * Swaps the button's Style between EnabledStyle and DisabledStyle. Setting either style property,
 * and every IsEnabled change seen in OnPropertyChanged, runs UpdateStyle, which picks the style
 * for the current IsEnabled value. The two text-alignment properties are plain bindable properties
 * that default to Center.
 */
using Xamarin.Forms;

namespace Module.Core.Controls
{
    /// <summary>
    /// Button whose text can be aligned on both axes, and which takes EnabledStyle or
    /// DisabledStyle as its Style whenever IsEnabled changes.
    /// </summary>
    public class CustomButton : Button
    {
        public static readonly BindableProperty VerticalTextAlignmentProperty =
            BindableProperty.Create(nameof(VerticalTextAlignment), typeof(TextAlignment), typeof(CustomButton), TextAlignment.Center);

        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(CustomButton), TextAlignment.Center);

        /// <summary>
        /// Because a change here runs UpdateStyle at once, the order in which XAML sets IsEnabled
        /// and the two styles does not matter: the last assignment applies the right style.
        /// </summary>
        public static readonly BindableProperty EnabledStyleProperty =
            BindableProperty.Create(nameof(EnabledStyle), typeof(Style), typeof(CustomButton),
                propertyChanged: (bindable, oldValue, newValue) => ((CustomButton)bindable).UpdateStyle());

        public static readonly BindableProperty DisabledStyleProperty =
            BindableProperty.Create(nameof(DisabledStyle), typeof(Style), typeof(CustomButton),
                propertyChanged: (bindable, oldValue, newValue) => ((CustomButton)bindable).UpdateStyle());

        public TextAlignment VerticalTextAlignment
        {
            get => (TextAlignment)GetValue(VerticalTextAlignmentProperty);
            set => SetValue(VerticalTextAlignmentProperty, value);
        }

        public TextAlignment HorizontalTextAlignment
        {
            get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
            set => SetValue(HorizontalTextAlignmentProperty, value);
        }

        public Style EnabledStyle
        {
            get => (Style)GetValue(EnabledStyleProperty);
            set => SetValue(EnabledStyleProperty, value);
        }

        public Style DisabledStyle
        {
            get => (Style)GetValue(DisabledStyleProperty);
            set => SetValue(DisabledStyleProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The check goes by name because the override receives only the name of the changed
            // property.
            if (propertyName == IsEnabledProperty.PropertyName)
            {
                UpdateStyle();
            }
        }

        private void UpdateStyle()
        {
            var style = IsEnabled ? EnabledStyle : DisabledStyle;
            // Without a style for the current state, the button keeps the one it has.
            if (style != null)
            {
                // This replaces any Style set directly on the button, so a Style assigned by hand
                // is overwritten at the next IsEnabled change whenever a matching state style
                // exists.
                Style = style;
            }
        }
    }
}

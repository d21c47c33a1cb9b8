using Xamarin.Forms;

namespace Module.Core.Controls
{
    /// <summary>
    /// Label with a letter spacing in ems, applied by the Android renderer.
    /// </summary>
    public class LetterSpacingLabel : Label
    {
        public static readonly BindableProperty LetterSpacingProperty =
            BindableProperty.Create(nameof(LetterSpacing), typeof(float), typeof(LetterSpacingLabel), 0f);

        public float LetterSpacing
        {
            get => (float)GetValue(LetterSpacingProperty);
            set => SetValue(LetterSpacingProperty, value);
        }
    }
}

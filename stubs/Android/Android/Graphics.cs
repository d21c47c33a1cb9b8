// Stands in for Android.Graphics and Android.Graphics.Drawables from Mono.Android: colours, typefaces, bitmaps
// and drawables hold what they are given; nothing is drawn.
namespace Android.Graphics
{
    public struct Color
    {
        private readonly int _argb;

        public Color(int argb)
        {
            _argb = argb;
        }

        public Color(int r, int g, int b, int a)
        {
            _argb = (a & 0xff) << 24 | (r & 0xff) << 16 | (g & 0xff) << 8 | (b & 0xff);
        }

        public byte A => (byte)(_argb >> 24);

        public byte R => (byte)(_argb >> 16);

        public byte G => (byte)(_argb >> 8);

        public byte B => (byte)_argb;

        public static Color Black => new Color(0, 0, 0, 255);

        public static Color White => new Color(255, 255, 255, 255);

        public static Color DarkGray => new Color(68, 68, 68, 255);

        public static Color Transparent => new Color(0);

        public static Color Argb(int alpha, int red, int green, int blue) => new Color(red, green, blue, alpha);

        public static implicit operator int(Color color) => color._argb;

        public override string ToString() => $"#{_argb:X8}";
    }

    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            SrcAtop = 9
        }
    }

    public enum TypefaceStyle
    {
        Normal = 0
    }

    public class Typeface : Java.Lang.Object
    {
        private Typeface(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The asset manager is not used and no font file is read; the typeface only keeps the
        /// path, where Android loads the font from the app's assets.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path) => new Typeface(path);
    }

    public class Bitmap : Java.Lang.Object
    {
        internal Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }

        public int Height { get; }

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight);
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Any resource id gives an empty 64 by 64 bitmap here, where Android decodes the image and
        /// sizes the bitmap from it.
        /// </summary>
        public static Bitmap DecodeResource(Android.Content.Res.Resources res, int id) => new Bitmap(64, 64);
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public Color? ColorFilter { get; private set; }

        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
            ColorFilter = color;
        }
    }

    public class ColorDrawable : Drawable
    {
        internal ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class GradientDrawable : Drawable
    {
        public float[] CornerRadii { get; private set; }

        public float CornerRadius { get; private set; }

        public int StrokeWidth { get; private set; }

        public Color StrokeColor { get; private set; }

        public Color Color { get; private set; }

        public void SetCornerRadii(float[] radii) => CornerRadii = radii;

        public void SetCornerRadius(float radius) => CornerRadius = radius;

        public void SetStroke(int width, int color)
        {
            StrokeWidth = width;
            StrokeColor = new Color(color);
        }

        public void SetColor(int argb) => Color = new Color(argb);
    }
}

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Dip = 1
    }
}

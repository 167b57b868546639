// Stand-in for the Windows Phone runtime (Silverlight): brushes, colours, fonts and bitmaps. A
// WriteableBitmap's Render paints only the element's background colour; nothing else is drawn.
namespace System.Windows.Media
{
    public struct Color : IEquatable<Color>
    {
        public Color(byte A, byte R, byte G, byte B) { this.A = A; this.R = R; this.G = G; this.B = B; }
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }
        public bool Equals(Color Other) { return A == Other.A && R == Other.R && G == Other.G && B == Other.B; }
        public override bool Equals(object Other) { return Other is Color && Equals((Color)Other); }
        public override int GetHashCode() { return (A << 24) | (R << 16) | (G << 8) | B; }
        public static bool operator ==(Color Left, Color Right) { return Left.Equals(Right); }
        public static bool operator !=(Color Left, Color Right) { return !Left.Equals(Right); }
    }

    public static class Colors
    {
        public static Color Transparent { get { return new Color(0, 0xFF, 0xFF, 0xFF); } }
        public static Color White { get { return new Color(0xFF, 0xFF, 0xFF, 0xFF); } }
        public static Color Black { get { return new Color(0xFF, 0, 0, 0); } }
    }

    public abstract class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color Color) { this.Color = Color; }
        public Color Color { get; set; }
    }

    public class FontFamily
    {
        public FontFamily(string FamilyName) { Source = FamilyName; }
        public string Source { get; private set; }
    }

    public abstract class ImageSource
    {
    }

    public class Transform
    {
    }
}

namespace System.Windows.Media.Imaging
{
    using System.Windows.Controls;

    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
    }

    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int PixelWidth, int PixelHeight)
        {
            this.PixelWidth = PixelWidth;
            this.PixelHeight = PixelHeight;
            Pixels = new int[PixelWidth * PixelHeight];
        }

        /// <summary>
        /// Premultiplied ARGB, row by row.
        /// </summary>
        public int[] Pixels { get; private set; }

        /// <summary>
        /// Ignores the Transform, the element's size and its position, fills every pixel and writes
        /// Pixels at once. For example, A 128 with R 255 stores a red part of 255 * 128 / 255 =
        /// 128. Silverlight draws the element through the transform and needs Invalidate before the
        /// bitmap shows it.
        /// </summary>
        public void Render(UIElement Element, Transform Transform)
        {
            var Brush = (Element as Canvas)?.Background as SolidColorBrush;
            if (Brush == null)
                return;
            var C = Brush.Color;
            int Pixel = (C.A << 24) | (C.R * C.A / 255 << 16) | (C.G * C.A / 255 << 8) | (C.B * C.A / 255);
            for (int i = 0; i < Pixels.Length; i++)
                Pixels[i] = Pixel;
        }

        public void Invalidate()
        {
        }
    }
}

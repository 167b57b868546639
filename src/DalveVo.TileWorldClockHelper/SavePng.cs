/*
 * Converts a WriteableBitmap to PNG through BigGustave pixel by pixel, undoing each pixel's
 * premultiplied alpha before writing it.
 */
using System.IO;
using System.Windows.Media.Imaging;
using BigGustave;

namespace DalveVo.SavePngNameSpace
{
    public static class SavePngExtension
    {
        /// <summary>
        /// Writes the bitmap's premultiplied ARGB pixels as a PNG with an alpha channel.
        /// </summary>
        public static void SavePng(this WriteableBitmap Bitmap, Stream Stream)
        {
            var Builder = PngBuilder.Create(Bitmap.PixelWidth, Bitmap.PixelHeight, true);
            for (int y = 0; y < Bitmap.PixelHeight; y++)
            {
                for (int x = 0; x < Bitmap.PixelWidth; x++)
                {
                    int Pixel = Bitmap.Pixels[y * Bitmap.PixelWidth + x];
                    int A = (Pixel >> 24) & 0xFF;
                    Builder.SetPixel(new Pixel(Straight(Pixel >> 16, A), Straight(Pixel >> 8, A), Straight(Pixel, A), (byte)A, false), x, y);
                }
            }
            Builder.Save(Stream);
        }

        private static byte Straight(int Channel, int Alpha)
        {
            // Undoes premultiplication: channel 64 at alpha 128 gives 64 * 255 / 128 = 127; a
            // fully transparent pixel gets 0 in every colour channel.
            return (byte)(Alpha == 0 ? 0 : (Channel & 0xFF) * 255 / Alpha);
        }
    }
}

// Replacement for the host's package library (no registry serves it): XML text escaping and the
// conversion between decoded DDS levels and bitmaps.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Security;
using Package.Sims3Files;

namespace Package.Helper
{
    public static class StringHelpers
    {
        public static string XmlValue(string text)
        {
            return SecurityElement.Escape(text);
        }
    }

    public static class ImageLoader
    {
        public static Bitmap Load(DDS.MipMap mip)
        {
            Bitmap bmp = new Bitmap(mip.Width, mip.Height, PixelFormat.Format32bppArgb);
            BitmapData data = bmp.LockBits(new Rectangle(0, 0, mip.Width, mip.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < mip.Height; y++)
            {
                Marshal.Copy(mip.Pixels, y * mip.Width * 4, data.Scan0 + y * data.Stride, mip.Width * 4);
            }
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>The image's pixels, 4 bytes each in B, G, R, A order, top row first.</summary>
        public static byte[] Pixels(Bitmap image)
        {
            byte[] pixels = new byte[image.Width * image.Height * 4];
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < image.Height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * image.Width * 4, image.Width * 4);
            }
            image.UnlockBits(data);
            return pixels;
        }
    }
}

// Stand-in for the OpenCvSharp.Extensions package, which NuGet does not serve here: only the two
// conversions this project calls, written from their callers. A 24bpp Bitmap pairs with a
// 3-channel BGR Mat and a 32bpp Bitmap with a 4-channel BGRA Mat; both keep the byte order.
namespace OpenCvSharp.Extensions
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;

    public static class BitmapConverter
    {
        public static Bitmap ToBitmap(this Mat src)
        {
            PixelFormat format = src.Channels() == 3 ? PixelFormat.Format24bppRgb : PixelFormat.Format32bppArgb;
            if (src.Depth() != MatType.CV_8U || src.Channels() < 3)
            {
                throw new NotSupportedException("Only 8-bit Mats of 3 or 4 channels convert to a Bitmap.");
            }
            Bitmap dst = new Bitmap(src.Cols, src.Rows, format);
            Copy(src, dst, true);
            return dst;
        }

        public static Mat ToMat(this Bitmap src)
        {
            int channels = Image.GetPixelFormatSize(src.PixelFormat) / 8;
            if (channels != 3 && channels != 4)
            {
                throw new NotSupportedException("Only 24bpp and 32bpp Bitmaps convert to a Mat.");
            }
            Mat dst = new Mat(src.Height, src.Width, MatType.CV_8UC(channels));
            Copy(dst, src, false);
            return dst;
        }

        private static void Copy(Mat mat, Bitmap bitmap, bool toBitmap)
        {
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                              toBitmap ? ImageLockMode.WriteOnly : ImageLockMode.ReadOnly, bitmap.PixelFormat);
            try
            {
                byte[] row = new byte[mat.Cols * mat.Channels()];
                for (int y = 0, rows = mat.Rows; y < rows; y++)
                {
                    IntPtr bitmapRow = data.Scan0 + y * data.Stride;
                    Marshal.Copy(toBitmap ? mat.Ptr(y) : bitmapRow, row, 0, row.Length);
                    Marshal.Copy(row, 0, toBitmap ? bitmapRow : mat.Ptr(y), row.Length);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}

using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Solmera.Dalnoren.UI.Pages
{
    /// <summary>
    ///     Class to process bitmaps
    /// </summary>
    public static class BitmapProcessor
    {
        /// <summary>
        /// Crops a Bitmap trimming the empty space around it (remark: it needs adjustment to work with different background colours).
        /// </summary>
        /// <param name="source">Bitmap to trim.</param>
        /// <returns>Trimmed bitmap (minimisez the area covering the image plus a 1px wide frame).</returns>
        public static Bitmap TrimBitmap(Bitmap source)
        {
            // A null source yields null rather than throwing, and the BitmapSource overload relies
            // on this.
            if (source == null)
            {
                return null;
            }

            Rectangle trimSize = new Rectangle();

            BitmapData sourceData = null;

            try
            {
                // Locking as 32bpp ARGB gives 4 bytes per pixel with alpha at byte offset 3,
                // whatever the stored format. The pixel indexing below depends on this layout.
                sourceData = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

                byte[] pixelBuffer = new byte[sourceData.Height * sourceData.Stride];

                Marshal.Copy(sourceData.Scan0, pixelBuffer, 0, pixelBuffer.Length);

                int xmin = int.MaxValue;
                int xmax = int.MinValue;
                int ymin = int.MaxValue;
                int ymax = int.MinValue;

                bool foundPixel = false;

                // Columns are scanned left to right; the first column holding any non-transparent
                // pixel becomes xmin.
                for (int i = 0; i < sourceData.Width; ++i)
                {
                    bool stop = false;
                    for (int j = 0; j < sourceData.Height; ++j)
                    {
                        byte alpha = pixelBuffer[j * sourceData.Stride + 4 * i + 3]; // Alpha calculation to work with the correct background colour (using alpha channel 0-255)

                        if (alpha != 0) // if color is different than background...
                        {
                            xmin = i;
                            stop = true;
                            foundPixel = true;
                            break;
                        }
                    }

                    if (stop)
                    {
                        break;
                    }
                }

                // A fully transparent image returns null instead of an empty bitmap.
                if (!foundPixel)
                {
                    return null;
                }

                // Columns left of xmin are already known to be empty, so the row scan starts at
                // xmin.
                for (int i = 0; i < sourceData.Height; ++i)
                {
                    bool stop = false;
                    for (int j = xmin; j < sourceData.Width; ++j)
                    {
                        byte alpha = pixelBuffer[i * sourceData.Stride + 4 * j + 3]; // Alpha calculation to work with the correct background colour (using alpha channel 0-255)

                        if (alpha != 0) // if color is different than background...
                        {
                            ymin = i;
                            stop = true;
                            break;
                        }
                    }

                    if (stop)
                    {
                        break;
                    }
                }

                // The right-edge scan only needs rows from ymin down.
                for (int i = sourceData.Width - 1; i >= xmin; --i)
                {
                    bool stop = false;
                    for (int j = ymin; j < sourceData.Height; ++j)
                    {
                        byte alpha = pixelBuffer[j * sourceData.Stride + 4 * i + 3]; // Alpha calculation to work with the correct background colour (using alpha channel 0-255)

                        if (alpha != 0) // if color is different than background...
                        {
                            xmax = i;
                            stop = true;
                            break;
                        }
                    }

                    if (stop)
                    {
                        break;
                    }
                }

                // The bottom-edge scan is limited to the columns xmin..xmax found above.
                for (int i = sourceData.Height - 1; i >= ymin; --i)
                {
                    bool stop = false;
                    for (int j = xmin; j <= xmax; ++j)
                    {
                        byte alpha = pixelBuffer[i * sourceData.Stride + 4 * j + 3]; // Alpha calculation to work with the correct background colour (using alpha channel 0-255)

                        if (alpha != 0) // if color is different than background...
                        {
                            ymax = i;
                            stop = true;
                            break;
                        }
                    }

                    if (stop)
                    {
                        break;
                    }
                }

                // Right and bottom are exclusive, so +2 adds the 1px frame after the last content
                // pixel. For example, xmin 10 and xmax 19 give left 9 and right 21, a width of 12.
                // The left and top edges are clamped at 0; the right and bottom are not.
                trimSize = Rectangle.FromLTRB(xmin > 0 ? xmin - 1 : 0, ymin > 0 ? ymin - 1 : 0, xmax + 2, ymax + 2);
            }
            finally
            {
                // sourceData stays null if LockBits threw, so there is nothing to unlock.
                if (sourceData != null)
                {
                    // The source must be unlocked before DrawImage reads it below.
                    source.UnlockBits(sourceData);
                }
            }

            Bitmap trimmed = new Bitmap(trimSize.Width, trimSize.Height);
            Rectangle trimmedArea = new Rectangle(0, 0, trimSize.Width, trimSize.Height);

            using (Graphics gTrimmed = Graphics.FromImage(trimmed))
            {
                // The source and destination rectangles are the same size, so the copy is 1:1 with
                // no scaling.
                gTrimmed.DrawImage(source, trimmedArea, trimSize, GraphicsUnit.Pixel);
            }

            return trimmed;
        }

        /// <summary>
        /// Crops a BitmapSource trimming the empty space around it (remark: it needs adjustment to work with different background colours).
        /// </summary>
        /// <param name="bitmapSource">BitmapSource to trim.</param>
        /// <returns>Trimmed bitmap (minimisez the area covering the image plus a 1px wide frame).</returns>
        public static Bitmap TrimBitmap(BitmapSource bitmapSource)
        {
            return TrimBitmap(BitmapFromSource(bitmapSource));
        }

        /// <summary>
        /// Converts a Bitmap to BitmapSource.
        /// </summary>
        /// <param name="source">Bitmap to be converted.</param>
        /// <returns>BitmapSource.</returns>
        public static BitmapSource BitmapToBitmapSource(Bitmap source)
        {
            if (source == null)
            {
                return null;
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                source.Save(memoryStream, ImageFormat.Png);

                // Save leaves the stream at its end, and reading must start from the beginning.
                memoryStream.Position = 0;

                BitmapImage bitmapImage = new BitmapImage();

                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memoryStream;
                // OnLoad reads the whole stream in EndInit, so the image stays usable after the
                // stream is disposed.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();

                return bitmapImage;
            }
        }

        /// <summary>
        /// Converts a BitmapSource to Bitmap.
        /// </summary>
        /// <param name="source">Bitmap Source to be converted.</param>
        /// <returns>Bitmap.</returns>
        public static Bitmap BitmapFromSource(BitmapSource source)
        {
            if (source == null)
            {
                return null;
            }

            using (MemoryStream memoryStream = new MemoryStream())
            {
                BitmapEncoder encoder = new PngBitmapEncoder();

                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(memoryStream);

                // A Bitmap built from a stream needs that stream for its lifetime. Copying it
                // detaches the result from the stream, which is disposed on return.
                Bitmap bitmap = new Bitmap(memoryStream);

                return new Bitmap(bitmap);
            }
        }
    }
}

namespace Solmera.Dalnoren.GARTAREX.Fieldbus
{
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Provides operations useful for images (ie: <see cref="BitmapImage"/> and
    /// <see cref="Bitmap"/>
    /// <para>
    /// Key operations provided:<br/>
    /// - Trim transparent borders from a <see cref="BitmapSource"/> or 
    /// <see cref="Bitmap"/>
    /// </para>
    /// <para>
    /// Note: The Bitmap requires 32 BPP alpha so that we can perform the trim
    /// </para>
    /// </summary>
    public static class BitmapProcessor
    {
        #region Methods
        /// <summary>
        /// Trims the transparent borders of a <see cref="Bitmap"/>
        /// </summary>
        /// <param name="source">
        /// The source bitmap
        /// </param>
        /// <returns>
        /// A trimmed <see cref="Bitmap"/>, or null when the source is fully transparent
        /// </returns>
        public static Bitmap TrimBitmap(Bitmap source)
        {
            // A null source gives a null result rather than an exception, and the BitmapSource
            // overload relies on this.
            if (source == null)
            {
                return null;
            }

            Rectangle result;
            result = new Rectangle();
            BitmapData bitmapData = null;

            try
            {
                // Locking as 32bpp ARGB converts any source format, so every pixel is 4 bytes,
                // stored B, G, R, A, and offset 3 is always alpha.
                bitmapData = source.LockBits(
                   new Rectangle(0, 0, source.Width, source.Height),
                   ImageLockMode.ReadOnly,
                   PixelFormat.Format32bppArgb);

                // Stride can be wider than Width * 4 because of row padding, so the copy and every
                // index below use Stride, not Width.
                byte[] arr = new byte[bitmapData.Height * bitmapData.Stride];
                Marshal.Copy(bitmapData.Scan0, arr, 0, arr.Length);
                
                // Only the right-edge scan uses this outer variable; the other scans use their own
                // loop variables.
                int x;
                // The Max/Min starting values are never used in the rectangle: once one pixel is
                // found, every later scan is sure to find one.
                int left = int.MaxValue;
                int top = int.MaxValue;
                int right = int.MinValue;
                int bottom = int.MinValue;
                bool found = false;

                // Getting left
                for (int X = 0; X < bitmapData.Width; X += 1)
                {
                    for (int Y = 0; Y < bitmapData.Height; Y += 1)
                    {
                        if (arr[(Y * bitmapData.Stride) + (4 * X) + 3] != 0)
                        {
                            left = X;
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }

                // No pixel has alpha above zero. The finally block still unlocks the bits on this
                // early return.
                if (!found)
                {
                    return null;
                }

                // Getting top
                for (int Y = 0; Y < bitmapData.Height; Y += 1)
                {
                    // Columns left of 'left' are all transparent, so this scan starts at 'left'.
                    found = false;

                    for (int X = left; X < bitmapData.Width; X += 1)
                    {
                        if (arr[(Y * bitmapData.Stride) + (4 * X) + 3] != 0)
                        {
                            top = Y;
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }

                // Getting right
                for (x = bitmapData.Width - 1; x >= left; x -= 1)
                {
                    found = false;
                    
                    // Rows above 'top' are all transparent, so this scan starts at 'top'.
                    for (int Y = top; Y < bitmapData.Height; Y += 1)
                    {
                        if (arr[(Y * bitmapData.Stride) + (4 * x) + 3] != 0)
                        {
                            right = x;
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }

                // Getting bottom
                for (int Y = bitmapData.Height - 1; Y >= top; Y -= 1)
                {
                    found = false;

                    // Only columns between 'left' and 'right' can hold visible pixels, so this
                    // scan is limited to them.
                    for (int X = left; X <= right; X += 1)
                    {
                        if (arr[(Y * bitmapData.Stride) + (4 * X) + 3] != 0)
                        {
                            bottom = Y;
                            found = true;
                            break;
                        }
                    }

                    if (found)
                    {
                        break;
                    }
                }

                // Keeps a one-pixel margin around the visible area. FromLTRB excludes right and
                // bottom, so +2 keeps the last visible pixel plus one more. Example: visible
                // columns 10..20 give left 9, right 22, Width 13 (columns 9..21). Left and top
                // stay at 0 at the image edge.
                result = System.Drawing.Rectangle.FromLTRB(
                    left > 0 ? left - 1 : 0, 
                    top > 0 ? top - 1 : 0, 
                    right + 2, 
                    bottom + 2);
            }
            finally
            {
                if (bitmapData != null)
                {
                    // Runs on every path, including the fully transparent return, so the source is
                    // never left locked.
                    source.UnlockBits(bitmapData);
                }
            }

            // Cropping the image
            Bitmap returnedBitMap = new Bitmap(
                result.Width,
                result.Height);
            Rectangle resultImageRectange = new Rectangle(
                0,
                0,
                result.Width,
                result.Height);

            // The new Bitmap starts fully transparent, so the margin pixels stay transparent after
            // the copy.
            using (Graphics g = Graphics.FromImage(returnedBitMap))
            {
                g.DrawImage(
                    source, 
                    resultImageRectange,
                    result,
                    GraphicsUnit.Pixel);
            }

            return returnedBitMap;
        }

        /// <summary>
        /// A general method using 
        /// <see cref="BitmapProcessor.TrimBitmap(Bitmap)"/> to trim the
        /// transparent borders of a <see cref="BitmapSource"/>
        /// </summary>
        /// <param name="bitmapSource">The source of the image</param>
        /// <returns>The trimmed <see cref="Bitmap"/></returns>
        public static Bitmap TrimBitmap(BitmapSource bitmapSource)
        {
            // A null BitmapSource passes through as null and the result is null.
            return BitmapProcessor.TrimBitmap(
                BitmapFromSource(bitmapSource));
        }

        /// <summary>
        /// Converting a a <see cref="System.Drawing.Bitmap"/> object to a 
        /// <see cref="System.Windows.Media.Imaging.BitmapSource"/> object.
        /// </summary>
        /// <param name="source">
        /// The <see cref="System.Drawing.Bitmap"/> to be converted
        /// </param>
        /// <returns>
        /// The <see cref="System.Drawing.Bitmap"/> converted to a 
        /// <see cref="System.Windows.Media.Imaging.BitmapSource"/>
        /// Image source
        /// </returns>
        public static BitmapSource BitmapToBitmapSource(Bitmap source)
        {
            if (source == null)
            {
                return null;
            }

            using (MemoryStream ms = new MemoryStream())
            {
                // PNG keeps the alpha channel, so transparency survives the conversion.
                source.Save(ms, ImageFormat.Png);
                // Save leaves the stream at its end. Decoding would read nothing without the
                // rewind.
                ms.Position = 0;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = ms;
                // OnLoad decodes the whole image in EndInit. The stream is disposed when the using
                // block ends, so a lazy load would fail.
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();

                return bitmapImage;
            }
        }

        /// <summary>
        /// A better version than this:
        /// http://msdn.microsoft.com/en-us/library/aa970480.aspx
        /// </summary>
        /// <param name="source">The Bitmap Source to create the bitmap from</param>
        /// <returns>A whole new precious bitmap!</returns>
        public static Bitmap BitmapFromSource(BitmapSource source)
        {
            if (source == null)
            {
                return null;
            }

            using (MemoryStream ms = new MemoryStream())
            {
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(ms);

                // A Bitmap built from a stream needs that stream for its whole lifetime. Copying
                // it into a second Bitmap lets the MemoryStream be disposed here.
                return new Bitmap(new Bitmap(ms));
            }
        }
        #endregion
    }
}

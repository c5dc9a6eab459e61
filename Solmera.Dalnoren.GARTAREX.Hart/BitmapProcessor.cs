/*
 * Finds the bounding box of non-transparent pixels in a bitmap and crops to it, and converts
 * between GDI+ bitmaps and WPF bitmap sources by round-tripping through PNG in memory. TrimBitmap
 * reads the alpha channel from a locked copy of the pixels, then draws the found region into a new
 * bitmap. The BitmapSource overload first converts with BitmapFromSource. Each public method here
 * returns null for null input.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Media.Imaging;

namespace Solmera.Dalnoren.GARTAREX.Hart
{
  /// <summary>
  /// The bitmap processor.
  /// </summary>
  public static class BitmapProcessor
  {
    /// <summary>
    /// Trim a bitmap to get rid of the transparency.
    /// </summary>
    /// <param name="source">
    /// The source.
    /// </param>
    /// <returns>
    /// The <see cref="Bitmap"/>.
    /// </returns>
    public static System.Drawing.Bitmap TrimBitmap(System.Drawing.Bitmap source)
    {
      if (source == null)
      {
        return null;
      }

      Rectangle cropRect = new Rectangle();

      BitmapData srcData = null;
      try
      {
        // Locking as 32bpp ARGB fixes four bytes per pixel whatever the source format, so byte 3
        // of each pixel is alpha (memory order is blue, green, red, alpha).
        srcData = source.LockBits(
          new Rectangle(0, 0, source.Width, source.Height),
          ImageLockMode.ReadOnly,
          PixelFormat.Format32bppArgb);

        // Stride is the padded row length in bytes, so pixel (x, y) starts at y * Stride + 4 * x.
        int size = srcData.Height * srcData.Stride;
        byte[] srcBuffer = new byte[size];

        Marshal.Copy(srcData.Scan0, srcBuffer, 0, size);

        int xMin = int.MaxValue,
          xMax = int.MinValue,
          yMin = int.MaxValue,
          yMax = int.MinValue;

        bool foundPixel = false;

        // Find xMin
        for (int x = 0; x < srcData.Width; x++)
        {
          bool stop = false;
          // Columns are scanned left to right, each from top to bottom; the first column holding
          // any pixel with nonzero alpha gives xMin.
          for (int y = 0; y < srcData.Height; y++)
          {
            if (srcBuffer[(y * srcData.Stride) + (4 * x) + 3] != 0)
            {
              xMin = x;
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

        // Image is empty...
        if (!foundPixel)
        {
          // For a fully transparent bitmap no crop region exists, so null is returned and the
          // finally block still unlocks.
          return null;
        }

        // Find yMin
        for (int y = 0; y < srcData.Height; y++)
        {
          bool stop = false;
          // No opaque pixel lies left of xMin, so rows only need checking from xMin on; the two
          // later scans narrow their ranges the same way using the bounds already found.
          for (int x = xMin; x < srcData.Width; x++)
          {
            if (srcBuffer[(y * srcData.Stride) + (4 * x) + 3] != 0)
            {
              yMin = y;
              stop = true;
              break;
            }
          }

          if (stop)
          {
            break;
          }
        }

        // Find xMax
        for (int x = srcData.Width - 1; x >= xMin; x--)
        {
          bool stop = false;
          for (int y = yMin; y < srcData.Height; y++)
          {
            if (srcBuffer[(y * srcData.Stride) + (4 * x) + 3] != 0)
            {
              xMax = x;
              stop = true;
              break;
            }
          }

          if (stop)
          {
            break;
          }
        }

        // Find yMax
        for (int y = srcData.Height - 1; y >= yMin; y--)
        {
          bool stop = false;
          for (int x = xMin; x <= xMax; x++)
          {
            if (srcBuffer[(y * srcData.Stride) + (4 * x) + 3] != 0)
            {
              yMax = y;
              stop = true;
              break;
            }
          }

          if (stop)
          {
            break;
          }
        }

        // Left and top step one pixel outward unless already at zero. FromLTRB treats right and
        // bottom as exclusive, so +2 includes the last opaque column or row plus one more.
        // Example: xMin 5 and xMax 10 give left 4, right 12, width 8.
        cropRect = Rectangle.FromLTRB(xMin > 0 ? xMin - 1 : 0,
          yMin > 0 ? yMin - 1 : 0,
          xMax + 2,
          yMax + 2);
      }
      finally
      {
        if (srcData != null)
        {
          // Unlocking in finally releases the bits even when the scan returns early or throws.
          source.UnlockBits(srcData);
        }
      }

      // Create trimmed image
      Bitmap target = new Bitmap(cropRect.Width, cropRect.Height);

      Rectangle targetRect = new Rectangle(0, 0, cropRect.Width, cropRect.Height);
      using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(target))
      {
        // Copies the cropRect area of the source to the origin of the target at the same pixel
        // size.
        g.DrawImage(source, targetRect, cropRect, System.Drawing.GraphicsUnit.Pixel);
      }

      return target;
    }

    /// <summary>
    /// Trim the bitmap source.
    /// </summary>
    /// <param name="bitmapSource">
    /// The bitmap source.
    /// </param>
    /// <returns>
    /// The <see cref="Bitmap"/>.
    /// </returns>
    public static System.Drawing.Bitmap TrimBitmap(BitmapSource bitmapSource)
    {
            // Converts through a PNG round trip and hands the result to the Bitmap overload.
            var bitmap = BitmapFromSource(bitmapSource);

      return TrimBitmap(bitmap);
    }

    /// <summary>
    /// Transform a bitmap to a bitmap source
    /// </summary>
    /// <param name="source">
    /// The bitmap.
    /// </param>
    /// <returns>
    /// The <see cref="BitmapSource"/>.
    /// </returns>
    public static BitmapSource BitmapToBitmapSource(System.Drawing.Bitmap source)
    {
      if (source == null)
      {
        return null;
      }

      using (var memory = new MemoryStream())
      {
        source.Save(memory, ImageFormat.Png);
        // Rewinds the stream after saving so the decoder reads from the start.
        memory.Position = 0;

        BitmapImage bitmapImage = new BitmapImage();
        bitmapImage.BeginInit();
        bitmapImage.StreamSource = memory;
        // OnLoad decodes the whole image during EndInit, so the image stays usable after the using
        // block disposes the stream.
        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
        bitmapImage.EndInit();

        return bitmapImage;
      }
    }

    /// <summary>
    /// Bitmap from BitmapSource.
    /// Converts the source to a System.Drawing.Bitmap.
    /// </summary>
    /// <param name="source">
    /// The source.
    /// </param>
    /// <returns>
    /// The <see cref="System.Drawing.Bitmap"/>.
    /// </returns>
    public static System.Drawing.Bitmap BitmapFromSource(BitmapSource source)
    {
      if (source == null)
      {
        return null;
      }

      using (MemoryStream outStream = new MemoryStream())
      {
        BitmapEncoder enc = new PngBitmapEncoder();
        enc.Frames.Add(BitmapFrame.Create(source));
        enc.Save(outStream);

        // A GDI+ bitmap built from a stream needs that stream to stay open. Copying it into a
        // second Bitmap gives a result that doesn't depend on outStream, which is disposed on
        // return.
        return new System.Drawing.Bitmap(new System.Drawing.Bitmap(outStream));
      }
    }
  }
}

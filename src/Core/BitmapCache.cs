/*
 * Loads each bitmap from disk once per file name and keeps it in a dictionary. Any image larger
 * than the primary screen is shrunk, and its corner colour is made transparent when all four
 * corners match. Failed loads are logged and remembered as null.
 */
namespace BRADANIX.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Drawing;
    using System.Windows.Forms;

    using BRADANIX.Library;

    public class BitmapCache
    {
        public string ImagePath { get; set; }

        /// <summary>
        /// Keyed by the name as passed to Load, before the placeholder is replaced; a null value
        /// marks a file that failed to load.
        /// </summary>
        public IDictionary<string, Bitmap> bitmapMap;

        public BitmapCache()
        {
            bitmapMap = new Dictionary<string, Bitmap>();
        }

        public Bitmap Load(string bitmapFilename)
        {
            Bitmap bitmap;
            // A key present with a null value returns null here, so a failed file is not retried
            // while its entry remains.
            if (bitmapMap.Keys.Contains(bitmapFilename))
            {
                bitmap = bitmapMap[bitmapFilename];
            }
            else
            {
                try
                {
                    bitmap = new Bitmap(bitmapFilename.Replace("$(DocumentImagePath)", ImagePath));
                    var screenWidth = Screen.PrimaryScreen.Bounds.Width;
                    var screenHeight = Screen.PrimaryScreen.Bounds.Height;

                    // Scales to exactly the screen size without keeping the aspect ratio. A
                    // 3840x1080 image on a 1920x1080 screen becomes 1920x1080, halved horizontally
                    // only.
                    if (bitmap.Width > screenWidth || bitmap.Height > screenHeight)
                    {
                        var newBitmap = new Bitmap(screenWidth, screenHeight);
                        using (var newBitmapGraphics = Graphics.FromImage(newBitmap))
                        newBitmapGraphics.DrawImage(bitmap,
                            new Rectangle(0, 0, newBitmap.Width, newBitmap.Height),
                            new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                            GraphicsUnit.Pixel);

                        bitmap.Dispose();
                        bitmap = newBitmap;
                    }

                    // When all four corner pixels share one colour, that colour becomes
                    // transparent everywhere in the image.
                    if (bitmap.GetPixel(0, 0) == bitmap.GetPixel(bitmap.Width - 1, 0)
                        && bitmap.GetPixel(0, 0) == bitmap.GetPixel(0, bitmap.Height - 1)
                        && bitmap.GetPixel(0, 0) == bitmap.GetPixel(bitmap.Width - 1, bitmap.Height - 1))
                    {
                        bitmap.MakeTransparent(bitmap.GetPixel(0, 0));
                    }

                    bitmapMap[bitmapFilename] = bitmap;
                }
                catch (Exception e)
                {
                    Log.Write(e);
                    bitmapMap[bitmapFilename] = null;
                    return null;
                }
            }
            return bitmap;
        }
    }
}

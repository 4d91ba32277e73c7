/*
 * Resizes each image file in place. For each path it reads the bytes, works out the target size
 * from the given width and height or from halving, and redraws the image with high-quality bicubic
 * settings. It then saves the result over the original file. The whole list shares one set of size
 * arguments.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace MenuOnlineFendanix.services
{
    public static class ImageUtilites
    {
        /// <summary>
        /// There are two modes. With resizeInHalf set, both sides are halved. Otherwise, whichever
        /// of width or height is zero is derived from the other so the aspect ratio is kept.
        /// </summary>
        public static void ResizeImages(IEnumerable<string> imagesPaths, int DefaultResizeImgWidth = 0, int DefaultResizeImgHeight = 0,
            bool resizeInHalf = false)
        {
            foreach (var inputPath in imagesPaths)
            {
                // Loading from a copy in memory rather than from the path keeps the file from
                // being locked by GDI+, so it can be overwritten when the method saves.
                var fileBytes = File.ReadAllBytes(inputPath);
                using (var image = new Bitmap(new MemoryStream(fileBytes)))
                {

                    var originalWidth = image.Width;
                    var originalHeight = image.Height;
                    var newWidth = DefaultResizeImgWidth;
                    var newHeight = DefaultResizeImgHeight;

                    // If both sizes are given, both are used as they are and the aspect ratio may
                    // change. If both are zero, both stay zero and the size check below throws.
                    if (!resizeInHalf)
                    {
                        if (newHeight == 0)
                        {
                            // For example, an 800x600 image with width 400 gives 600/800*400 = 300
                            // for the height.
                            newHeight = (int)((float)originalHeight / originalWidth * newWidth);
                        }
                        else if (newWidth == 0)
                        {
                            // For example, an 800x600 image with height 300 gives 800/600*300 =
                            // 400 for the width.
                            newWidth = (int)((float)originalWidth / originalHeight * newHeight);
                        }
                    }
                    else
                    {
                        // Integer division rounds down, so a side of 801 becomes 400, and a side
                        // of 1 becomes 0, which is then rejected.
                        newWidth = originalWidth / 2;
                        newHeight = originalHeight / 2;
                    }

                    // Ensure the new dimensions are valid
                    if (newWidth <= 0 || newHeight <= 0)
                    {
                        // The exception stops the loop, and files earlier in the list stay
                        // resized.
                        throw new ArgumentException("Invalid dimensions for resizing the image.");
                    }

                    // Create a new bitmap with the desired dimensions
                    using var resizedImage = new Bitmap(newWidth, newHeight);

                    // Create a graphics object from the resized image
                    using (var graphics = Graphics.FromImage(resizedImage))
                    {
                        graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        graphics.SmoothingMode = SmoothingMode.HighQuality;
                        graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        graphics.CompositingQuality = CompositingQuality.HighQuality;
                        // Draw the original image onto the resized image with the new dimensions
                        graphics.DrawImage(image, 0, 0, newWidth, newHeight);
                    }

                    // Save the resized and smoothed image
                    using (var stream = new MemoryStream())
                    {
                        resizedImage.Save(stream, ImageFormat.Png);
                        var outputImageBytes = stream.ToArray();
                    }

                    // This overwrites the source file at its original path.
                    resizedImage.Save(inputPath);
                }
            }
        }
    }
}

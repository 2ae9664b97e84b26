/*
 * MVC actions that render text or a gradient line as PNG bytes through DrawingHelper. Both encode
 * the bitmap into a memory stream, copy it into an array and return it as an image/png file
 * result.
 */
using System.IO;
using System.Web.Mvc;
using IxdeRio.Core.Drawing;
using System.Drawing.Imaging;
using System.Drawing;

namespace IxdeRio.Core.Mvc3.Controllers
{
    public class CommonActionsController : Controller
    {
        /// <summary>
        /// Fonts come from a virtual path, and the offsets are passed straight to DrawingHelper.
        /// </summary>
        public FileContentResult RenderText(string textToRender, int fontSize, string color, string fontFileVirtualPath, bool antiAlias = true, int hOffset = 0, int vOffset = 0)
        {
            byte[] imageBytes = null;

            Bitmap bmp = DrawingHelper.GetBitmapForText(textToRender, fontSize, color, antiAlias, fontFileVirtualPath, hOffset, vOffset);

            // The using blocks dispose the bitmap and the stream even if Save throws.
            using (bmp)
            using (MemoryStream memoryStream = new MemoryStream())
            {
                bmp.Save(memoryStream, ImageFormat.Png);

                // Save leaves the position at the end of the stream, so it is rewound before the
                // single Read copies all of it.
                memoryStream.Position = 0;
                imageBytes = new byte[memoryStream.Length];
                memoryStream.Read(imageBytes, 0, (int)memoryStream.Length);
            }

            if (imageBytes == null) return null;

            return File(imageBytes, "image/png");
        }

        /// <summary>
        /// Chooses a horizontal or vertical drawing from lineDirection. Any other value leaves bmp
        /// null and the action returns null.
        /// </summary>
        public FileContentResult DrawLineWithGradient(int length, string startColor, string endColor, LineDirection lineDirection, int lineWeight = 1)
        {
            byte[] imageBytes = null;

            Bitmap bmp = null;

            switch (lineDirection)
            {
                case LineDirection.Horizontal:

                    bmp = DrawingHelper.DrawHorizontalLineWithGradient(length, startColor, endColor, lineWeight);

                    break;

                case LineDirection.Vertical:

                    bmp = DrawingHelper.DrawVerticalLineWithGradient(length, startColor, endColor, lineWeight);

                    break;
            }

            // Returning here skips the encoding step when no bitmap was drawn.
            if (bmp == null) return null;

            using (bmp)
            using (MemoryStream memoryStream = new MemoryStream())
            {
                bmp.Save(memoryStream, ImageFormat.Png);

                memoryStream.Position = 0;
                imageBytes = new byte[memoryStream.Length];
                memoryStream.Read(imageBytes, 0, (int)memoryStream.Length);
            }

            if (imageBytes == null) return null;

            return File(imageBytes, "image/png");
        }
    }
}

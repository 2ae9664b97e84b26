using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Web;
using IxdeRio.Core.Mvc3.Helpers;

namespace IxdeRio.Core.Drawing
{
	/// <summary>
	/// Helper methods for drawing.
	/// </summary>
	public static class DrawingHelper
	{
		/// <summary>
		/// Gets a bitmap for a text string.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="fontSize">Size of the font.</param>
		/// <param name="color">The color.</param>
		/// <param name="antiAlias">if set to <c>true</c> if should have anti alias.</param>
		/// <param name="hOffset">The horizontal offset.</param>
		/// <param name="vOffset">The vertical offset.</param>
		/// <returns>A bitmap for the given string.</returns>
		public static Bitmap GetBitmapForText(string text, int fontSize, string color, bool antiAlias, string fontFileVirtualPath, int hOffset, int vOffset)
		{
			// This 1x1 bitmap only provides a Graphics for measuring the text; it is replaced
			// below.
			Bitmap bitmap = new Bitmap(1, 1);
			int width = 0;
			int height = 0;

			FontFamily fontFamily = FontHelper.GetFontFamilyFromFontFile(fontFileVirtualPath);
			Font font = new Font(fontFamily, fontSize, FontStyle.Regular, GraphicsUnit.Pixel);

			Graphics graphics = Graphics.FromImage(bitmap);
			SizeF stringSize = graphics.MeasureString(text, font, new PointF(0.0F, 0.0F), StringFormat.GenericDefault);
			// Measured sizes are truncated, so a width of 52.7 becomes 52.
			width = (int)stringSize.Width;
			height = (int)graphics.MeasureString(text, font, new PointF(0.0F, 0.0F), StringFormat.GenericDefault).Height;
			// Offsets pad both sides: width 52 with hOffset 3 gives 58.
			width += hOffset * 2;
			height += vOffset * 2;
			graphics.Dispose();

			Bitmap measuringBitmap = bitmap;
			// Math.Max keeps the bitmap at least 1x1, because Bitmap rejects zero sizes, as with
			// empty text and zero offsets.
			bitmap = new Bitmap(measuringBitmap, new Size(Math.Max(width, 1), Math.Max(height, 1)));
			measuringBitmap.Dispose();
			graphics = Graphics.FromImage(bitmap);
			// Cleared to transparent so that only the glyphs are opaque.
			graphics.Clear(Color.Transparent);
			if (antiAlias)
			{
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
				graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
			}
			using (Brush brush = new SolidBrush(FromColorHexString(color)))
			{
				// Drawn at the offsets, inside the padding added above.
				graphics.DrawString(text, font, brush, hOffset, vOffset);
			}

			graphics.Flush();
			graphics.Dispose();
			font.Dispose();

			return bitmap;
		}

		/// <summary>
		/// Draws the horizontal line with gradient.
		/// </summary>
		/// <param name="length">The length.</param>
		/// <param name="startColor">The start color.</param>
		/// <param name="endColor">The end color.</param>
		/// <param name="lineWeight">The line weight.</param>
		/// <returns>A bitmap holding the drawn line.</returns>
		public static Bitmap DrawHorizontalLineWithGradient(int length, string startColor, string endColor, int lineWeight)
		{
			// Both length and lineWeight must be positive, or Bitmap throws.
			Bitmap bitmap = new Bitmap(length, lineWeight);
			Graphics graphics = Graphics.FromImage(bitmap);
			graphics.Clear(Color.Transparent);
			// The gradient runs along x, from startColor at 0 to endColor at length.
			using (Brush gradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(length, 0), DrawingHelper.FromColorHexString(startColor), DrawingHelper.FromColorHexString(endColor)))
			{
				using (Pen pen = new Pen(gradientBrush, lineWeight))
				{
					graphics.DrawLine(pen, new Point(0, 0), new Point(length, 0));
				}
			}
			graphics.Flush();
			graphics.Dispose();

			return bitmap;
		}

		/// <summary>
		/// Draws the vertical line with gradient.
		/// </summary>
		/// <param name="length">The length.</param>
		/// <param name="startColor">The start color.</param>
		/// <param name="endColor">The end color.</param>
		/// <param name="lineWeight">The line weight.</param>
		/// <returns>A bitmap holding the drawn line.</returns>
		public static Bitmap DrawVerticalLineWithGradient(int length, string startColor, string endColor, int lineWeight)
		{
			Bitmap bitmap = new Bitmap(lineWeight, length);
			Graphics graphics = Graphics.FromImage(bitmap);
			graphics.Clear(Color.Transparent);
			// The gradient runs along y, from startColor at 0 to endColor at length.
			using (Brush gradientBrush = new LinearGradientBrush(new Point(0, 0), new Point(0, length), DrawingHelper.FromColorHexString(startColor), DrawingHelper.FromColorHexString(endColor)))
			{
				using (Pen pen = new Pen(gradientBrush, lineWeight))
				{
					graphics.DrawLine(pen, new Point(0, 0), new Point(0, length));
				}
			}
			graphics.Flush();
			graphics.Dispose();

			return bitmap;
		}

		/// <summary>
		/// Generates a color using a hex color string.
		/// </summary>
		/// <param name="colorHexString">The color hex string.</param>
		/// <returns>The color described by the hex string.</returns>
		public static Color FromColorHexString(string colorHexString)
		{
			// The '#' is optional. Exactly six hex digits are read and alpha is always 255, so
			// "FF8000" gives R 255, G 128, B 0. Shorter strings throw and extra characters are
			// ignored.
			string hexString = colorHexString.StartsWith("#") ? colorHexString : string.Format("#{0}", colorHexString);
			int redChannel = int.Parse(hexString.Substring(1, 2), System.Globalization.NumberStyles.HexNumber);
			int greenChannel = int.Parse(hexString.Substring(3, 2), System.Globalization.NumberStyles.HexNumber);
			int blueChannel = int.Parse(hexString.Substring(5, 2), System.Globalization.NumberStyles.HexNumber);

			return Color.FromArgb(redChannel, greenChannel, blueChannel);
		}

		/// <summary>
		/// Turns a color into a hex string.
		/// </summary>
		/// <param name="color">The color.</param>
		/// <returns>The RGB hex string for the color.</returns>
		public static string ToHexString(Color color)
		{
			// Alpha is dropped; output is uppercase with a leading '#', e.g. R 255, G 128, B 0
			// gives "#FF8000".
			string hexString = string.Format("#{0}{1}{2}", color.R.ToString("X2"), color.G.ToString("X2"), color.B.ToString("X2"));
			return hexString;
		}
	}
}

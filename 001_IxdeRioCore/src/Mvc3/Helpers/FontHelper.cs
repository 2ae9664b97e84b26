using System.Drawing;
using System.Drawing.Text;
using System.Linq;
using System.Web;

namespace IxdeRio.Core.Mvc3.Helpers
{
	/// <summary>
	/// Provides methods to help in the Font handling.
	/// </summary>
	public static class FontHelper
	{
		/// <summary>
		/// Gets the font family from font file.
		/// </summary>
		/// <param name="fontFileVirtualPath">The font file virtual path.</param>
		/// <returns>The first font family contained in the font file.</returns>
		public static FontFamily GetFontFamilyFromFontFile(string fontFileVirtualPath)
		{
			// A new collection is built on every call.
			PrivateFontCollection fontCollection = new PrivateFontCollection();
			// The path is resolved through the current HTTP context, so this needs a running
			// request. Families[0] throws if the file holds no family.
			fontCollection.AddFontFile(HttpContext.Current.Server.MapPath(fontFileVirtualPath));
			return fontCollection.Families[0];
		}
	}
}

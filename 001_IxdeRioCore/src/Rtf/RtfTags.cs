/*
 * RTF control-word strings: the document start, four end variants, table and paragraph markers,
 * and paired open and close tags for bold, italic and underline.
 */
namespace IxdeRio.Core.Rtf
{
    public class RtfTags
    {
        public const string RtfStart = @"{\rtf";
        public const string RtfEnd1 = @"}";
        /// <summary>
        /// These are verbatim strings, so \r and \n here are a backslash followed by a letter.
        /// </summary>
        public const string RtfEnd2 = @"}\r";
        public const string RtfEnd3 = @"}\r\n";
        public const string RtfEnd4 = @"}\par \r\n";

        public const string FontTbl = @"{\fonttbl";
        public const string ColorTbl = @"{\colortbl";
        public const string Viewkind = @"\viewkind";
        public const string Par = @"\par ";
        public const string Line = @"\line ";

        /// <summary>
        /// Open tags end with a space and close tags start with one, so bold around x gives \b x
        /// \b0.
        /// </summary>
        public const string Bold = @"\b ";
        public const string BoldClose = @" \b0";

        public const string Italic = @"\i ";
        public const string ItalicClose = @" \i0";

        public const string Underline = @"\ul ";
        public const string UnderlineClose = @" \ul0";
    }
}

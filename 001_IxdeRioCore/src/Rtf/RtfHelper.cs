using System;
using System.Collections.Generic;

namespace IxdeRio.Core.Rtf
{
	/// <summary>
	/// Provides helper methods to work with RTF.
	/// </summary>
	public class RtfHelper
	{
		/// <summary>
		/// The rtf char codes
		/// </summary>
		private static Dictionary<string, string> rtfCharCodes =
			new Dictionary<string, string>() { 
						{"\\'20", " "}, 
						{"\\'21", "!"},
						{"\\'22", "\""},
						{"\\'23", "#"},
						{"\\'24", "$"},
						{"\\'25", "%"},
						{"\\'26", "&"},
						{"\\'27", "\u02BC"},
						{"\\'28", "("},
						{"\\'29", ")"},
						{"\\'2a", "*"},
						{"\\'2b", "+"},
						{"\\'2c", ","},
						{"\\'2d", "-"},
						{"\\'2e", "."},
						{"\\'2f", "/"},
						{"\\'30", "0"},
						{"\\'31", "1"},
						{"\\'32", "2"},
						{"\\'33", "3"},
						{"\\'34", "4"},
						{"\\'35", "5"},
						{"\\'36", "6"},
						{"\\'37", "7"},
						{"\\'38", "8"},
						{"\\'39", "9"},
						{"\\'3a", ":"},
						{"\\'3b", ";"},
						{"\\'3c", "<"},
						{"\\'3d", "="},
						{"\\'3e", ">"},
						{"\\'3f", "?"},
						{"\\'40", "@"},
						
						{"\\'5b", "["},
						{"\\'5c", "\\"},
						{"\\'5d", "]"},
						{"\\'5e", "^"},
						{"\\'5f", "_"},
						{"\\'60", "`"},
						
						{"\\'7b", "{"},
						{"\\'7c", "|"},
						{"\\'7d", "}"},
						{"\\'7e", "~"},
						{"\\'80", "€"},
						{"\\'82", "‚"},
						{"\\'83", "ƒ"},
						{"\\'84", "„"},
						{"\\'85", "…"},
						{"\\'86", "†"},
						{"\\'87", "‡"},
						{"\\'88", "\u0302 "},
						{"\\'89", "‰"},
						{"\\'8a", "Š"},
						{"\\'8b", "‹"},
						{"\\'8c", "Œ"},
						{"\\'8e", "Ž"},
						{"\\'91", "\u02BB"},
						{"\\'92", "\u02BC"},
						{"\\'93", "“"},
						{"\\'94", "”"},
						{"\\'95", "•"},
						{"\\'96", "–"},
						{"\\'97", "—"},
						{"\\'98", "~"},
						{"\\'99", "™"},
						{"\\'9a", "š"},
						{"\\'9b", "›"},
						{"\\'9c", "œ"},
						{"\\'9e", "ž"},
						{"\\'9f", "Ÿ"},
						
						{"\\~", " "}, 

						{"\\'a1", "¡"},
						{"\\'a2", "¢"}, 
						{"\\'a3", "£"}, 
						{"\\'a4", "¤"},
						{"\\'a5", "¥"},
						{"\\'a6", "¦"},
						{"\\'a7", "§"},
						{"\\'a8", "¨"},
						{"\\'a9", "©"},
						{"\\'aa", "ª"},
						{"\\'ab", "«"},
						{"\\'ac", "¬"}, 
						{"\\-", "\u00AD\u00AD\u00AD\u00AD\u00AD\u00AD-"},
						{"\\'ae", "®"},
						{"\\'af", "¯"},
						{"\\'b0", "°"},
						{"\\'b1", "±"},
						{"\\'b2", "²"},
						{"\\'b3", "³"},
						{"\\'b4", "´"},
						{"\\'b5", "µ"},
						{"\\'b6", "¶"},
						{"\\'b7", "•"},
						{"\\'b8", "¸"},
						{"\\'b9", "¹"},
						{"\\'ba", "º"},
						{"\\'bb", "»"}, 
						{"\\'bc", "¼"}, 
						{"\\'bd", "½"}, 
						{"\\'be", "¾"}, 
						{"\\'bf", "¿"},
						{"\\'c0", "À"}, 
						{"\\'c1", "Á"},
						{"\\'c2", "Â"},
						{"\\'c3", "Ã"},
						{"\\'c4", "Ä"}, 
						{"\\'c5", "Å"},
						{"\\'c6", "Æ"},
						{"\\'c7", "Ç"},
						{"\\'c8", "È"},
						{"\\'c9", "É"},
						{"\\'ca", "Ê"},
						{"\\'cb", "Ë"},
						{"\\'cc", "Ì"},
						{"\\'cd", "Í"},
						{"\\'ce", "Î"},
						{"\\'cf", "Ï"},
						{"\\'d0", "Ð"},
						{"\\'d1", "Ñ"},
						{"\\'d2", "Ò"},
						{"\\'d3", "Ó"},
						{"\\'d4", "Ô"},
						{"\\'d5", "Õ"},
						{"\\'d6", "Ö"},
						{"\\'d7", "×"}, 
						{"\\'d8", "Ø"},
						{"\\'d9", "Ù"},
						{"\\'da", "Ú"},
						{"\\'db", "Û"},
						{"\\'dc", "Ü"}, 
						{"\\'dd", "Ý"},
						{"\\'de", "Þ"},
						{"\\'df", "ß"},
						{"\\'e0", "à"},
						{"\\'e1", "á"},
						{"\\'e2", "â"},
						{"\\'e3", "ã"},
						{"\\'e4", "ä"},
						{"\\'e5", "å"},
						{"\\'e6", "æ"},
						{"\\'e7", "ç"},
						{"\\'e8", "è"},
						{"\\'e9", "é"},
						{"\\'ea", "ê"},
						{"\\'eb", "ë"},
						{"\\'ec", "ì"},
						{"\\'ed", "í"},
						{"\\'ee", "î"},
						{"\\'ef", "ï"},
						{"\\'f0", "ð"},
						{"\\'f1", "ñ"},
						{"\\'f2", "ò"},
						{"\\'f3", "ó"},
						{"\\'f4", "ô"},
						{"\\'f5", "õ"},
						{"\\'f6", "ö"},
						{"\\'f7", "÷"},
						{"\\'f8", "ø"},
						{"\\'f9", "ù"},
						{"\\'fa", "ú"},
						{"\\'fb", "û"},
						{"\\'fc", "ü"},
						{"\\'fd", "ý"},
						{"\\'fe", "þ"},
						{"\\'ff", "ÿ"}
		};

		#region Public Methods

		/// <summary>
		/// Determines whether the specified rich text is rtf.
		/// </summary>
		/// <param name="text">The text to evaluate.</param>
		/// <returns>
		/// 	<c>true</c> if the specified text is rtf; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsRtf(string text)
		{
			// The verbatim endings @"}\r" and @"}\r\n" match a literal backslash followed by r or
			// n, not real line breaks.
			return
				text.StartsWith(@"{\rtf") &&
				(text.EndsWith("}") || text.EndsWith(@"}\r") || text.EndsWith(@"}\r\n") || text.EndsWith(@"}\par \r\n"));
		}

		/// <summary>
		/// Converts an RTF text to plain text.
		/// </summary>
		/// <param name="rtfText">The rtf text.</param>
		/// <param name="plainText">The plain text.</param>
		/// <returns>True if successfully parsed, otherwise false.</returns>
		public static bool ConvertToPlainText(string rtfText, out string plainText)
		{
			string result = rtfText;

			// Trimmed first, so surrounding whitespace and real line breaks do not affect
			// detection.
			result = result.Trim();
			if (!IsRtf(result))
			{
				// Every failure returns the untouched, untrimmed input together with false.
				plainText = rtfText;
				return false;
			}

			// The header, font table, color table and viewkind are removed before char codes are
			// replaced. Decoded characters such as '{' or '\' would otherwise confuse the brace
			// and tag searches.
			if (!RemoveStartingRtfTag(ref result))
			{
				plainText = rtfText;
				return false;
			}

			int fontTblIndex;
			if (HasFontTable(result, out fontTblIndex))
			{
				if (!RemoveFontTbl(ref result, fontTblIndex))
				{
					plainText = rtfText;
					return false;
				}
			}

			int colorTblIndex;
			if (HasColorTable(result, out colorTblIndex))
			{
				if (!RemoveColorTbl(ref result, colorTblIndex))
				{
					plainText = rtfText;
					return false;
				}
			}

			// \viewkind is optional, but if present without a following space the whole conversion
			// fails.
			if (result.IndexOf(@"\viewkind") != -1 && !RemoveViewkind(ref result))
			{
				plainText = rtfText;
				return false;
			}

			// Codes missing from the table stay in the text unchanged.
			ReplaceRtfCharCodes(ref result);

			if (!RemoveBoldTags(ref result))
			{
				plainText = rtfText;
				return false;
			}

			if (!RemoveItalicTags(ref result))
			{
				plainText = rtfText;
				return false;
			}

			if (!RemoveUnderlineTags(ref result))
			{
				plainText = rtfText;
				return false;
			}

			if (!RemoveEndingRtfTag(ref result))
			{
				plainText = rtfText;
				return false;
			}

			// \par is dropped without a line break, while \line becomes CRLF.
			result = result.Replace(@"\par ", string.Empty);
			result = result.Replace(@"\line ", "\r\n");

			result = result.Trim();
			plainText = result;

			return true;
		}

		#endregion

		#region Private Static Methods

		/// <summary>
		/// Replaces the RTF char codes.
		/// </summary>
		/// <param name="rtf">The RTF.</param>
		private static void ReplaceRtfCharCodes(ref string rtf)
		{
			foreach (string charCode in rtfCharCodes.Keys)
			{
				rtf = rtf.Replace(charCode, rtfCharCodes[charCode]);
			}
		}

		/// <summary>
		/// Removes the ending RTF tag.
		/// </summary>
		/// <param name="rtf">The RTF.</param>
		/// <returns>True if the ending tag was found and removed; false otherwise.</returns>
		private static bool RemoveEndingRtfTag(ref string rtf)
		{
			// Only one ending is removed, and "}" is tried first.
			if (rtf.EndsWith("}"))
			{
				rtf = rtf.Substring(0, rtf.Length - @"}".Length);
				return true;
			}
			else if (rtf.EndsWith(@"}\r"))
			{
				rtf = rtf.Substring(0, rtf.Length - @"}\r".Length);
				return true;
			}
			else if (rtf.EndsWith(@"}\r\n"))
			{
				rtf = rtf.Substring(0, rtf.Length - @"}\r\n".Length);
				return true;
			}
			else if (rtf.EndsWith(@"}\par \r\n"))
			{
				rtf = rtf.Substring(0, rtf.Length - @"}\par \r\n".Length);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Removes the starting RTF tag.
		/// </summary>
		/// <param name="rtf">The RTF.</param>
		/// <returns>True if the starting tag was found and removed; false otherwise.</returns>
		private static bool RemoveStartingRtfTag(ref string rtf)
		{
			// The search starts after "{\rtf" and keeps text from the next "{". So
			// "{\rtf1\ansi{\fonttbl...}" becomes "{\fonttbl...}" and the header control words are
			// dropped.
			int startIndex = rtf.IndexOf("{", @"{\rtf".Length);

			if (startIndex != -1)
			{
				rtf = rtf.Substring(startIndex);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Removes the viewkind RTF tag.
		/// </summary>
		/// <param name="rtf">The RTF.</param>
		/// <returns>True if the tag was found and removed; false otherwise.</returns>
		private static bool RemoveViewkind(ref string rtf)
		{
			int viewkindIndex = rtf.IndexOf(@"\viewkind", 0);
			if (viewkindIndex != -1)
			{
				int endViewkindIndex = rtf.IndexOf(" ", viewkindIndex);
				if (endViewkindIndex != -1)
				{
					endViewkindIndex += 1;
					rtf = rtf.Remove(viewkindIndex, endViewkindIndex - viewkindIndex);
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Removes the bold tags.
		/// </summary>
		/// <param name="rtfText">The rtf text.</param>
		/// <returns>True if all tags were removed successfully, otherwise false.</returns>
		private static bool RemoveBoldTags(ref string rtfText)
		{
			int startIndex = 0;
			// Removes "\b " and the next " \b0" and keeps the text between, so "\b Hi \b0" becomes
			// "Hi". An unmatched "\b " is left as is and skipped. Always returns true.
			int boldStartIndex = rtfText.IndexOf(@"\b ", startIndex);
			while (boldStartIndex != -1)
			{
				int boldEndIndex = rtfText.IndexOf(@" \b0", boldStartIndex);
				if (boldEndIndex != -1)
				{
					rtfText = rtfText.Remove(boldStartIndex, @"\b ".Length);
					// The end was found before the opening marker was removed, so it moves left by
					// that marker's length.
					boldEndIndex -= @"\b ".Length;
					rtfText = rtfText.Remove(boldEndIndex, @" \b0".Length);
					// Resumes at the join point so that later pairs are still found.
					startIndex = boldEndIndex;
				}
				else
				{
					startIndex = boldStartIndex + @"\b ".Length;
				}

				boldStartIndex = rtfText.IndexOf(@"\b ", startIndex);
			}

			return true;
		}

		/// <summary>
		/// Removes the italic tags.
		/// </summary>
		/// <param name="rtfText">The rtf text.</param>
		/// <returns>True if all tags were removed successfully, otherwise false.</returns>
		private static bool RemoveItalicTags(ref string rtfText)
		{
			int startIndex = 0;
			// Same scheme as RemoveBoldTags, with "\i " and " \i0".
			int italicStartIndex = rtfText.IndexOf(@"\i ", startIndex);
			while (italicStartIndex != -1)
			{
				int italicEndIndex = rtfText.IndexOf(@" \i0", italicStartIndex);
				if (italicEndIndex != -1)
				{
					rtfText = rtfText.Remove(italicStartIndex, @"\i ".Length);
					italicEndIndex -= @"\i ".Length;
					rtfText = rtfText.Remove(italicEndIndex, @" \i0".Length);
					startIndex = italicEndIndex;
				}
				else
				{
					startIndex = italicStartIndex + @"\i ".Length;
				}

				italicStartIndex = rtfText.IndexOf(@"\i ", startIndex);
			}

			return true;
		}

		/// <summary>
		/// Removes the underline tags.
		/// </summary>
		/// <param name="rtfText">The rtf text.</param>
		/// <returns>True if all tags were removed successfully, otherwise false.</returns>
		private static bool RemoveUnderlineTags(ref string rtfText)
		{
			int startIndex = 0;
			int underlineStartIndex = rtfText.IndexOf(@"\ul ", startIndex);
			while (underlineStartIndex != -1)
			{
				int underlineEndIndex = rtfText.IndexOf(@" \ul0", underlineStartIndex);
				if (underlineEndIndex != -1)
				{
					rtfText = rtfText.Remove(underlineStartIndex, @"\ul ".Length);
					underlineEndIndex -= @"\ul ".Length;
					rtfText = rtfText.Remove(underlineEndIndex, @" \ul0".Length);
					startIndex = underlineEndIndex;
				}
				else
				{
					startIndex = underlineStartIndex + @"\ul ".Length;
				}

				underlineStartIndex = rtfText.IndexOf(@"\ul ", startIndex);
			}

			return true;
		}

		/// <summary>
		/// Removes the font TBL.
		/// </summary>
		/// <param name="rtfText">The rtf text.</param>
		/// <param name="fontTblIndex">Index of the font TBL.</param>
		/// <returns>True if the method could locate and remove the font table, otherwise false.</returns>
		private static bool RemoveFontTbl(ref string rtfText, int fontTblIndex)
		{
			// The table ends at the first "}}" after its start, so "{\fonttbl{\f0 Arial;}}" is
			// removed whole, both closing braces included.
			int fontTblEndingTagIndex = rtfText.IndexOf(@"}}", fontTblIndex);
			if (fontTblEndingTagIndex != -1)
			{
				fontTblEndingTagIndex += 2;
				rtfText = rtfText.Remove(fontTblIndex, fontTblEndingTagIndex - fontTblIndex);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Removes the color TBL.
		/// </summary>
		/// <param name="rtfText">The rtf text.</param>
		/// <param name="colorTblIndex">Index of the color TBL.</param>
		/// <returns>True if the method could locate and remove the color table, otherwise false.</returns>
		private static bool RemoveColorTbl(ref string rtfText, int colorTblIndex)
		{
			// The table ends at the first "}", so any nested group would end the match early.
			int fontTblEndingTagIndex = rtfText.IndexOf(@"}", colorTblIndex);
			if (fontTblEndingTagIndex != -1)
			{
				fontTblEndingTagIndex += 1;
				rtfText = rtfText.Remove(colorTblIndex, fontTblEndingTagIndex - colorTblIndex);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Determines whether the rtf text contains the font table tag.
		/// </summary>
		/// <param name="rtf">The rtf text.</param>
		/// <param name="tagIndex">Index of the tag.</param>
		/// <returns>True if the tag is present in the specified text, otherwise false.</returns>
		private static bool HasFontTable(string rtf, out int tagIndex)
		{
			// The match includes the opening brace, so removal starts at the brace.
			tagIndex = rtf.IndexOf(@"{\fonttbl");
			return tagIndex != -1;
		}

		/// <summary>
		/// Determines whether the rtf text contains the color table tag.
		/// </summary>
		/// <param name="rtf">The rtf text.</param>
		/// <param name="tagIndex">Index of the tag.</param>
		/// <returns>True if the tag is present in the specified text, otherwise false.</returns>
		private static bool HasColorTable(string rtf, out int tagIndex)
		{
			tagIndex = rtf.IndexOf(@"{\colortbl");
			return tagIndex != -1;
		}

		#endregion
	}
}

/*
 * String helpers for capitalising, range replacement, stripping listed escape sequences, and
 * turning a small markup subset into HTML-like tags. AsMarkdown checks a cache and tests for
 * supported markers. It then runs ReplaceRegex three times in order (bold, italics, small caps)
 * and finally wraps superscript and subscript contents in doubled small tags. ReplaceRegex uses
 * RangeOfFirstMatchInString and StringByReplacingCharactersInRange to rewrite one match at a time.
 */
using Lorlatro.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Range = Lorlatro.Common.Helpers.Range;

namespace Lorlatro.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Process-wide store of AsMarkdown results keyed by the raw input string; it grows with
        /// each distinct input.
        /// </summary>
        private static Dictionary<string, string> formattedTextCache = new Dictionary<string, string>();

        /// <summary>
        /// Any of these markers means formatting work is needed; without one, the input is returned
        /// unchanged.
        /// </summary>
        private static readonly Regex supportedStylesRegex = new Regex(
                "(\\*\\*(.+?\\*\\*)|\\*(.+?\\*)|small-caps|<sup>|<sub>|<i>)");
        private static readonly string AKTagBold = "b";
        private static readonly string AKTagItalic = "i";
        private static readonly string AKTagSmallCaps = "small";
        private static readonly Regex boldRegex = new Regex("\\*\\*(.+?\\*\\*)");
        /// <summary>
        /// The open and close patterns are the same; ReplaceRegex tells them apart by replacing the
        /// opening marker first, so the next match it finds is the closing one.
        /// </summary>
        private static readonly Regex boldOpenRegex = new Regex("\\*\\*");
        private static readonly Regex boldCloseRegex = new Regex("\\*\\*");
        private static readonly Regex italicsRegex = new Regex("\\*(.+?\\*)");
        private static readonly Regex italicsOpenRegex = new Regex("\\*");
        private static readonly Regex italicsCloseRegex = new Regex("\\*");
        private static readonly Regex smallCapsRegex = new Regex("<span[^>]+(small-caps).+?span>");
        private static readonly Regex smallCapsOpenRegex = new Regex("<span(.+?small-caps.*?>)");
        private static readonly Regex smallCapsCloseRegex = new Regex("</span>");

        public static string UppercaseAllWords(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;
            // Splits on single spaces only, so runs of spaces leave empty words that stay empty
            // and the spacing is kept; e.g. "hELLO wORLD" gives "Hello World".
            return string.Join(" ", s.Split(' ').Select(x => x.UppercaseFirst()));
        }

        public static string UppercaseFirst(this string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return string.Empty;
            }
            // Lowercases the rest with the current culture; e.g. "mcDONALD" gives "Mcdonald".
            return char.ToUpper(s[0]) + s.Substring(1).ToLower();
        }

        public static string StringByReplacingCharactersInRange(this string str, Range range, string stringNew)
        {
            // Removes Length characters at Start, then inserts the new text there; e.g. "abcdef"
            // with (1, 2) and "Z" gives "aZdef". A range outside the string throws
            // ArgumentOutOfRangeException.
            var replacedStr = new StringBuilder(str);
            replacedStr.Remove(range.Start, range.Length);
            replacedStr.Insert(range.Start, stringNew);
            return replacedStr.ToString();
        }

        public static string RemoveUnicodeNotSupported(this string stringIn)
        {
            if (string.IsNullOrWhiteSpace(stringIn))
            {
                return stringIn;
            }

            // Deletes the three listed sequences when they are written as literal text: one or
            // more backslashes, a u, and the four characters shown.
            return new Regex("\\\\+u008d|\\\\+u0090|\\\\+u0081").Replace(stringIn, "");
        }

        public static string AsMarkdown(this string markdown)
        {
            string returnValue;
            // Empty input is never formatted or cached, so it comes back as null.
            formattedTextCache.TryGetValue(markdown, out returnValue);

            if (returnValue == null && markdown.Length > 0)
            {
                if (supportedStylesRegex.Match(markdown).Success)
                {
                    // Bold runs before italics so that a double asterisk is not read as two single
                    // ones; e.g. "**Hi** *yo*" becomes "<b>Hi</b> <i>yo</i>".
                    var formattedBoldString = ReplaceRegex(
                            boldRegex, boldOpenRegex, boldCloseRegex, markdown, AKTagBold, false);
                    var formattedString = ReplaceRegex(
                            italicsRegex, italicsOpenRegex, italicsCloseRegex, formattedBoldString, AKTagItalic, false);
                    // Small caps also uppercases the span text: a span with a small-caps style
                    // around ab becomes <small>AB</small>.
                    var formattedSmallCapsString = ReplaceRegex(
                            smallCapsRegex,
                            smallCapsOpenRegex,
                            smallCapsCloseRegex,
                            formattedString, AKTagSmallCaps, true);
                    var doubleSmallOpen = string.Format("<{0}><{1}>", AKTagSmallCaps, AKTagSmallCaps);
                    var doubleSmallClose = string.Format("</{0}></{1}>", AKTagSmallCaps, AKTagSmallCaps);
                    // Superscript and subscript content is wrapped in two small tags; e.g.
                    // <sup>2</sup> becomes <sup><small><small>2</small></small></sup>.
                    formattedSmallCapsString = formattedSmallCapsString.Replace(
                        "<sup>", string.Format("<sup>{0}", doubleSmallOpen));
                    formattedSmallCapsString = formattedSmallCapsString.Replace(
                        "</sup>", string.Format("{0}</sup>", doubleSmallClose));
                    formattedSmallCapsString = formattedSmallCapsString.Replace(
                        "<sub>", string.Format("<sub>{0}", doubleSmallOpen));
                    formattedSmallCapsString = formattedSmallCapsString.Replace(
                        "</sub>", string.Format("{0}</sub>", doubleSmallClose));
                    returnValue = formattedSmallCapsString;
                }
                else
                {
                    returnValue = markdown;
                }
                // Cached whether or not anything changed, so each distinct input is processed only
                // once.
                formattedTextCache[markdown] = returnValue;
            }
            return returnValue;
        }

        public static string ReplaceRegex(
            this Regex regex, Regex openRegex, Regex closeRegex, string stringIn, string tag, bool convertToUpperCase)
        {
            var str = string.Format("{0}", stringIn);

            // The loop runs once per match in the starting string, but each pass reworks the first
            // match in the current str; earlier matches no longer match because their markers have
            // become tags.
            foreach (Match match in regex.Matches(str))
            {
                var outerMatchRange = regex.RangeOfFirstMatchInString(str);
                var matchText = str.Substring(outerMatchRange.Start, outerMatchRange.Length);
                var openRange = openRegex.RangeOfFirstMatchInString(matchText);
                if (convertToUpperCase)
                {
                    var closeRangeTemp = closeRegex.RangeOfFirstMatchInString(matchText);
                    // The text to uppercase runs from the end of the opening match to the start of
                    // the first closing match inside the outer match.
                    var range = new Range(openRange.Start + openRange.Length, closeRangeTemp.Start - (openRange.Start + openRange.Length));
                    var upperCased = matchText.Substring(range.Start, range.Length).ToUpper();
                    matchText = matchText.StringByReplacingCharactersInRange(range, upperCased);
                }
                matchText = matchText.StringByReplacingCharactersInRange(openRange, string.Format("<{0}>", tag));
                // Searched again after the opening replacement because the tag shifts positions
                // and, for bold and italics, the first marker found is now the closing one.
                var closeRange = closeRegex.RangeOfFirstMatchInString(matchText);
                matchText = matchText.StringByReplacingCharactersInRange(closeRange, string.Format("</{0}>", tag));
                str = str.StringByReplacingCharactersInRange(outerMatchRange, matchText);
            }
            return str;
        }

        public static Range RangeOfFirstMatchInString(this Regex regex, string str)
        {
            // With no match the result is Range(0, 0), the same as an empty match at the start.
            var firstMatch = regex.Match(str);
            var num = 0;
            var length = 0;
            if (firstMatch.Success)
            {
                num = firstMatch.Index;
                length = firstMatch.Length;
            }
            return new Range(num, length);
        }
    }
}

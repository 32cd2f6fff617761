/*
 * Extension helpers for image loading and text styling. The two GetBitmapDownloaderTask overloads
 * find the task tied to a view through its current drawable, which BitmapDownloaderTask uses for
 * its ownership check. GetFormattedTextFromMarkdown turns a small markdown-like syntax into
 * Android Html spans. Through ReplaceRegex, bold and italic asterisks and small-caps spans become
 * b, i and small tags, sup and sub content is shrunk, and the registered sign is enlarged; results
 * are cached per input string.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Text.Style;
using Android.Widget;
using Lorlatro.Common.Extensions;
using Lorlatro.Common.Helpers;
using Uri = Android.Net.Uri;
using Range = Lorlatro.Common.Helpers.Range;

namespace SurgeonApp.Droid.Helpers
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Unbounded and keyed by the raw input text, with entries never removed, so each distinct
        /// string is parsed once per process.
        /// </summary>
        private static Dictionary<string, ISpanned> formattedTextCache = new Dictionary<string, ISpanned>();

        /// <summary>
        /// Only a gate: text with none of these styles goes straight to Html.FromHtml without
        /// rewriting.
        /// </summary>
        private static readonly Regex supportedStylesRegex = new Regex("(\\*\\*(.+?\\*\\*)|\\*(.+?\\*)|small-caps|<sup>|<sub>|®|<i>)");

        private static readonly string AKTagBold = "b";
        private static readonly string AKTagItalic = "i";
        private static readonly string AKTagSmallCaps = "small";

        private static readonly Regex boldRegex = new Regex("\\*\\*(.+?\\*\\*)");
        private static readonly Regex boldOpenRegex = new Regex("\\*\\*");
        private static readonly Regex boldCloseRegex = new Regex("\\*\\*");

        private static readonly Regex italicsRegex = new Regex("\\*(.+?\\*)");
        private static readonly Regex italicsOpenRegex = new Regex("\\*");
        private static readonly Regex italicsCloseRegex = new Regex("\\*");

        /// <summary>
        /// The whole-run pattern finds a styled span; the open and close patterns then locate its
        /// delimiters inside that run.
        /// </summary>
        private static readonly Regex smallCapsRegex = new Regex("<span[^>]+(small-caps).+?span>");
        private static readonly Regex smallCapsOpenRegex = new Regex("<span(.+?small-caps.*?>)");
        private static readonly Regex smallCapsCloseRegex = new Regex("</span>");

        private static readonly Regex trademarkRegex = new Regex("®");

        /// <summary>
        /// Returns null when the drawable is not a DownloadedDrawable, when its task is gone, or
        /// when reading the view throws.
        /// </summary>
        public static BitmapDownloaderTask GetBitmapDownloaderTask(this ImageView imageView)
        {
            try
            {
                if (imageView.Drawable is DownloadedDrawable)
                {
                    var downloadedDrawable = (DownloadedDrawable)imageView.Drawable;
                    return downloadedDrawable.GetBitmapDownloaderTask();
                }
            }
            catch (ObjectDisposedException)
            {
                return null;
            }
            catch
            {
                return null;
            }

            return null;
        }

        public static BitmapDownloaderTask GetBitmapDownloaderTask(this IBitmapHolder bitmapHolder)
        {
            if (bitmapHolder != null)
            {
                var downloadedDrawable = bitmapHolder.Drawable();
                if (downloadedDrawable != null)
                {
                    return downloadedDrawable.GetBitmapDownloaderTask();
                }
            }

            return null;
        }

        public static ISpanned GetFormattedTextFromMarkdown(this string markdown)
        {
            ISpanned formattedText;

            formattedTextCache.TryGetValue(markdown, out formattedText);

            // An empty string is neither converted nor cached, and null is returned for it.
            if (formattedText == null && markdown.Length > 0)
            {
                var isSupportedStyle = supportedStylesRegex.Match(markdown).Success;
                if (isSupportedStyle)
                {
                    // Bold has to run before italics, because on **x** the italics pattern would
                    // match **x* and leave a stray asterisk.
                    var htmlText =  ReplaceRegex(boldRegex, boldOpenRegex, boldCloseRegex, markdown, AKTagBold, false);
                    htmlText =  ReplaceRegex(italicsRegex, italicsOpenRegex, italicsCloseRegex, htmlText, AKTagItalic, false);
                    // Passing true uppercases the span's inner text, so a small-caps span around
                    // Abc becomes <small>ABC</small>.
                    htmlText =  ReplaceRegex(smallCapsRegex, smallCapsOpenRegex, smallCapsCloseRegex, htmlText, AKTagSmallCaps, true);

                    // Sup and sub content gets two nested small tags, so <sup>1</sup> becomes
                    // <sup><small><small>1</small></small></sup>.
                    var small = string.Format("<{0}><{1}>", AKTagSmallCaps, AKTagSmallCaps);
                    var smallClose = string.Format("</{0}></{1}>", AKTagSmallCaps, AKTagSmallCaps);
                    htmlText =  htmlText.Replace("<sup>", string.Format("<sup>{0}", small));
                    htmlText =  htmlText.Replace("</sup>", string.Format("{0}</sup>", smallClose));
                    htmlText =  htmlText.Replace("<sub>", string.Format("<sub>{0}", small));
                    htmlText =  htmlText.Replace("</sub>", string.Format("{0}</sub>", smallClose));

                    htmlText =  htmlText.Replace("®", "<big>®</big>");
                    formattedText = Html.FromHtml(htmlText);
                }
                else
                {
                    formattedText = Html.FromHtml(markdown);
                }

                formattedTextCache[markdown] = formattedText;
            }

            return formattedText;
        }

        /// <summary>
        /// Rewrites each run found by regex, one pass per run. Each pass locates the first
        /// remaining match in the current string, swaps its first open delimiter for &lt;tag&gt;
        /// and its close delimiter for &lt;/tag&gt;, and splices the run back in. For a **b** c
        /// with the bold patterns, the run **b** becomes &lt;b&gt;b&lt;/b&gt;.
        /// </summary>
        public static string ReplaceRegex(this Regex regex, Regex openRegex, Regex closeRegex, string stringIn, string tag, bool convertToUpperCase)
        {
            var result = string.Copy(stringIn);

            // The loop count comes from the matches in the original input. This works because a
            // converted run no longer matches, so each pass reaches the next unconverted run.
            foreach (Match _ in regex.Matches(result))
            {
                var entireRange = regex.RangeOfFirstMatchInString(result);
                var entireMatch = result.Substring(entireRange.Start, entireRange.Length);
                var openRange = openRegex.RangeOfFirstMatchInString(entireMatch);
                if (convertToUpperCase)
                {
                    var closeRange = closeRegex.RangeOfFirstMatchInString(entireMatch);
                    // Spans from just after the opening delimiter up to the closing one, so only
                    // the inner text is uppercased.
                    var range = new Range(openRange.Start + openRange.Length, closeRange.Start - (openRange.Start + openRange.Length));
                    entireMatch = entireMatch.StringByReplacingCharactersInRange(range, entireMatch.Substring(range.Start, range.Length).ToUpper());
                }

                entireMatch = entireMatch.StringByReplacingCharactersInRange(openRange, string.Format("<{0}>", tag));
                // Searched again after the open delimiter is replaced, because the replacement
                // shifts positions; with the opener gone, the first match is the closing one even
                // when both delimiters are asterisks.
                var closeRange2 = closeRegex.RangeOfFirstMatchInString(entireMatch);
                entireMatch = entireMatch.StringByReplacingCharactersInRange(closeRange2, string.Format("</{0}>", tag));
                result = result.StringByReplacingCharactersInRange(entireRange, entireMatch);
            }

            return result;
        }
    }
}

/*
 * Holds font names: each weight or style variant appends a suffix to DefaultFont, and a separate
 * font name and size apply to HTML content.
 */
namespace SurgeonApp.Common.Constants
{
	public static class Fonts
	{
        public static readonly string DefaultFont = "OpenSans";

        /// <summary>
        /// Static readonly initializers run in textual order, so DefaultFont is already set here
        /// and this reads OpenSans-Thin.
        /// </summary>
        public static readonly string DefaultFontThin = $"{DefaultFont}-Thin";

        public static readonly string DefaultFontBold = $"{DefaultFont}-Bold";

        public static readonly string DefaultFontSemibold = $"{DefaultFont}-Semibold";

        public static readonly string DefaultFontExtraBold = $"{DefaultFont}-ExtraBold";

        public static readonly string DefaultFontLight = $"{DefaultFont}-Light";

        public static readonly string DefaultFontItalic = $"{DefaultFont}-Italic";

        public static readonly string HTMLFont = "ariel";
        public static readonly int HTMLFontSize = 16;
	}
}

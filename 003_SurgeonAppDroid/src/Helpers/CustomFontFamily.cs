/*
 * Process-wide registry that maps font aliases to asset file names under fonts/. getInstance
 * lazily creates the single instance, addFont registers aliases, and getFont builds a Typeface
 * from the app assets on each call.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.App;
using Android.Util;

namespace SurgeonApp.Droid.Helpers
{
    public class CustomFontFamily
    {
        private static CustomFontFamily customFontFamily;
        private Dictionary<string, string> fontMap = new Dictionary<string, string>();

        public static CustomFontFamily getInstance()
        {
            if (customFontFamily == null)
            {
                customFontFamily = new CustomFontFamily();
            }

            return customFontFamily;
        }

        public void addFont(string alias, string fontName)
        {
            // Dictionary.Add throws ArgumentException on a duplicate alias, so each alias can be
            // registered only once.
            fontMap.Add(alias, fontName);
        }

        public Typeface getFont(string alias)
        {
            string fontName;
            // An unknown alias leaves fontName null, which is logged and returned as a null
            // Typeface.
            fontMap.TryGetValue(alias, out fontName);
            if (fontName == null)
            {
                Log.Error("", "Font not available with name " + alias);
                return null;
            }

            // Creates a new Typeface on every call; nothing is cached.
            return Typeface.CreateFromAsset(Application.Context.Assets, "fonts/" + fontName);
        }
    }
}

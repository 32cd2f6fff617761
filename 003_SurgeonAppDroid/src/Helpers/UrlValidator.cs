/*
 * Helpers for resource links: a link is valid when its path has at least two segments, and the
 * second-to-last segment is taken as the Base64 id.
 */
using System.Linq;
using Android.Net;

namespace SurgeonApp.Droid.Helpers
{
    public static class UrlValidator
    {
        public static string GetBase64Id(Uri uri)
        {
            // e.g. /resource/MjEyMzA=/Video(3).mp4

            if (uri == null || uri.PathSegments == null || uri.PathSegments.Count < 2)
            {
                return string.Empty;
            }

            // For the example path, its three segments give index 1, the segment before the file
            // name.
            var idIndex = uri.PathSegments.Count - 2;
            var base64Id = uri.PathSegments[idIndex];
            return base64Id;
        }

        public static bool IsResourceLinkValid(Uri uri)
        {
            if (uri == null || uri.PathSegments == null)
            {
                return false;
            }

            return (uri.PathSegments.Count >= 2) ? true : false;
        }
    }
}

// A stand-in of the Android host for running the app on a plain .NET machine: namespaces the app
// imports without using their types (Xamarin.Android.Net, the PhotoView binding ImageViews.Photo),
// each with one plain type so that the imports resolve.
namespace Xamarin.Android.Net
{
    /// <summary>Xamarin's Android HTTP handler; a plain HttpClientHandler on this machine.</summary>
    public class AndroidClientHandler : System.Net.Http.HttpClientHandler
    {
    }
}

namespace ImageViews.Photo
{
    /// <summary>A zoomable image view; a plain image view here.</summary>
    public class PhotoView : global::Android.Widget.ImageView
    {
        public PhotoView(global::Android.Content.Context context) : base(context)
        {
        }

        public PhotoView(global::Android.Content.Context context, global::Android.Util.IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}

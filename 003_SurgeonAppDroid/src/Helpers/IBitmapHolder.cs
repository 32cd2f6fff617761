/*
 * Lets image code set a bitmap, DownloadedDrawable or resource id on a view and read the drawable
 * back.
 */
using Android.Graphics;
using Javax.Net.Ssl;

namespace SurgeonApp.Droid.Helpers
{
    public interface IBitmapHolder
    {
        void SetImageBitmap(Bitmap bmp);

        void SetImageDrawable(DownloadedDrawable drawable);

        DownloadedDrawable Drawable();

        void SetImageResource(int id);
    }
}

/*
 * Placeholder drawable shown while an image loads. It keeps a weak link to the
 * BitmapDownloaderTask filling its view, so code can ask which task currently owns that view.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace SurgeonApp.Droid.Helpers
{
    public class DownloadedDrawable : BitmapDrawable
    {
        readonly WeakReference<BitmapDownloaderTask> _bitmapDownloaderTaskReference;

        public DownloadedDrawable(BitmapDownloaderTask bitmapDownloaderTask, Bitmap loadingBackgroundImage)
            : base(loadingBackgroundImage)
        {
            _bitmapDownloaderTaskReference = new WeakReference<BitmapDownloaderTask>(bitmapDownloaderTask);
        }

        public BitmapDownloaderTask GetBitmapDownloaderTask()
        {
            BitmapDownloaderTask task;
            // Returns null once the task has been collected.
            _ = _bitmapDownloaderTaskReference.TryGetTarget(out task);
            return task;
        }
    }
}

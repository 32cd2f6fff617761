/*
 * Runs as an Android AsyncTask. RunInBackground takes the first argument as the URL, and
 * DownloadRemoteImage asks FileCache for a local file path and decodes that file with
 * BitmapFactory. OnPostExecute then receives the bitmap on the UI thread. The ImageView or
 * IBitmapHolder is held only weakly, so a collected target ends the work without any effect.
 * Ownership is tested by comparing this task with the one reached through the target's current
 * drawable, which DownloadedDrawable links back weakly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Android.OS;
using Android.Widget;
using PCLStorage;
using Plugin.Connectivity;
using System.Threading;

namespace SurgeonApp.Droid.Helpers
{
    /// <summary>
    /// Loads one image off the UI thread through FileCache. It applies the result only if the
    /// target still points at this task, and it stores the bitmap by URL.
    /// </summary>
    public class BitmapDownloaderTask : AsyncTask<string, Java.Lang.Void, Bitmap>
    {
        /// <summary>
        /// Each constructor fills exactly one of these two references and leaves the other null,
        /// and OnPostExecute picks its branch by whichever is set.
        /// </summary>
        private readonly WeakReference<ImageView> _imageViewReference;
        private readonly WeakReference<IBitmapHolder> _bitmapHolderReference;
        /// <summary>
        /// Set on the background thread and read again in OnPostExecute as the dictionary key.
        /// </summary>
        public string Url { get; private set; }
        /// <summary>
        /// The caller's map, possibly shared with other tasks; it is written only from
        /// OnPostExecute, on the UI thread.
        /// </summary>
        private readonly Dictionary<string, Bitmap> _dictionary;
        /// <summary>
        /// Checked before the download starts and again before the file is opened; once cancelled,
        /// the result is a null bitmap.
        /// </summary>
        private readonly CancellationToken _token;

        public BitmapDownloaderTask(ImageView imageView, Dictionary<string, Bitmap> dictionary, CancellationToken token)
        {
            _imageViewReference = new WeakReference<ImageView>(imageView);
            _dictionary = dictionary;
            _token = token;
        }

        public BitmapDownloaderTask(IBitmapHolder bitmapHolder, Dictionary<string, Bitmap> dictionary, CancellationToken token)
        {
            _bitmapHolderReference = new WeakReference<IBitmapHolder>(bitmapHolder);
            _dictionary = dictionary;
            _token = token;
        }

        protected override Bitmap RunInBackground(params string[] @params)
        {
            // Only the first argument is used; executing with no arguments throws
            // IndexOutOfRangeException here.
            Url = @params[0];
            if (string.IsNullOrWhiteSpace(Url))
            {
                return null;
            }

            // FileCache.Download already blocks. Task.Run keeps any await continuation off this
            // AsyncTask's thread.
            return Task.Run(async () => { return await DownloadRemoteImage(Url); }).Result;
        }

        protected override void OnPostExecute(Bitmap bitmap)
        {
            // A cancelled task's bitmap is discarded, so neither the target nor the dictionary
            // changes.
            if (IsCancelled)
            {
                bitmap = null;
            }

            if (bitmap != null)
            {
                if (_imageViewReference != null)
                {
                    ImageView imageView;
                    if (!_imageViewReference.TryGetTarget(out imageView))
                    {
                        return;
                    }

                    var bitmapDownloaderTask = imageView.GetBitmapDownloaderTask();
                    // Reference equality: if the view has since been given another task's
                    // DownloadedDrawable, this older result is not shown.
                    if (this == bitmapDownloaderTask)
                    {
                        imageView.SetImageBitmap(bitmap);
                    }

                    // Stored even when the view now belongs to another task, so the bitmap can
                    // still be reused for its URL; a null bitmap never reaches this line.
                    _dictionary[Url] = bitmap;
                }
                else if (_bitmapHolderReference != null)
                {
                    IBitmapHolder bitmapHolder;

                    if (!_bitmapHolderReference.TryGetTarget(out bitmapHolder))
                    {
                        return;
                    }

                    var bitmapDownloaderTask = bitmapHolder.GetBitmapDownloaderTask();

                    if (this == bitmapDownloaderTask)
                    {
                        bitmapHolder.SetImageBitmap(bitmap);
                    }

                    _dictionary[Url] = bitmap;
                }
            }
        }

        private async Task<Bitmap> DownloadRemoteImage(string url)
        {
            // The empty-url check throws before the try block, so the error propagates out of
            // RunInBackground. A url that is not an absolute URI yields no image.
            if (string.IsNullOrWhiteSpace(url))
            {
                throw new ArgumentException("url must not be null, empty, or whitespace");
            }

            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return null;
            }

            try
            {
                _token.ThrowIfCancellationRequested();

                var filePath = FileCache.Current.Download(url);
                if (string.IsNullOrEmpty(filePath))
                {
                    return null;
                }

                if (!_token.IsCancellationRequested)
                {
                    // Passes a default token, so this lookup is not tied to _token; cancellation
                    // is observed only before it.
                    IFile file = await FileSystem.Current.GetFileFromPathAsync(filePath, default(System.Threading.CancellationToken));

                    if (file != null)
                        return BitmapFactory.DecodeFile(file.Path);
                }

                return null;
            }
            catch (TaskCanceledException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }

        }
    }
}

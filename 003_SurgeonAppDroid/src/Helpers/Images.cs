/*
 * Extension methods that show an asset image in an ImageView, keeping decoded bitmaps in one
 * static dictionary keyed by URL or by a fixed placeholder key. On a cache hit the bitmap is set
 * at once. On a miss the view gets a placeholder chosen by file type, wrapped with a
 * BitmapDownloaderTask that receives the same cache, and the task is started with the URL. The
 * three public Set*Image helpers differ only in which of the asset's URLs they pass.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Bitmap = Android.Graphics.Bitmap;
using BitmapFactory = Android.Graphics.BitmapFactory;
using Drawable = Android.Graphics.Drawables.Drawable;
using ImageView = Android.Widget.ImageView;
using Lorlatro.Common.Extensions;
using Lorlatro.Common.Models;
using Java.Net;

namespace SurgeonApp.Droid.Helpers
{
    public static class Images
    {
        /// <summary>
        /// Placeholder keys share the dictionary with URL keys.
        /// </summary>
        static string DEFAULT_COLLECTION_KEY = "DEFAULT_COLLECTION_KEY";
        static string DEFAULT_DOCUMENT_KEY = "DEFAULT_DOCUMENT_KEY";
        static string DEFAULT_PODCAST_KEY = "DEFAULT_PODCAST_KEY";
        static string DEFAULT_VIDEO_KEY = "DEFAULT_VIDEO_KEY";

        /// <summary>
        /// Shared by every call and handed to each download task.
        /// </summary>
        static Dictionary<string, Bitmap> bmpCache = new Dictionary<string, Bitmap>();
        public static float ScreenWidth = 320;

        public static void SetThumbnailImage(this ImageView imageView, AssetItem assetItem, CancellationToken token)
        {
            // FileType is lower-cased so LoadDefaultImage can compare against lower-case names.
            // Example: "VID" becomes "vid" and gets the video placeholder.
            SetImage(imageView, assetItem.FileType.ToLower(), assetItem.ThumbnailUrl, token);
        }

        public static void SetProductImage(this ImageView imageView, AssetItem assetItem, CancellationToken token)
        {
            SetImage(imageView, assetItem.FileType.ToLower(), assetItem.ImageUrl, token);
        }

        public static void SetDetailImage(this ImageView imageView, AssetItem assetItem, CancellationToken token)
        {
            SetImage(imageView, assetItem.FileType.ToLower(), assetItem.ImageXLUrl, token);
        }

        public static void SetImage(this ImageView imageView, string fileType, string url, CancellationToken token)
        {
            Bitmap image = null;
            // A null or blank URL skips the lookup, since Dictionary rejects a null key, and goes
            // straight to the download path.
            if (!string.IsNullOrWhiteSpace(url))
            {
                bmpCache.TryGetValue(url, out image);
            }

            if (image != null)
            {
                imageView.SetImageBitmap(image);
            }
            else
            {
                var task = new BitmapDownloaderTask(imageView, bmpCache, token);
                // The placeholder, which holds the task, is set before Execute, so the view
                // already shows a default image when the download starts.
                LoadDefaultImage(fileType, imageView, task);

                task.Execute(url);
            }
        }

        static void LoadDefaultImage(string fileType, ImageView imageView, BitmapDownloaderTask task)
        {
            if (fileType == "vid")
            {
                imageView.SetImageDrawable(new DownloadedDrawable(task, DefaultBitmap(DEFAULT_VIDEO_KEY, Resource.Drawable.assetDefaultVideo, imageView.Context)));
            }
            else if (fileType == "aud")
            {
                imageView.SetImageDrawable(new DownloadedDrawable(task, DefaultBitmap(DEFAULT_PODCAST_KEY, Resource.Drawable.assetDefaultAudio, imageView.Context)));
            }
            else if(fileType == "collection")
            {
                imageView.SetImageDrawable(new DownloadedDrawable(task, DefaultBitmap(DEFAULT_COLLECTION_KEY, Resource.Drawable.assetDefaultCollection, imageView.Context)));
            }
            else
            {
                imageView.SetImageDrawable(new DownloadedDrawable(task, DefaultBitmap(DEFAULT_DOCUMENT_KEY, Resource.Drawable.assetDefaultPdf, imageView.Context)));
            }
        }

        /// <summary>
        /// Caches the default bitmap.
        /// </summary>
        /// <returns>The bitmap.</returns>
        /// <param name="key">Key.</param>
        /// <param name="id">Identifier.</param>
        /// <param name="context">Context.</param>
        static Bitmap DefaultBitmap(string key, int id, Context context)
        {
            Bitmap bitmap;
            bmpCache.TryGetValue(key, out bitmap);
            // Each placeholder is decoded once per key and reused after that. If decoding gives
            // null, nothing usable is cached and the next call decodes again.
            if (bitmap == null)
            {
                bitmap = BitmapFactory.DecodeResource(context.Resources, id);
                bmpCache[key] = bitmap;
            }

            return bitmap;
        }
    }
}

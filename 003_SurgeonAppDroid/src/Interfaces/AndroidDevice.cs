/*
 * Implements the shared IDevice contract on Android: storage paths, file reads and writes,
 * resource strings, and intents that hand work to other apps (mail, browser, dialer, PDF viewer,
 * share sheet). It also gives device and app details, disk space and connectivity. Work is done
 * against the application context rather than an activity, so most intents it starts carry
 * NewTask. Path properties, the package name and the FileProvider authority are computed once and
 * cached. ShowPDF relies on PDFAuthority, and HashOfUrl relies on the private MD5 helper.
 */
using System;
using System.Text;
using Lorlatro.Common.Interfaces;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Content;
using System.Threading.Tasks;
using Android.Support.V4.Content;
using Java.IO;
using Android.Webkit;
using Android.Text;
using SurgeonApp.Common.Constants;
using Android.Support.V4.App;
using System.Security.Cryptography;
using System.Threading;
using System.IO;
using Android.App;
using Android.Support.V4.View;
using Android.Util;
using Plugin.Connectivity;

namespace SurgeonApp.Droid.Interfaces
{
    public class AndroidDevice : IDevice
    {
        /// <summary>
        /// One MD5 object serves all callers; MD5() locks it so two threads never hash with it at
        /// the same time.
        /// </summary>
        private static readonly MD5CryptoServiceProvider checksum = new MD5CryptoServiceProvider();
        /// <summary>
        /// Each path is resolved on first read and kept with a trailing slash, so callers append a
        /// file name directly.
        /// </summary>
        string databasePath, cachePath, documentsPath;
        /// <summary>
        /// Returns the 32-character lower-case hex MD5 of the URL's UTF-8 bytes; equal URLs always
        /// give the same string.
        /// </summary>
        public string HashOfUrl(string url)
        {
            return MD5(url);
        }

        /// <summary>
        /// Only "cache" (in any case) picks the cache folder; every other type, including unknown
        /// ones and none (a feature of a collection has no file type), goes to documents.
        /// </summary>
        public string LocationForType(string type)
        {
            switch (type?.ToLower())
            {
                case "cache":
                    return CachePath;
                default:
                    return DocumentsPath;
            }
        }

        public string DatabasePath
        {
            get
            {
                if (string.IsNullOrEmpty(databasePath))
                {
                    // GetDir returns a private folder named Databases, creating it if needed.
                    var databasePath = Android.App.Application.Context.GetDir("Databases", Android.Content.FileCreationMode.Private);
                    this.databasePath = string.Concat(databasePath.AbsolutePath, "/");
                }

                return databasePath;
            }
        }

        public string CachePath
        {
            get
            {
                if (string.IsNullOrEmpty(cachePath))
                {
                    var cachePath = Android.App.Application.Context.CacheDir.AbsolutePath;
                    this.cachePath = string.Concat(cachePath, "/");
                }

                return cachePath;
            }
        }

        public string DocumentsPath
        {
            get
            {
                if (string.IsNullOrEmpty(documentsPath))
                {
                    // FilesDir is a Java.IO.File; concatenation uses its string form, which is its
                    // path.
                    var docPath = Android.App.Application.Context.FilesDir;
                    this.documentsPath = string.Concat(docPath, "/");
                }
                return documentsPath;
            }
        }

        public void InvokeOnUiThread(Action action)
        {
            // Posts to the main thread's context and returns at once, so the action may not have
            // run when this method returns.
            global::Android.App.Application.SynchronizationContext.Post((object o) =>
            {
                action.Invoke();
            }, null);
        }

        public async System.Threading.Tasks.Task SaveBytesToFileAsync(string filePath, byte[] bytesToSave)
        {
            // FileMode.Create makes the file if absent and truncates it if present, so the bytes
            // replace any earlier content.
            using (var fs = new FileStream(filePath, System.IO.FileMode.Create, FileAccess.Write))
            {
                await fs.WriteAsync(bytesToSave, 0, bytesToSave.Length);
            }
        }

        public async Task<byte[]> ReadBytesFromFileAsync(string filePath)
        {
            // A missing file yields an empty array rather than an exception, which callers cannot
            // tell apart from an empty file.
            if (System.IO.File.Exists(filePath))
            {
                using (var fs = new FileStream(filePath, System.IO.FileMode.Open, FileAccess.Read))
                {
                    byte[] result = new byte[fs.Length];
                    await fs.ReadAsync(result, 0, (int)fs.Length);
                    return result;
                }
            }
            else
            {
                return new byte[0];
            }
        }
        /// <summary>
        /// Static, so the lookup happens once across all instances.
        /// </summary>
        static string packageName = null;
        static string _pdfAuthority;
        public string PackageName
        {
            get
            {
                if (string.IsNullOrEmpty(packageName))
                    packageName = global::Android.App.Application.Context.PackageName;

                return packageName;
            }
        }

        /// <summary>
        /// Looks up a string resource by its name; with no resource of that name the name itself
        /// comes back, e.g. GetString("foo") gives "foo".
        /// </summary>
        public string GetString(string id)
        {
            return stringResourceByName(id, typeof(String)) as String;
        }

        private object stringResourceByName(String value, Type type)
        {
            var resId = Android.App.Application.Context.Resources.GetIdentifier(value, "string", this.PackageName);
            // GetIdentifier returns 0 when no resource matches.
            if (resId == 0)
                return value;

            return (Android.App.Application.Context.Resources.GetString(resId));
        }

        public bool Email(string[] recipients, string subject, string body)
        {
            try
            {
                // message/rfc822 narrows the targets to mail apps; with none installed, the catch
                // shows a toast and returns false.
                Intent emailIntent = new Intent(Intent.ActionSend);
                emailIntent.PutExtra(Intent.ExtraEmail, recipients);
                emailIntent.PutExtra(Intent.ExtraSubject, subject);
                emailIntent.PutExtra(Intent.ExtraText, body);
                emailIntent.SetType("message/rfc822");
                emailIntent.SetFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
                global::Android.App.Application.Context.StartActivity(emailIntent);
            }
            catch (Android.Content.ActivityNotFoundException ex)
            {
                Toast.MakeText(Android.App.Application.Context, global::Android.App.Application.Context.Resources.GetText(Resource.String.no_email_error), ToastLength.Short).Show();
                return false;
            }

            return true;
        }

        public bool Browse(string websiteUrl)
        {
            string url = websiteUrl.ToUpperInvariant().StartsWith("HTTP") ? websiteUrl : "http://" + websiteUrl;
            Intent webSiteIntent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url));
            webSiteIntent.SetFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(webSiteIntent);
            return true;
        }

        public bool Call(string phoneNumber)
        {
            // ActionCall places the call directly rather than opening the dialer; the number is
            // percent-escaped into a tel: URI.
            Intent callIntent = new Intent(Intent.ActionCall, Android.Net.Uri.Parse("tel:" + System.Uri.EscapeDataString(phoneNumber)));
            global::Android.App.Application.Context.StartActivity(callIntent);
            return true;
        }

        /// <summary>
        /// Shares the file through the app's FileProvider with a temporary read grant and a MIME
        /// type from the content resolver; a path outside the provider's configured folders throws
        /// IllegalArgumentException, which is only logged, and the result is true in every case.
        /// </summary>
        public bool ShowPDF(string path, Lorlatro.Common.Helpers.ViewType viewType)
        {
            Intent intent;
            try
            {
                var file = new Java.IO.File(path);
                Android.Net.Uri path_root = Android.Support.V4.Content.FileProvider.GetUriForFile(global::Android.App.Application.Context, PDFAuthority(), file);
                intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(path_root, global::Android.App.Application.Context.ContentResolver.GetType(path_root));
                intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                global::Android.App.Application.Context.StartActivity(intent);
            }
            catch (Java.Lang.IllegalArgumentException e)
            {
                Log.Error("File Selector",
                    "The selected file can't be shared: " + path);
            }
            catch (Exception exc)
            {
                Log.Error("File Selector",
                    "The selected file can't be shared: " + path);
            }
            return true;
        }

        public void Share(string message)
        {
            Intent sendIntent = new Intent(Intent.ActionSend);
            sendIntent.PutExtra(Intent.ExtraSubject, global::Android.App.Application.Context.Resources.GetText(Resource.String.share_message_subject));
            sendIntent.PutExtra(Intent.ExtraText, message);
            sendIntent.SetType("text/plain");
            // Wrapping in a chooser shows the picker every time, even when only one app can take
            // the text.
            var chooserIntent = Intent.CreateChooser(sendIntent, global::Android.App.Application.Context.Resources.GetText(Resource.String.share_message_dialog_tile));
            chooserIntent.SetFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(chooserIntent);
        }

        /// <summary>
        /// Same as Share(string), with the text taken from the item's Message.
        /// </summary>
        public void Share(Lorlatro.Common.Interfaces.IShareable item)
        {
            Intent sendIntent = new Intent(Intent.ActionSend);
            sendIntent.PutExtra(Intent.ExtraSubject, global::Android.App.Application.Context.Resources.GetText(Resource.String.share_message_subject));
            sendIntent.PutExtra(Intent.ExtraText, item.Message);
            sendIntent.SetType("text/plain");
            var chooserIntent = Intent.CreateChooser(sendIntent, global::Android.App.Application.Context.Resources.GetText(Resource.String.share_message_dialog_tile));
            chooserIntent.SetFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(chooserIntent);
        }

        /// <summary>
        /// Creates a new email with a subject and message.
        /// </summary>
        /// <param name="subject">The email subject.</param>
        /// <param name="message">The message body.</param>
        public void ShareViaEmail(string subject, string message)
        {
            // Subject and body are URI-encoded into a mailto: URI so spaces and symbols survive;
            // SendTo with mailto targets mail apps.
            Android.Net.Uri uri = global::Android.Net.Uri.Parse("mailto:?subject=" + global::Android.Net.Uri.Encode(subject) + "&body=" + global::Android.Net.Uri.Encode(message));
            Intent emailIntent = new Intent(Intent.ActionSendto);
            emailIntent.SetType("message/rfc822");
            emailIntent.SetData(uri);
            Intent chooserIntent = Intent.CreateChooser(emailIntent, global::Android.App.Application.Context.Resources.GetText(Resource.String.share_message_dialog_tile));
            chooserIntent.SetFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(chooserIntent);
        }

        /// <summary>
        /// Avoids repeating the maker: maker "Acme" with model "Acme X1" gives "ACME X1"; model
        /// "X1" gives "ACME X1" too, with only the maker upper-cased there. The prefix test is
        /// case-sensitive.
        /// </summary>
        public string DeviceName()
        {
            string manufacturer = Build.Manufacturer;
            string model = Build.Model;
            if (model.StartsWith(manufacturer))
            {
                return model.ToUpper();
            }
            else
            {
                return manufacturer.ToUpper() + " " + model;
            }
        }

        public string AppVersion()
        {
            var context = global::Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        public string AppVersion_()
        {
            var context = global::Android.App.Application.Context;
            return context.PackageManager.GetPackageInfo(context.PackageName, 0).VersionName;
        }

        /// <summary>
        /// Reads, once, the authority declared for the support-library FileProvider and caches it
        /// statically for ShowPDF.
        /// </summary>
        public string PDFAuthority()
        {
            if (_pdfAuthority == null)
            {
                var context = global::Android.App.Application.Context;
                _pdfAuthority = context.PackageManager.GetProviderInfo(new ComponentName(context, "android.support.v4.content.FileProvider"), Android.Content.PM.PackageInfoFlags.Providers).Authority;
            }

            return _pdfAuthority;
        }

        public string OSVersion()
        {
            return Build.VERSION.Release;
        }

        public string TotalDiskSpace()
        {
            var stat = new StatFs(global::Android.OS.Environment.DataDirectory.Path);
            // From API 17 the long getters are used; older releases only offer the int getters.
            if(Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
            {
                long bytesAvailable = stat.BlockSizeLong * stat.BlockCountLong;
                return global::Android.Text.Format.Formatter.FormatFileSize(global::Android.App.Application.Context, bytesAvailable);
            }
            else 
            {
                int bytesAvailable = stat.BlockSize * stat.BlockCount;
                return global::Android.Text.Format.Formatter.FormatFileSize(global::Android.App.Application.Context, (long)bytesAvailable);
            }
        }

        public string FreeDiskSpace()
        {
			var stat = new StatFs(global::Android.OS.Environment.DataDirectory.Path);
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
            {
                long bytesAvailable = stat.BlockSizeLong * stat.AvailableBlocksLong;
                return global::Android.Text.Format.Formatter.FormatFileSize(global::Android.App.Application.Context, bytesAvailable);
            }
            else
            {
                int bytesAvailable = (int)stat.BlockSize * stat.AvailableBlocks;
                return global::Android.Text.Format.Formatter.FormatFileSize(global::Android.App.Application.Context, (long)bytesAvailable);
            }
        }

        /// <summary>
        /// Maps a nibble 0–15 to the character code of '0'–'9' or 'a'–'f'.
        /// </summary>
        static int hex(int v)
        {
            return v < 10 ? 0x30 + v : 0x61 + v - 10;
        }

        static string MD5(string input)
        {
            byte[] source;
            lock (checksum)
            {
                source = checksum.ComputeHash(Encoding.UTF8.GetBytes(input));
            }
            char[] target = new char[16 * 2];

            // Each of the 16 hash bytes becomes two characters, high nibble first: byte 0x3F gives
            // "3f".
            for (int i = 0; i < 16; i++)
            {
                target[i * 2 + 0] = (char)hex(source[i] >> 4);
                target[i * 2 + 1] = (char)hex(source[i] & 0xF);
            }

            return new string(target);
        }


        public bool IsOnLine()
        {
            return CrossConnectivity.Current.IsConnected;
        }
    }
}

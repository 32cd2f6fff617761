/*
 * Maps page keys to activity types and starts the matching activity from the application context.
 * Configure registers each key before NavigateTo uses it. NavigateTo records the key as
 * CurrentPageKey, looks up the type and starts it. The overload with a parameter passes that
 * object as JSON in the "parameter" extra for the target to deserialize.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SurgeonApp.Common.Interfaces;

using Android.Text;
using Android.Text.Method;
using Newtonsoft.Json;

namespace SurgeonApp.Droid.Interfaces
{
    public class AndroidNavigationService : INavigationService
    {
        private Dictionary<string, Type> _pages;
        /// <summary>
        /// Created on first access, so Configure works without a separate setup step.
        /// </summary>
        private Dictionary<string, Type> pages
        {
            get
            {
                if (_pages == null)
                    _pages = new Dictionary<string, Type>();

                return _pages;
            }
        }
        public string CurrentPageKey
        {
            get
            {
                return currentPageKey;
            }
        }

        string currentPageKey;
        public AndroidNavigationService()
        {
        }

        public void GoBack()
        {
        }

        public void NavigateTo(string pageKey)
        {
            // Recorded before the lookup, so CurrentPageKey reflects the latest request.
            currentPageKey = pageKey;
            Type pageType;
            pages.TryGetValue(pageKey, out pageType);
            // The start comes from the application context, so the NewTask flag is set.
            var intent = new Intent(global::Android.App.Application.Context, pageType);
            intent.SetFlags(ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(intent);
        }

        public void NavigateTo(string pageKey, object parameter)
        {
            currentPageKey = pageKey;
            Type pageType;
            pages.TryGetValue(pageKey, out pageType);
            var intent = new Intent(global::Android.App.Application.Context, pageType);

            // The target reads the "parameter" string extra and deserializes it into the type it
            // expects; a null parameter is sent as the JSON text null.
            intent.PutExtra("parameter", JsonConvert.SerializeObject(parameter));
            intent.SetFlags(ActivityFlags.NewTask);
            global::Android.App.Application.Context.StartActivity(intent);

        }

        public void Configure(string key, Type activityType)
        {
            // Dictionary.Add throws for a key already present, so each key can be configured only
            // once.
            pages.Add(key, activityType);
        }

        public void NavigateTo(string pageMediaKey, Lorlatro.Common.Models.AssetItem asset)
        {
        }

        public void NavigateTo(string pageMediaKey, string paramters)
        {
        }
    }
}

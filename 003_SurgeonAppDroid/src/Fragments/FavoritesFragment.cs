/*
 * Shows the favorites screen: it inflates a layout, finds the inherited progress bar and hands the
 * view to SetupRecycler. The data comes from the view model held by ViewModelLocator.Shared, which
 * is refreshed once in OnCreate. Attaching fails unless the host activity implements
 * IAssetListNavigationListener, and the fragment keeps the host only through a weak reference.
 */
using System;

using Android.OS;
using Android.Runtime;
using Android.Views;

using Lorlatro.Common.Models;

using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;

namespace SurgeonApp.Droid.Fragments
{
    public class FavoritesFragment : BaseRecyclerViewFragment
    {
        public SurgeonApp.Common.ViewModels.FavoritesViewModel ViewModel { get; private set; }
        public override string TAG => "FavoritesFragment";
        /// <summary>
        /// The setter discards any value, so the key always stays the favorites analytics constant.
        /// </summary>
        public override string AnalyticsKey { get => Common.Constants.Strings.AnalyticsScreenFavorites; set { } }

        WeakReference weakListenerRefernce;

        /// <summary>
        /// This reads ViewModel, so it is only usable after OnCreate has assigned it.
        /// </summary>
        public override string NavigationTitle { get => ViewModel.NavigationTitle; }

        public static FavoritesFragment NewInstance()
        {
            var frag = new FavoritesFragment
            {
                Arguments = new Bundle()
            };
            return frag;
        }

        #region Lifecycle
        public override void OnAttach(Android.Content.Context context)
        {
            base.OnAttach(context);

            // Any host without the listener interface makes attach throw at once.
            if (context is IAssetListNavigationListener)
            {
				weakListenerRefernce = new WeakReference(context);
            }
            else
            {
                throw new NotSupportedException($"{context.ToString()} must implement IAssetListNavigationListener");
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            HasOptionsMenu = true;
            // A retained instance does not rerun OnCreate when the activity is recreated, so
            // RefreshData runs once per fragment instance.
            RetainInstance = true;
            ViewModel = ViewModelLocator.Shared.Favorites;

            ViewModel.RefreshData();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.FavoritesFragment, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            mProgressBar = view.FindViewById<Android.Widget.ProgressBar>(Resource.Id.fragment_activity_list_progress);

            SetupRecycler(view);
        }

        private void SetupRecycler(View view)
        {
        }
        #endregion
    }
}

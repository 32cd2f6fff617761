/*
 * Presents the available video qualities as a single-choice list and changes the setting only
 * after the user confirms a warning. The shared VideoQuality view model supplies the list and the
 * current index. OnViewCreated checks that row, and OnListItemClick opens an OK/Cancel dialog for
 * any other row. OK stores the new quality, asks the host (an IOnSettingsItemSelectedListener,
 * enforced in OnAttach) to update app content, and logs the change; Cancel moves the check back to
 * the current selection.
 */
using System;
using Android.App;
using Android.OS;
using Android.Support.V4.App;
using Android.Widget;
using SurgeonApp.Common.ViewModels;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.ViewModels;
using Fragment = Android.Support.V4.App.Fragment;
using _Android = Android;
using _System = System;
using Android.Content;
using Android.Views;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using SurgeonApp.Common.Models;
using SurgeonApp.Droid.Helpers;

namespace SurgeonApp.Droid.Fragments
{
    public class VideoQualityFragment : BaseListFragment
    {
        private WeakReference weakListenerRefernce;

        public VideoQualityViewModel ViewModel
        {
            get;
            private set;
        }

        public override ITitleProvider TitleProvider => ViewModel;

        public override string TAG => "VideoQualityFragment";

        public override string AnalyticsKey { get => Strings.AnalyticsScreenVideoQuality; set { } }

        public static VideoQualityFragment NewInstance()
        {
            var frag1 = new VideoQualityFragment();

            var args = new Bundle();
            frag1.Arguments = args;

            return frag1;
        }

        public override void OnAttach(Context context)
        {
            base.OnAttach(context);

            if (context is IOnSettingsItemSelectedListener)
            {
                weakListenerRefernce = new WeakReference(context);
            }
            else
            {
                throw new NotSupportedException($"{context.ToString()} must implement IOnSettingsItemSelectedListener");
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The instance survives configuration changes, so the ViewModel reference set below is
            // kept when the activity is recreated.
            RetainInstance = true;

            // Takes the app-wide view model from the locator instead of creating one.
            ViewModel = SurgeonApp.Droid.ViewModels.ViewModelLocator.Shared.VideoQuality;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = inflater.Inflate(Resource.Layout.fragment_video_quality, container, false);

            return rootView;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // The array adapter renders each VideoQuality with the platform's single-choice row
            // layout.
            ListAdapter = new ArrayAdapter<VideoQuality>(Activity, Android.Resource.Layout.SimpleListItemSingleChoice, ViewModel.VideoQualities);

            var listView = view.FindViewById<ListView>(Android.Resource.Id.List);
            listView.Adapter = ListAdapter;
            listView.ChoiceMode = ChoiceMode.Single;
            listView.ItemsCanFocus = false;
            // Pre-checks the row that matches the stored selection.
            listView.SetItemChecked(ViewModel.SelectedIndex, true);
        }

        public override void OnListItemClick(ListView listView, View view, int position, long id)
        {
            var item = ViewModel.VideoQualities[position];

            // Tapping the quality that is already selected does nothing.
            if (item != ViewModel.SelectedVideoQuality)
            {
                var fragment = new OKCancelDialogFragment();
                fragment.SetMessage(this.Resources.GetText(Resource.String.surgeon_settings_VideoQuality_SelectionWarning));
                fragment.SetOKTitle(this.Resources.GetText(Resource.String.surgeonapp_button_ok));
                fragment.SetCancelTitle(this.Resources.GetText(Resource.String.surgeonapp_button_cancel));

                fragment.SelectedOK += (sender2, e2) =>
                {
                    // If the host has been collected, OK changes nothing: no new selection, no
                    // update, no log.
                    if (weakListenerRefernce.IsAlive)
                    {
                        ViewModel.SelectedVideoQuality = item;
                        (weakListenerRefernce.Target as IOnSettingsItemSelectedListener).OnUpdateAppContentSelected();
                        LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryVideoQuality, Strings.AnalyticsActionVideoQualitySelected, Strings.LabelForVideoQuality(item.Id, item.Name));
                    }
                };
                // The single-choice list has already checked the tapped row, so cancelling
                // re-checks SelectedIndex to restore the visible state.
                fragment.SelectedCancel += (sender, e) =>
                {
                    var lv = Activity.FindViewById<ListView>(Android.Resource.Id.List);
                    lv.SetItemChecked(ViewModel.SelectedIndex, true);
                };
                fragment.Show(Activity.SupportFragmentManager, "VIDEO_QUALITY_DOWNLOAD_SIZE_WARNING");
            }
        }
    }
}

using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Views;
using SurgeonApp.Droid.Interfaces;

namespace SurgeonApp.Droid.Fragments
{
    /// <summary>
    /// Test screen that only inflates a fixed layout. It reports the same TAG as
    /// SpecialtyFragment.
    /// </summary>
    public class LayoutTestFragment : Fragment, ITag
    {
        public string TAG => "SpecialtyFragment";

        public static LayoutTestFragment NewInstance()
        {
            LayoutTestFragment f = new LayoutTestFragment();
            // The bundle is never attached, so the fragment has no Arguments.
            Bundle arguments = new Bundle();
            return f;
        }

        /// <summary>
        /// Called when the fragment is created
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.fragment_content_temp, container, false);
        }
    }
}

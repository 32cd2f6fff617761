/*
 * Base for fragments that show a RecyclerView. It holds the list/grid flag, the view and its
 * staggered layout manager for subclasses, and on each resume puts NavigationTitle into the host
 * AppCompatActivity's action bar.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;

namespace SurgeonApp.Droid.Fragments {
    public abstract class BaseRecyclerViewFragment : BaseFragment {

        /// <summary>
        /// Subclasses read this to pick a column count; TaxaFragment uses one column when true and
        /// two when false.
        /// </summary>
        protected bool isListView = true;
		protected RecyclerView recyclerView_;
		protected StaggeredGridLayoutManager staggeredLayoutManager;

        public override void OnResume() {
            base.OnResume();

            var c = Activity as AppCompatActivity;
            if (c != null) {
                c.SupportActionBar.Title = NavigationTitle;
            }
        }

        public override void OnDestroyView() {
            base.OnDestroyView();
        }
    }
}

/*
 * Abstract base for screens built on the platform ListFragment rather than a RecyclerView. It logs
 * screen open and close with the analytics manager and starts and stops HockeyApp usage tracking
 * on resume and pause. It takes the action bar title from the subclass's TitleProvider. Subclasses
 * keep their MvvmLight bindings in the shared list.
 */
using System.Collections.Generic;

using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using GalaSoft.MvvmLight.Views;
using HockeyApp.Android;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Interfaces;
using ITitleProvider = SurgeonApp.Common.Interfaces.ITitleProvider;

namespace SurgeonApp.Droid.Fragments
{
	public abstract class BaseListFragment : ListFragment, ITag , Lorlatro.Common.Interfaces.IAnalyticsScreen
	{
        public abstract ITitleProvider TitleProvider { get; }
        public abstract string TAG { get; }
        public abstract string AnalyticsKey { get; set; }

		protected readonly List<Binding> bindings = new List<Binding>();

        public ProgressBar ProgressBar;

        #region LifeCycle

        public override void OnResume () {
			base.OnResume();


			if ( Activity is AppCompatActivity app ) {
				// Applied only when the host is an AppCompatActivity. TitleProvider must be
				// non-null by the time the fragment resumes.
				app.SupportActionBar.Title = TitleProvider.NavigationTitle;
			}
			HockeyApp.Android.Tracking.StartUsage ( Activity );
		}

        public override void OnPause () {
            base.OnPause ();
            
            HockeyApp.Android.Tracking.StopUsage ( Activity );
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);

            LogManager.Shared?.OpenScreen ( AnalyticsKey );
        }

        public override void OnDestroy () {
            base.OnDestroy ();

            LogManager.Shared?.CloseScreen ( AnalyticsKey );
        }

        #endregion LifeCycle
    }
}

/*
 * Serves as the base for the app's dialogs and holds a title and message that survive recreation.
 * Values can be set before the dialog is shown through SetTitle and SetMessage. They are written
 * to saved state, and OnCreate restores them from the arguments or from that saved state. Helpers
 * show or hide an optional message area, and subclasses put their reactive subscriptions in a
 * shared disposable bag.
 */
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using SurgeonApp.Common.Interfaces;
using SurgeonApp.Droid.Activities;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Common.Constants;
using Lorlatro.Common.Interfaces;
using Strings = SurgeonApp.Common.Constants.Strings;
using System.Reactive.Disposables;
using Newtonsoft.Json;

namespace SurgeonApp.Droid.Fragments
{
	public class BaseDialogFragment : global::Android.Support.V4.App.DialogFragment, IAnalyticsScreen, ITag
	{
		public virtual string AnalyticsKey { get; }

		/// <summary>
		/// Subclasses add subscriptions here, for example the consent loading indicator, so they
		/// can be disposed together.
		/// </summary>
		protected CompositeDisposable disposibleBag = new CompositeDisposable();

		protected string title = "";
		protected string message = "";
		protected TextView mMessageTextView;
		public ProgressBar mProgressBar;
		protected LinearLayout mMessageGroup;
		protected const string ARG_MESSAGE = "ARG_MESSAGE";
		protected const string ARG_TITLE = "ARG_TITLE";

		public void SetTitle(string title)
		{
			this.title = title;
		}

		public virtual string TAG => null;

		public virtual int LayoutResource => 0;


		public void SetMessage(string message)
		{
			this.message = message;
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Arguments take precedence over saved state. When neither exists, the values given to
			// SetTitle and SetMessage are kept.
			if (Arguments != null)
			{
				message = Arguments.GetString(ARG_MESSAGE);
				title = Arguments.GetString(ARG_TITLE);
			}
			else if (savedInstanceState != null)
			{
				message = savedInstanceState.GetString(ARG_MESSAGE);
				title = savedInstanceState.GetString(ARG_TITLE);
			}

		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			outState.PutString(ARG_MESSAGE, message);
			outState.PutString(ARG_TITLE, title);

			base.OnSaveInstanceState(outState);
		}

		public override void OnDestroyView()
		{
			// Clearing the dismiss message keeps a retained dialog from being dismissed when its
			// view is destroyed during a configuration change.
			if (Dialog != null && RetainInstance)
				Dialog.SetDismissMessage(null);
			base.OnDestroyView();
		}

		protected void ShowMessage(string message)
		{
			// Blank or null text is ignored, so any message already shown stays visible.
			if (!string.IsNullOrWhiteSpace(message))
			{
				if (mMessageTextView != null)
				{
					mMessageTextView.Text = message;
				}

				if (mMessageGroup != null)
				{
					mMessageGroup.Visibility = ViewStates.Visible;
				}
			}
		}

		protected void HideMessage()
		{
			if (mMessageTextView != null)
			{
				mMessageTextView.Text = string.Empty;
			}

			if (mMessageGroup != null)
			{
				// Gone removes the message area from the layout entirely, unlike Invisible.
				mMessageGroup.Visibility = ViewStates.Gone;
			}
		}
	}
}

/*
 * Handles links to the web resource pages that are opened as VIEW intents, and either shows the
 * matching asset in the app or lets the user open the link in a browser. Each link is logged as a
 * campaign. It is then checked against the resource URL rules and sent down one of three paths:
 * look up the asset and open its detail screen, show an unauthorized dialog for a user who is not
 * logged in, or show a not-found dialog. The activity is single-task, so the first launch is
 * handled in OnCreate and later links arrive in OnNewIntent, and both use the same path. The
 * dialogs cannot be cancelled, so the Back key is handled by OnKey, and Cancel leads up to
 * StartPage through navigateUp.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using Plugin.Connectivity;
using SurgeonApp.Common.Constants;
using SurgeonApp.Common.Managers;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.Interfaces;
using SurgeonApp.Droid.Services;
using SurgeonApp.Droid.ViewModels;
using SurgeonApp.Droid.Views;
using AlertDialog = Android.App.AlertDialog;
using TaskStackBuilder = Android.Support.V4.App.TaskStackBuilder;

namespace SurgeonApp.Droid
{
	[Activity(Name = "com.Lorlatro.SurgeonApp.InterceptActivity", LaunchMode = LaunchMode.SingleTask, Theme = "@style/SplashTheme", ParentActivity = typeof(StartPage))]
	[IntentFilter(new[] { Intent.ActionView }, Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable }, DataSchemes = new[] { "http", "https" }, DataHosts = new[] { "www.surgeon-resources.example", "m.surgeon-resources.example" }, DataPathPatterns=new[] { "" }, DataPathPrefixes = new[] { "/resources", "/de/weiterfuehrende-informationen", "/es/recursos", "/pt/resources" }, AutoVerify = true)]
	public class InterceptActivity : Activities.BaseActivity, IDialogInterfaceOnKeyListener
	{
		// Builds an explicit intent for this activity with the VIEW action and the given data.
		// Without that action, or with a null uri, OnNewIntent would ignore the intent.
		public static Intent GetCallingIntent(Context context, Android.Net.Uri uri)
		{
			var viewIntent = new Intent(context, typeof(InterceptActivity));
			viewIntent.SetData(uri);
			viewIntent.SetAction(Intent.ActionView);
			return viewIntent;
		}

		// Holds the link of the last accepted intent and is replaced on each new one.
		Android.Net.Uri mUri;

		protected override int LayoutResource
		{
			get { return Resource.Layout.WaitingScreen; }
		}

		public override string AnalyticsKey
		{
			get
			{
				return Strings.AnalyticsScreenIntercept;
			}
		}

		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			// Sends the launch intent through the same handling that later single-task deliveries
			// use.
			OnNewIntent(Intent);
		}

		protected override void OnNewIntent(Intent intent)
		{
			// Any other action, or a missing uri, returns before anything is logged or shown, so
			// only the waiting layout stays on screen.
			if (Intent.ActionView != intent.Action || intent.Data == null)
			{
				return;
			}

			mUri = intent.Data;

			//Continune tracking to the CampaignManager
			var url = mUri?.ToString();
			if(url != null)
			{
				LogManager.Shared?.SendCampaign(url);
			}

			// Only a valid link is checked for login, and only a logged-in user gets the asset
			// lookup, so the base64 id is read only from links that passed validation.
			if (isAssetLinkValid(mUri))
			{
				if (isUserAuthorized())
				{
					var base64Id = getBase64Id(mUri);
					validateAndShowAsset(mUri, base64Id);
				}
				else
				{
					onUserUnauthorized(mUri);
				}
			}
			else
			{
				LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryIntercept, Strings.AnalyticsActionUrlNotValid, string.Format(Strings.AnalyticsLabelUrlSelected, mUri));
				onAssetNotFound(mUri);
			}
		}

		// Registered on both dialogs. Because they are not cancelable, Back would otherwise do
		// nothing: on key-up it finishes the activity and consumes the event, and returning false
		// lets every other key go through.
		public bool OnKey(IDialogInterface dialog, Keycode keyCode, KeyEvent e)
		{
			if (keyCode == Keycode.Back && e.Action == KeyEventActions.Up)
			{
				Finish();
				return true;
			}
			return false;
		}

		// Always true, so on platforms where NavUtils asks the activity, navigateUp always takes
		// the TaskStackBuilder branch and starts StartPage with a fresh parent stack.
		public override bool ShouldUpRecreateTask(Intent targetIntent)
		{		
			return true;
		}

		#region Class Methods

		bool isAssetLinkValid(Android.Net.Uri uri)
		{
			return UrlValidator.IsResourceLinkValid(uri);
		}

		bool isUserAuthorized()
		{
			return ViewModelLocator.Shared.StartUp.IsLoggedIn();
		}

		string getBase64Id(Android.Net.Uri uri)
		{
			return UrlValidator.GetBase64Id(uri);
		}

		// async void, so OnNewIntent returns before the lookup finishes, and any result or failure
		// is handled only inside this method.
		async void validateAndShowAsset(Android.Net.Uri uri, string base64Id)
		{
			// Awaits the lookup so the calling thread stays free; a lookup that fails counts as
			// not found.
			AssetItem assetItem = null;
			try
			{
				assetItem = await ViewModelLocator.Shared.AssetDetail.GetAssetItem(base64Id);
			}
			catch (Exception)
			{
				assetItem = null;
			}

			// The user may have left this screen while the lookup ran; a dialog shown on a
			// finished activity would crash.
			if (IsFinishing || IsDestroyed)
			{
				return;
			}

			// A returned item whose Id is null is treated like a failed lookup, because the detail
			// screen is opened by Id.
			if (assetItem != null && assetItem.Id != null)
			{
				LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryIntercept, Strings.AnalyticsActionSuccess, String.Format(Strings.AnalyticsLabelUrlSelected, uri));
				showAssetDetail(assetItem);
			}
			else
			{
				LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryIntercept, Strings.AnalyticsActionResourceNotFound, String.Format(Strings.AnalyticsLabelUrlSelected, uri));
				onAssetNotFound(uri);
			}
		}

		// Used both for links that fail validation and for assets that cannot be found, so the
		// user sees the same browser-or-cancel choice in both cases.
		void onAssetNotFound(Android.Net.Uri uri)
		{
			var resource = Resources.GetString(Resource.String.interceptActivityResourceNotFoundMessage);
			var url = uri.ToString();
			getOpenUrlInBrowserDialog(resource, url).Show();
		}

		void onUserUnauthorized(Android.Net.Uri uri)
		{
			LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryIntercept, Strings.AnalyticsActionUserUnauthorized, String.Format(Strings.AnalyticsLabelUrlSelected, uri));
			var resource = Resources.GetString(Resource.String.interceptActivityUserUnauthorizedMessage);
			getUserIsUnauthorizedDialog(uri, resource).Show();
		}

		void showAssetDetail(AssetItem assetItem)
		{
			var intent = Activities.AssetDetailActivity.GetStartIntent(this, assetItem.Id, assetItem.Position, ExtraFromString.Main, false);
			intent.SetAction(Intent.ActionView);
			StartActivity(intent);
			// Finishing after the start keeps the waiting screen out of the back stack behind the
			// detail screen.
			Finish();
		}

		void navigateUp()
		{
			// The parent is StartPage, taken from the ParentActivity value in the Activity
			// attribute.
			var upIntent = NavUtils.GetParentActivityIntent(this);
			if (NavUtils.ShouldUpRecreateTask(this, upIntent))
			{
				TaskStackBuilder.Create(this).AddNextIntentWithParentStack(upIntent).StartActivities();
			}
			else
			{
				NavUtils.NavigateUpTo(this, upIntent);
			}
		}

		AlertDialog getOpenUrlInBrowserDialog(string message, string url)
		{
			var builder = new AlertDialog.Builder(this);
			builder.SetCancelable(false);
			builder.SetMessage(message);
			builder.SetPositiveButton(Resources.GetString(Resource.String.interceptActivityOpenUrlInBrowserPositiveButton),
									  (sender, e) =>
									  {
										  LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryIntercept, Strings.AnalyticsActionOpenUrlInBrowser, String.Format(Strings.AnalyticsLabelUrlSelected, url));
										  new AndroidDevice().Browse(url);
										  Finish();
									  });
			builder.SetNegativeButton(Resources.GetString(Resource.String.interceptActivityNegativeButton),
									  (sender, e) =>
									  {
										  LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryIntercept, Strings.AnalyticsActionCancel, String.Format(Strings.AnalyticsLabelUrlSelected, url));
										  // Cancel does not call Finish here. It relies on the up
										  // navigation to leave this screen.
										  navigateUp();
									  });
			builder.SetOnKeyListener(this);
			return builder.Create();
		}

		AlertDialog getUserIsUnauthorizedDialog(Android.Net.Uri uri, string message)
		{
			var url = uri.ToString();
			var builder = new AlertDialog.Builder(this);
			builder.SetCancelable(false);
			builder.SetMessage(message);
			builder.SetPositiveButton(Resources.GetString(Resource.String.interceptActivityOpenUrlInBrowserPositiveButton),
									  (sender, e) =>
									  {
										  LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryIntercept, Strings.AnalyticsActionOpenUrlInBrowser, String.Format(Strings.AnalyticsLabelUrlSelected, url));
										  new AndroidDevice().Browse(url);
										  Finish();
									  });
			builder.SetNeutralButton(Resources.GetString(Resource.String.LOGIN),
									 (sender, e) =>
									 {
										 LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryIntercept, Strings.AnalyticsActionLogin, String.Format(Strings.AnalyticsLabelUrlSelected, url));
										 // Login hands the same uri on to the unauthorized flow's
										 // activity and finishes this one.
										 var intent = Activities.InterceptUnauthorizedActivity.GetCallingIntent(this, uri);
										 StartActivity(intent);
										 Finish();
									 });
			builder.SetNegativeButton(Resources.GetString(Resource.String.interceptActivityNegativeButton),
									  (sender, e) =>
									  {
										  LogManager.Shared?.SendEvent(Strings.AnalyticsCategoryIntercept, Strings.AnalyticsActionCancel, String.Format(Strings.AnalyticsLabelUrlSelected, url));
										  navigateUp();
									  });
			builder.SetOnKeyListener(this);
			return builder.Create();
		}

		#endregion
	}
}

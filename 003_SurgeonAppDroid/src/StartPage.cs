using Android.App;
using Android.Content;
using Android.OS;
using Lorlatro.Common.Helpers;
using SurgeonApp.Common.Constants;
using SurgeonApp.Droid.Activities;
using SurgeonApp.Droid.ViewModels;

namespace SurgeonApp.Droid
{
    /// <summary>
    /// The launcher: sends a signed-out user to the welcome screen, one who has not accepted the
    /// terms or whose content is not valid to the welcome screen with the matching follow-up, and
    /// anyone else to the main screen. It shows nothing itself and finishes once it has routed.
    /// </summary>
    [Activity(Name = "com.Lorlatro.SurgeonApp.StartPage", MainLauncher = true, NoHistory = true, Theme = "@style/SplashTheme")]
    public class StartPage : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            var startUp = ViewModelLocator.Shared.StartUp;
            Intent intent;
            if (!startUp.IsLoggedIn())
            {
                intent = new Intent(this, typeof(UnAuthorizedActivity));
            }
            else if (!startUp.HasUserAcceptedTerms())
            {
                intent = new Intent(this, typeof(UnAuthorizedActivity));
                intent.PutExtra(Strings.EXTRA_DISPLAY_TERMS_DIALOG, true);
            }
            else if (!startUp.IsContentValid)
            {
                // The database is created anew when content was never built on this device.
                intent = new Intent(this, typeof(UnAuthorizedActivity));
                intent.PutExtra(Strings.EXTRA_START_CONTENT_UPDATE_ACTIVITY, true);
                intent.PutExtra(Strings.EXTRA_CREATE_DATABASE, Settings.ContentBuildDate == null);
            }
            else
            {
                intent = new Intent(this, typeof(MainActivity));
                intent.PutExtra(Strings.EXTRA_IS_MANUAL_CONTENT_UPDATE, false);
            }

            StartActivity(intent);
            Finish();
        }
    }
}

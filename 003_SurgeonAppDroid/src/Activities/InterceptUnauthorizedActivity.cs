/*
 * Variant of the unauthorized screen that keeps a deep-link Uri from its launching intent. When
 * the activity result for request code 0 comes back Ok, it forwards that Uri to InterceptActivity
 * and closes. A failed result instead toasts the Error extra, and all other request codes go to
 * UnAuthorizedActivity.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Widget;
using SurgeonApp.Common.Constants;

namespace SurgeonApp.Droid.Activities
{
    [Activity(Name = "com.Lorlatro.SurgeonApp.activities.InterceptUnauthorizedActivity", Theme = "@style/SplashTheme")]
    public class InterceptUnauthorizedActivity : UnAuthorizedActivity
    {
        const string DeepLinkExtra = "www.lorlatro.com";

        #region Life Cycle
        public InterceptUnauthorizedActivity()
        {
        }

        /// <summary>
        /// The Uri is stored as a parcelable extra and read back in startInterceptActivity. A
        /// missing Uri reaches InterceptActivity as null.
        /// </summary>
        public static Intent GetCallingIntent(Context context, Android.Net.Uri deepLinkIntent)
        {
            Intent intent = new Intent(context, typeof(InterceptUnauthorizedActivity));
            intent.PutExtra(DeepLinkExtra, deepLinkIntent);
            return intent;
        }
        public override string AnalyticsKey
        {
            get
            {
                return Strings.AnalyticsScreenIntercept;
            }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }
        #endregion

        #region Activity Results
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == 0)
            {
                if (resultCode == Result.Ok)
                {
                    startInterceptActivity();
                }
                else
                {
                    // A failed result without data shows nothing. The toast is posted through
                    // RunOnUiThread.
                    if (data != null)
                    {
                        var error = data.GetStringExtra("Error");
                        RunOnUiThread(() => Toast.MakeText(this, error, ToastLength.Long).Show());
                    }
                }
            }
            else
            {
                base.OnActivityResult(requestCode, resultCode, data);
            }
        }
        #endregion

        #region Helpers
        private void startInterceptActivity()
        {
            var deeplink = Intent.GetParcelableExtra(DeepLinkExtra) as Android.Net.Uri;
            var intent = InterceptActivity.GetCallingIntent(this, deeplink);
            StartActivity(intent);
            // Finishing removes this screen, so back from the intercept screen does not return to
            // it.
            Finish();
        }
        #endregion
    }
}

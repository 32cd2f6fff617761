/*
 * Drawer toggle that keeps the base ActionBarDrawerToggle behaviour and also hides the soft
 * keyboard whenever the drawer changes state, so a keyboard raised by a focused field does not
 * stay open over the drawer.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using Android.Views.InputMethods;

namespace SurgeonApp.Droid.Helpers
{
    public class CustomActionBarDrawerToggle : ActionBarDrawerToggle
    {
        /// <summary>
        /// Kept to reach the currently focused view and the input method service.
        /// </summary>
        private Activity _activity;
        public CustomActionBarDrawerToggle(Activity activity, DrawerLayout drawerLayout,
                int openDrawerContentDescRes, int closeDrawerContentDescRes)
        : base(activity, drawerLayout, openDrawerContentDescRes, closeDrawerContentDescRes)
        {
            _activity = activity;
        }

        public override void OnDrawerOpened(View drawerView)
        {
            base.OnDrawerOpened(drawerView);
        }

        public override void OnDrawerStateChanged(int newState)
        {
            base.OnDrawerStateChanged(newState);
            // Runs on every state change, including the start of a drag, so the keyboard hides as
            // soon as the user begins pulling the drawer.
            CloseKeyboard();
        }

        private void CloseKeyboard()
        {
            //This is to close the soft input of the focused view
            var view = _activity.CurrentFocus;
            // With no focused view there is no window token to pass, and nothing is hidden.
            if (view != null)
            {
                InputMethodManager inputMethodManager = (InputMethodManager)_activity.GetSystemService(Context.InputMethodService);
                inputMethodManager.HideSoftInputFromWindow(view.WindowToken, 0);
            }
        }
    }
}

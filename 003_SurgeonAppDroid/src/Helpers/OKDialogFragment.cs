using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using SurgeonApp.Droid.Fragments;

namespace SurgeonApp.Droid.Helpers
{
    /// <summary>
    /// Single-button dialog. title and message come from BaseDialogFragment.
    /// </summary>
    public class OKDialogFragment : BaseDialogFragment
    {
        public event EventHandler SelectedOK;

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // tell the system to keep this dialog on screen during a configuration change
            // (like screen rotation)
            RetainInstance = true;

            // build the dialog. the parameters are:
            //   * our activity (fragments have a reference to their activity)
            //
            //   * anonymous event handler for positive button
            //   * the text of the positive button
            var builder = new AlertDialog.Builder(Context);
            builder.SetTitle(title)
                   .SetPositiveButton(Resources.GetText(Resource.String.alertview_ok),
                       (sender, args) =>
                       {
                           OnSelectedOK(EventArgs.Empty);
                       });
            builder.SetMessage(message);

            // return the AlertDialog that builder created for us.
            return builder.Create();
        }

        protected void OnSelectedOK(EventArgs e)
        {
            // The sender is always null.
            SelectedOK?.Invoke(null, e);
        }
    }
}

/*
 * OK dialog whose message is rendered as HTML. NewInstance puts the title and message into the
 * fragment's argument Bundle under the base class's keys. OnCreateDialog inflates the
 * HtmlContentDialog layout and fills its AlertMessage TextView from the message. It then wraps the
 * view in an AlertDialog with a single OK button that raises SelectedOK.
 */
using System;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;
using Android.Content;
using Android.Text;
using Android.Text.Method;

namespace SurgeonApp.Droid.Helpers
{
    public class OKHtmlContentDialogFragment : OKDialogFragment
    {
        public static OKHtmlContentDialogFragment NewInstance(string title, string message)
        {
            var frag = new OKHtmlContentDialogFragment();
            var args = new Bundle();
            args.PutString(ARG_TITLE, title);
            args.PutString(ARG_MESSAGE, message);
            frag.Arguments = args;

            return frag;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            var view = LayoutInflater.From(Context).Inflate(Resource.Layout.HtmlContentDialog, null);

            var htmlContentView = view.FindViewById<TextView>(Resource.Id.AlertMessage);
            // LinkMovementMethod makes links inside the formatted text respond to taps.
            htmlContentView.MovementMethod = LinkMovementMethod.Instance;
            htmlContentView.TextFormatted = Html.FromHtml(message);

            return new AlertDialog.Builder(Context)
                .SetTitle(title)
                .SetView(view)
                .SetPositiveButton(Resource.String.alertview_ok, (sender, args) => { OnSelectedOK(EventArgs.Empty); })
                .Create();
        }
    }
}

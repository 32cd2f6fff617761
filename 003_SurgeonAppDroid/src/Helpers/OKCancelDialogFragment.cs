/*
 * Confirmation dialog fragment with OK and Cancel buttons. OnCreateDialog builds an AlertDialog
 * either around a layout inflated from the constructor's layout id or around the plain message,
 * and each button raises its own event. Button labels come from SetOKTitle and SetCancelTitle, or
 * from string resources when none was set.
 */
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
    public class OKCancelDialogFragment : BaseDialogFragment
    {
        /// <summary>
        /// Both events are raised with a null sender, so a handler cannot identify the fragment
        /// from the sender.
        /// </summary>
        public event EventHandler SelectedCancel;
        public event EventHandler SelectedOK;

        private string _okTitle;
        private string _cancelText;

        /// <summary>
        /// Zero, the default, selects the message-only dialog; any other value is inflated as the
        /// dialog body.
        /// </summary>
        private int layoutId;

        public OKCancelDialogFragment(int layout = 0)
            :base()
        {
            this.layoutId = layout;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            base.OnCreateDialog(savedInstanceState);

            // tell the system to keep this dialog on screen during a configuration change
            // (like screen rotation)
            RetainInstance = true;

            // The custom-layout dialog shows the title and the inflated view but not the message.
            if (layoutId != 0)
            {
                var view = Activity.LayoutInflater.Inflate(layoutId, null);
                return new AlertDialog.Builder(Activity)
                    .SetTitle(title)
                    .SetView(view)
                    .SetPositiveButton(okTitle, (sender, args) => { OnSelectedOK(EventArgs.Empty); })
                    .SetNegativeButton(cancelTitle, (sender, args) => { OnSelectedCancel(EventArgs.Empty); })
                    .Create();
            }

            // build the dialog. the parameters are:
            //   * our activity (fragments have a reference to their activity)
            //
            //   * anonymous event handler for positive button
            //   * the text of the positive button
            //
            //   * anonymous event handler for negative button
            //   * the text of the negative button
            return new AlertDialog.Builder(Activity)
                .SetTitle(title)
                .SetMessage(message)
                .SetPositiveButton(okTitle, (sender, args) => { OnSelectedOK(EventArgs.Empty); })
                .SetNegativeButton(cancelTitle, (sender, args) => { OnSelectedCancel(EventArgs.Empty); })
                .Create();
        }

        protected void OnSelectedCancel(EventArgs e)
        {
            SelectedCancel?.Invoke(null, e);
        }

        protected void OnSelectedOK(EventArgs e)
        {
            SelectedOK?.Invoke(null, e);
        }

        /// <summary>
        /// Takes effect only if called before OnCreateDialog builds the buttons.
        /// </summary>
        public void SetOKTitle(string OKTitle)
        {
            this.okTitle = OKTitle;
        }

        public void SetCancelTitle(string cancelTitle)
        {
            this.cancelTitle = cancelTitle;
        }

        /// <summary>
        /// A null or empty value falls back to the localized OK string, which is then kept in the
        /// field. This reads Resources, so the fragment must be attached at that point.
        /// </summary>
        protected string okTitle
        {
            get
            {
                if (string.IsNullOrEmpty(_okTitle))
                {
                    _okTitle = Resources.GetString(Resource.String.alertview_ok);
                }
                return _okTitle;
            }
            set
            {
                _okTitle = value;
            }
        }

        /// <summary>
        /// Same fallback as okTitle, using the cancel string resource.
        /// </summary>
        protected string cancelTitle
        {
            get
            {
                if (string.IsNullOrEmpty(_cancelText))
                {
                    _cancelText = Resources.GetString(Resource.String.btn_text_cancel);
                }
                return _cancelText;
            }
            set
            {
                _cancelText = value;
            }
        }
    }
}

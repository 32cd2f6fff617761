/*
 * MediaController that adds a full-screen toggle button and reports to an optional listener.
 * Attaching to and detaching from the window report menu visibility as Visible or Gone. Each
 * button click flips a full-screen flag and reports the new value, and Back finishes the hosting
 * activity.
 */
using System;
using Android.App;
using Android.Widget;
using Android.Content;
using Android.Views;
using SurgeonApp.Droid.Interfaces;

namespace SurgeonApp.Droid.Helpers
{
    public class SAMediaController : MediaController
    {
        public IOnShowMenuChangedListener listner;

        private ImageButton _fullscreenButton;

        private bool fullscreen = false;

        ImageButton fullscreenButton
        {
            get
            {
                // Created on first use, and only once a Context exists; the inflated layout's root
                // must be an ImageButton or the cast throws.
                if (_fullscreenButton == null && this.Context != null)
                {
                    _fullscreenButton = (ImageButton)LayoutInflater.From(this.Context).Inflate(Resource.Layout.MediaController, null);
                    _fullscreenButton.SetImageResource(Resource.Drawable.fullscrePlayerEnterFullScreen);
                    _fullscreenButton.Click += MaxMinButton_Click;
                }

                return _fullscreenButton;
            }
        }

        /// <summary>
        /// Write-only; setting it inflates the button if needed, then shows or hides it.
        /// </summary>
        public bool DisplayFullscreen
        {
            set
            {
                fullscreenButton.Visibility = value ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public SAMediaController(Context context) : base(context)
        {
        }

        /// <summary>
        /// Detaches the click handler when this wrapper is finalized.
        /// </summary>
        ~SAMediaController()
        {
            if (_fullscreenButton != null)
            {
                _fullscreenButton.Click -= MaxMinButton_Click;
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            if (listner != null)
            {
                listner?.OnMenuVisibilityChanged(ViewStates.Visible);
            }
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            if (listner != null)
            {
                listner?.OnMenuVisibilityChanged(ViewStates.Gone);
            }
        }

        public override bool DispatchKeyEvent(KeyEvent e)
        {
            // Back finishes the hosting activity before base handling runs; Context must be an
            // Activity here or the cast throws.
            if (e.KeyCode == Keycode.Back)
            {
                ((Activity)this.Context).Finish();
            }

            return base.DispatchKeyEvent(e);
        }

        public override void SetAnchorView(View view)
        {
            base.SetAnchorView(view);

            // End gravity places the button at the trailing edge of the controller's frame.
            FrameLayout.LayoutParams frameParams = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.WrapContent, FrameLayout.LayoutParams.WrapContent);
            frameParams.Gravity = GravityFlags.End;
            this.AddView(fullscreenButton, frameParams);
        }

        void MaxMinButton_Click(object sender, EventArgs e)
        {
            // The flag starts false, so the first click reports true and the next false; hiding
            // the controller does not reset it.
            fullscreen = !fullscreen;
            listner?.OnFullScreenChanged(fullscreen);
        }
    }
}

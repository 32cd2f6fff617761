/*
 * Callbacks reporting a menu's new Android visibility and full-screen mode changes.
 */
using Android.Views;

namespace SurgeonApp.Droid.Interfaces
{
	public interface IOnShowMenuChangedListener
	{
		void OnMenuVisibilityChanged(ViewStates visibility);

		void OnFullScreenChanged(bool fullscreen);
	}
}

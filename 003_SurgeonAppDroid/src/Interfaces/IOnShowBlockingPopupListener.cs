/*
 * Single callback reporting whether a blocking popup is now shown.
 */
namespace SurgeonApp.Droid.Interfaces
{
	public interface IOnShowBlockingPopupListener
	{
		void OnPopupVisibilityChanged(bool showing);
	}
}

/*
 * Callbacks for chosen settings entries, one per option, plus logout.
 */
namespace SurgeonApp.Droid.Interfaces
{
	public interface IOnSettingsItemSelectedListener
	{
		void OnShowPrivacySelected();
		void OnShowVideoQualitySelected ();
		void OnUpdateAppContentSelected();
		void OnLogout();
	}
}

/*
 * Receives the consent gate's verdict, accepted or not, and its back presses.
 */
namespace SurgeonApp.Droid.Interfaces
{
    public interface IOnConsentListener
    {
        void OnConsentChanged(bool accepted);
        void OnBackCalled();


    }
}

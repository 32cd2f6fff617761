/*
 * Lets a fragment supply the title shown in navigation.
 */
namespace SurgeonApp.Droid.Interfaces
{
    public interface IFragmentTitleProvider
    {
        string NavigationTitle { get; }
    }
}

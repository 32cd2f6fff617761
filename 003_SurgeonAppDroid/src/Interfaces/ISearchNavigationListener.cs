/*
 * Reads the current search bar text and receives keyword searches.
 */
namespace SurgeonApp.Droid.Interfaces
{
    public interface ISearchNavigationListener
    {
        string SearchBarInput();

        void OnKeywordSearch(string keywords);
    }
}

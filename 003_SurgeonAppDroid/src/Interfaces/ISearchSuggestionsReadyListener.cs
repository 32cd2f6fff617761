/*
 * Parameterless callback signalling that search suggestions are ready to use.
 */
namespace SurgeonApp.Droid.Interfaces
{
    public interface ISearchSuggestionsReadyListener
    {
        void OnSearchSuggestionsReady();
    }
}

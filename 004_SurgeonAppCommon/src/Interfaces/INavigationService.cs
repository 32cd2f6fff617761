/*
 * Navigates back, or to a page key with an asset or string parameters.
 */
using Lorlatro.Common.Models;

namespace SurgeonApp.Common.Interfaces
{
    public interface INavigationService
    {
        void GoBack();
        void NavigateTo(string pageMediaKey, AssetItem asset);
        void NavigateTo(string pageMediaKey, string paramters);
    }
}

/*
 * Callback for opening an asset's detail display in a given view type.
 */
using Lorlatro.Common.Models;
using Lorlatro.Common.Helpers;

namespace SurgeonApp.Droid.Interfaces
{
    public interface IOnAssetSelectedListener
    {
        void OnDisplayAssetDetailSelected(AssetItem asset, ViewType viewType);
    }
}

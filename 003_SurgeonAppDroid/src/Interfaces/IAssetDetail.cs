/*
 * Exposes a detail screen's current asset and a list of asset items.
 */
using Lorlatro.Common.Models;
using System.Collections.Generic;

namespace SurgeonApp.Droid.Interfaces
{
    public interface IAssetDetail
    {
        AssetItem AssetItem { get; }

        IList<AssetItem> Items { get; }
    }
}

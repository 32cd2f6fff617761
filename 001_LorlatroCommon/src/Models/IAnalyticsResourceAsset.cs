/*
 * Extends IAnalyticsResource with an asset-types string for asset resources.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;

namespace Lorlatro.Common.Models
{
    public interface IAnalyticsResourceAsset : IAnalyticsResource
    {
        string AssetTypes { get; }
    }
}

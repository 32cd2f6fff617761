/*
 * Lists row kinds for an asset list, with fixed integer values from 0 to 3.
 */
namespace Lorlatro.Common.Models
{
    public enum AssetListViewType
    {
        Header = 0,
        DocumentItem = 1,
        VideoItem = 2,
        Footer = 3
    }
}

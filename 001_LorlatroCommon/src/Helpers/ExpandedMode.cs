/*
 * Names how a filter list is expanded; values run contiguously from 0 to 9, Default being 0.
 */
namespace Lorlatro.Common.Helpers
{
    public enum ExpandedMode
    {
        Default,
        AssetTypeExpanded,
        AssetTypeMoreExpanded,
        LocaleExpanded,
        Locale,
        TaxaExpanded,
        CollapsedResourcesAndLanguages = 6,
        Compact = 7,
        DownloadType = 8,
        LocaleMore = 9
    }
}

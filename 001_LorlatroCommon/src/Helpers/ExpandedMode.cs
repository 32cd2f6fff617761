namespace Lorlatro.Common.Helpers
{
    /// <summary>
    /// Which filter section is currently expanded.
    /// </summary>
    public enum ExpandedMode
    {
        Default,
        AssetTypeExpanded,
        AssetTypeMoreExpanded,
        LocaleExpanded,
        Locale,
        TaxaExpanded
    }
}

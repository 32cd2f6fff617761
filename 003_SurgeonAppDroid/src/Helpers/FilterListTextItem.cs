/*
 * Row model for a filter list: Type selects the header, list, more or less row kind for resource
 * types, locales or taxa, and Text and SubText hold the row's strings.
 */
using System;

namespace SurgeonApp.Droid.Helpers
{
    public class FilterListTextItem
    {
        public enum ItemType
        {
            ResourceTypesHeader,
            ResourceTypesList,
            ResourceTypesMore,
            ResourceTypesLess,
            LocalesHeader,
            LocalesList,
            TaxaHeader,
            TaxaList
        }

        public FilterListTextItem.ItemType Type { get; set; }
        public string Text { get; set; }
        public string SubText { get; set; }
    }
}

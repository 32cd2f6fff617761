/*
 * Entry in a sales resource section: a title, a ResourceType and a list of asset type strings.
 */
using System.Collections.Generic;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Extensions;

namespace Lorlatro.Common.Models
{
    public class SalesResourceSectionItem
    {
        #region properties

        public string Title { get; set; } = "";

        #endregion properties

        #region Constructor

        public SalesResourceSectionItem(string title, ResourceType imageType, List<string> assetTypes)
        {
            // The constructor always replaces the "" default with the title run through
            // RemoveUnicodeNotSupported.
            Title = title.RemoveUnicodeNotSupported();
            SectionType = imageType;
            // Keeps the caller's list object itself, so later changes to that list show here.
            AssetTypes = assetTypes;

        }

        #endregion Constructor

        public ResourceType SectionType { get; set; }

        public List<string> AssetTypes { get; set; }
    }
}

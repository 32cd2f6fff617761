/*
 * Event argument types for list clicks: each carries the clicked Android view, its position and
 * the model item behind it, with a different model type per class.
 */
using System;

namespace SurgeonApp.Droid.Helpers
{
    public class AssetClickEventArgs : EventArgs
    {        
        public Android.Views.View View { get; set; }

        public int Position { get; set; }

        public Lorlatro.Common.Models.AssetItem AssetItem { get; set; }
    }

    public class CollectionClickEventArgs : EventArgs
    {
        public Android.Views.View View { get; set; }

        public int Position { get; set; }

        public Lorlatro.Common.Models.Collection Collection { get; set; }
    }

    public class ViewAllClickEventArgs : EventArgs
    {
        public Android.Views.View View { get; set; }

        public int Position { get; set; }

        public Lorlatro.Common.Models.AssetGroup AssetGroup { get; set; }
    }

    public class SalesResourceClickEventArgs : EventArgs
    {
        public Android.Views.View View { get; set; }

        public int Position { get; set; }

        /// <summary>
        /// Unlike the item properties of the sibling classes, this one is named in lowercase, so
        /// handlers read it as section.
        /// </summary>
        public Lorlatro.Common.Models.SalesResourceSectionItem section { get; set; }
    }

    public class SearchClickEventArgs : EventArgs
    {
        public Android.Views.View View { get; set; }

        public int Position { get; set; }

        public Lorlatro.Common.Models.RecentSearch RecentSearch { get; set; }
    }
}

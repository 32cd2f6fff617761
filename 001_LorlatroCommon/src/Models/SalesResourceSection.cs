/*
 * Titled section holding resource items.
 */
using System.Collections.Generic;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Extensions;

namespace Lorlatro.Common.Models
{
    public class SalesResourceSection
    {
        #region properties

        public string Title { get; set; }

        private ICollection<SalesResourceSectionItem> _items;

        public ICollection<SalesResourceSectionItem> Items
        {
            get
            {
                // Never returns null: a null field is replaced by a new empty list and kept, so
                // setting Items to null and reading it back gives a fresh empty list.
                return _items = _items ?? new List<SalesResourceSectionItem>();
            }

            set
            {
                if (_items != value)
                {
                    _items = value;
                }
            }
        }
        #endregion properties
    }
}

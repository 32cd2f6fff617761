/*
 * Groups items for display and filters for search. BaseGroup holds a page of items together with a
 * total count: setting Items copies the list and records how many are showing, and HasMore
 * compares that number with the total. AssetGroup and CollectionGroup are built from a ListGroup,
 * and AssetListFilters turns the enabled filters into comma-separated titles.
 */
using System.Collections.Generic;
using SQLite;
using System.Collections;
using Lorlatro.Common.Interfaces;
using System.Linq;
using Lorlatro.Common.Helpers;

namespace Lorlatro.Common.Models
{
    public class ListGroup<T>
    {
        public int TotalCount { get; set; }
        public List<T> Items { get; set; }
        public string Title { get; set; }
    }

    public class BaseGroup<T> : AssetType
    {
        public bool HasMore
        {
            get
            {
                // Example: TotalCount 25 with 10 items assigned gives ShowingCount 10, so HasMore
                // is true.
                return TotalCount > ShowingCount;
            }
        }

        public System.Action<T, ActionType> HasMoreClicked { get; set; }
        public string SubTitle { get; set; }

        int numberToShow = 10;
		public int NumberToShow {
			get { return numberToShow; }
			set { numberToShow = value; }
		}
        [Column("count")]
        public int TotalCount { get; set; }
        public int ShowingCount { get; set; }
        private int layoutOrientation = 0x1;
        public int LayoutOrientation {
            get { return layoutOrientation; } 
            set { layoutOrientation = value; }
        }
        public bool DisplayHeaderOnly { get; set; }

        IList<T> _items;
        public IList<T> Items {
            get
            {
                // Creating the list here does not touch ShowingCount, and items added to it later
                // are not counted.
                if (_items == null) {
                    _items = new List<T>();
                }
                return _items;
            }
            set
            {
                if (value == null)
                {
                    _items = new List<T>();
                }
                else
                {
                    // Copies the input, so later changes to the caller's list do not reach this
                    // group.
                    _items = new List<T>(value);
                }
                ShowingCount = _items.Count;
            }
        }
    }

    public class AssetGroup : BaseGroup<AssetItem>
    {
        public AssetGroup() { }


        public AssetGroup(ListGroup<AssetItem> group) {
            this.TotalCount = group.TotalCount;
            // Assigning through the setter copies the items and sets ShowingCount; a null list
            // becomes an empty one.
            this.Items = group.Items;
            this.Title = group.Title;
        }
    }

    public class CollectionGroup : BaseGroup<Collection>, IItem
    {
        public CollectionGroup() { }

        public CollectionGroup(ListGroup<Collection> group) {
            this.TotalCount = group.TotalCount;
            this.Items = group.Items;
            this.Title = group.Title;
        }

        public string DisplayTitle
        {
            get { return Title; }
        }
	}

	public class AssetListFilters
	{
		public List<AssetTypeFilter> AssetTypeFilters{ get; set; }
		public List<LocaleFilter> LocaleFilters{ get; set; }
		public List<TaxaFilter> TaxaFilters{ get; set; }

		/// <summary>
		/// Leaves every list null, so the lists must be assigned before calling the query methods,
		/// which throw on a null list.
		/// </summary>
		public AssetListFilters() { }
		public AssetListFilters(List<AssetTypeFilter> assetTypeFilters, List<LocaleFilter> localeFilters, List<TaxaFilter> areaOfInterestFilter)
		{
			this.AssetTypeFilters = assetTypeFilters;
			this.LocaleFilters = localeFilters;
			this.TaxaFilters = areaOfInterestFilter;
		}

		public List<AssetTypeFilter> AssetTypeFiltersWithFilterOrder()
		{
			// A null FilterOrder already passes the first test, so only filters with order 0 are
			// dropped. Example: orders null, 0 and 3 keep null and 3.
			return AssetTypeFilters.Where(f => f.FilterOrder != 0 || f.FilterOrder == null).ToList();
		}

		public string OnAssetTypeFiltersWithoutFilterOrder()
		{
			// Gives the same result as OnAssetTypeFilters.
			var filtered = AssetTypeFilters.Where(f => f.On).OrderBy(f => f.Title).Select(f => f.Title);
			return string.Join(", ", filtered.OrderBy(f => f));
		}

		public string OnAssetTypeFilters()
		{
			// Joins the titles of enabled filters in order; for example, "Video" and "Brochure"
			// give "Brochure, Video". No enabled filters give an empty string.
			var filtered = AssetTypeFilters.Where(f => f.On).OrderBy(f => f.Title).Select(f => f.Title);
			return string.Join(", ", filtered.OrderBy(f => f));
		}

		public string OnLocaleFilters()
		{
			var filtered = LocaleFilters.Where(f => f.On).OrderBy(f => f.Title).Select(f => f.Title);
			return string.Join(", ", filtered.OrderBy(f => f));
		}

		public string OnTaxaFiltersWithoutFilterOrder()
		{
			var filtered = TaxaFilters.Where(f => f.On).OrderBy(f => f.Title).Select(f => f.Title);
			return string.Join(", ", filtered.OrderBy(f => f));
		}
	}
}

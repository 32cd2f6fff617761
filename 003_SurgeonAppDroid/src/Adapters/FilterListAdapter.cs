/*
 * Builds the rows of a filter panel from an AssetListFilters object and shows them in a
 * RecyclerView. The rows mix asset type, locale and taxa filter objects with FilterListTextItem
 * headers, summary rows and MORE or LESS rows. Their layout depends on the current ExpandedMode:
 * the expanded group lists its filters one per row, while other groups shrink to a single summary
 * row. Rows are built lazily and cached, and changing Mode or the filters object drops the cache
 * so the next read of Items rebuilds it. Each row's runtime type picks its view type, its view
 * holder and the click callback that holder receives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Models;
using SurgeonApp.Droid.Helpers;
using SurgeonApp.Droid.ViewHolders;

namespace SurgeonApp.Droid.Adapters
{
    public class FilterListAdapter : RecyclerView.Adapter
    {
        protected AssetListFilters AssetListFilters
        {
            // The setter compares references. Assigning the same filters object keeps the cached
            // rows, while a different object clears them for rebuilding.
            get => _assetListFilters; private set
            {
                if (_assetListFilters != value)
                {
                    _assetListFilters = value;
                    _items = null;
                }
            }
        }

        /// <summary>
        /// These labels are static, so every instance shares them, and each constructor call
        /// overwrites them from resources.
        /// </summary>
        private static string RESOURCE;
        private static string LANGUAGE;
        private static string TAXA;
        private static string LESS;
        private static string MORE;
        private Action<AssetTypeFilter> assetTypeFilterClicked;
        private Action<LocaleFilter> localeFilterClicked;
        private Action<TaxaFilter> taxaFilterClicked;
        private Action<FilterListTextItem, ActionType> textItemClicked;
        private AssetListFilters _assetListFilters;
        private List<object> _items;
        private ExpandedMode _mode;

        /// <summary>
        /// The members map in order to the view type numbers 0 to 3 that GetItemViewType returns
        /// and OnCreateViewHolder switches on.
        /// </summary>
        enum FilterListViewType
        {
            AssetType,
            Locale,
            Text,
            Taxa,
        }


        private List<object> Items
        {
            get
            {
                // A null cache means the rows must be rebuilt for the current mode and filters.
                // With no filters object, the result is an empty list.
                if (_items == null)
                {
                    var items = new List<object>();
                    if (AssetListFilters != null)
                    {


                        // Asset types expanded: the taxa summary, then the resource header, the
                        // asset types in filter order and a MORE row, then the languages summary.
                        if (_mode==ExpandedMode.AssetTypeExpanded) 
                        {
                            if (AssetListFilters.TaxaFilters?.Count() > 0)
                            {
                                items.Add(TaxaListSection());
                            }

                            if (AssetListFilters.AssetTypeFilters?.Count > 0)
                            {
                                items.Add(AddHeaderItem(RESOURCE, FilterListTextItem.ItemType.ResourceTypesHeader));
                                items.AddRange(AssetListFilters.AssetTypeFiltersWithFilterOrder());
                                if (AssetListFilters.AssetTypeFilters.Count > 0)
                                {
                                    items.Add(moreTypesItem());
                                }
                            }

                            if (AssetListFilters.LocaleFilters?.Count() > 0)
                            {
                                items.Add(LanguagesListSection());
                            }
                        }
                        else if (_mode == ExpandedMode.AssetTypeMoreExpanded)
                        {
                            // Full asset type list: the taxa summary, the resource header, every
                            // asset type filter in list order and a LESS row, then the languages
                            // summary.
                            if (AssetListFilters.TaxaFilters?.Count() > 0)
                            {
                                items.Add(TaxaListSection());
                            }

                            items.Add(AddHeaderItem(RESOURCE, FilterListTextItem.ItemType.ResourceTypesHeader));
                            items.AddRange(AssetListFilters.AssetTypeFilters);
                            items.Add(new FilterListTextItem { Text = LESS, Type=FilterListTextItem.ItemType.ResourceTypesLess });

                            if (AssetListFilters.LocaleFilters?.Count() > 0)
                            {
                                items.Add(LanguagesListSection());
                            }
                        }
                        else if(_mode==ExpandedMode.Locale)
                        {
                            // Languages expanded: the taxa and resource summaries, then a LANGUAGE
                            // header, every locale filter and a LESS row. Both text rows carry the
                            // LocalesHeader type and differ only in their text.
                            if (AssetListFilters.TaxaFilters?.Count() > 0)
                            {
                                items.Add(TaxaListSection());
                            }

                            if (AssetListFilters.AssetTypeFilters?.Count() > 0)
                            {
                                items.Add(AssetListSection());
                            }

                            items.Add(new FilterListTextItem { Text = LANGUAGE, Type=FilterListTextItem.ItemType.LocalesHeader });
                            items.AddRange(AssetListFilters.LocaleFilters);
                            items.Add(new FilterListTextItem { Text = LESS, Type = FilterListTextItem.ItemType.LocalesHeader });
                        }
                        else if (_mode == ExpandedMode.CollapsedResourcesAndLanguages)
                        {
                            // Everything collapsed: one summary row each for taxa, resource types
                            // and languages, leaving out any empty or missing group. For example,
                            // two taxa, no asset types and one locale give two rows.
                            if (AssetListFilters.TaxaFilters?.Count() > 0)
                            {
                                items.Add(TaxaListSection());
                            }
                            if (AssetListFilters.AssetTypeFilters?.Count() > 0)
                            {
                                items.Add(AssetListSection());
                            }
                            if (AssetListFilters.LocaleFilters?.Count() > 0)
                            {
                                items.Add(LanguagesListSection());
                            }

                        }
                        else if(_mode==ExpandedMode.TaxaExpanded)
                        {
                            // Taxa expanded: a TAXA header, which reuses the ResourceTypesHeader
                            // type, and every taxa filter, followed by the resource and language
                            // summaries.
                            if(AssetListFilters.TaxaFilters?.Count() > 0)
                            {
                                items.Add(AddHeaderItem(TAXA, FilterListTextItem.ItemType.ResourceTypesHeader));
                                items.AddRange(AssetListFilters.TaxaFilters);
                            }

                            if(AssetListFilters.AssetTypeFilters?.Count() > 0)
                            {
                                items.Add(AssetListSection());
                            }
                            if (AssetListFilters.LocaleFilters?.Count() > 0)
                            {
                                items.Add(LanguagesListSection());
                            }
                        }
                        else
                        {
                            // Any other mode expands taxa when there are some and otherwise
                            // expands asset types; hasTaxaFilters records which. For example, two
                            // taxa, three asset types and one locale give a header, two taxa rows,
                            // the resource summary and the language summary, five rows in all.
                            var hasTaxaFilters = false;

                            if (AssetListFilters.TaxaFilters?.Count() > 0)
                            {
                                hasTaxaFilters = true;
                                items.Add(AddHeaderItem(TAXA, FilterListTextItem.ItemType.ResourceTypesHeader));
                                items.AddRange(AssetListFilters.TaxaFilters);
                            }

                            if (AssetListFilters.AssetTypeFilters?.Count() > 0)
                            {
                                if(hasTaxaFilters)
                                {
                                    items.Add(AssetListSection());
                                }
                                else
                                {
                                    // With no taxa, asset types appear as in AssetTypeExpanded: a
                                    // header, the filters in filter order and a MORE row.
                                    items.Add(AddHeaderItem(RESOURCE, FilterListTextItem.ItemType.ResourceTypesHeader));
                                    items.AddRange(AssetListFilters.AssetTypeFiltersWithFilterOrder());
                                    if (AssetListFilters.AssetTypeFilters.Count > 0)
                                    {
                                        items.Add(moreTypesItem());
                                    }
                                }
                            }

                            if (AssetListFilters.LocaleFilters?.Count() > 0)
                            {
                                items.Add(LanguagesListSection());
                            }
                        }
                    }


                    _items = new List<object>(items);
                }
                return _items;
            }
            set
            {
                _items = value;
            }
        }

        /// <summary>
        /// Setting a new mode clears the cached rows and redraws the whole list. Setting the
        /// current mode does nothing.
        /// </summary>
        public ExpandedMode Mode
        {
            set
            {
                if (_mode != value)
                {
                    _mode = value;
                    _items = null;
                    NotifyDataSetChanged();
                }

            }
            get
            {
                return _mode;
            }
        }

        /// <summary>
        /// Sets the starting mode directly, without a notification, and loads the shared labels
        /// from the context's string resources.
        /// </summary>
        public FilterListAdapter(ExpandedMode mode, Context context,
                              Action<AssetTypeFilter> assetTypeFilterClicked,
                              Action<LocaleFilter> localeFilterClicked,
                              Action<TaxaFilter> taxaFilterClicked,
                              Action<FilterListTextItem, ActionType> textItemClicked
                              )
        {
            _mode = mode;
            this.assetTypeFilterClicked = assetTypeFilterClicked;
            this.localeFilterClicked = localeFilterClicked;
            this.taxaFilterClicked = taxaFilterClicked;
            this.textItemClicked = textItemClicked;
            RESOURCE = context.Resources.GetString(Resource.String.resource);
            LANGUAGE = context.Resources.GetString(Resource.String.LANGUAGE);
            TAXA = context.Resources.GetString(Resource.String.taxonomy);
            LESS = context.Resources.GetString(Resource.String.LESS);
            MORE = context.Resources.GetString(Resource.String.MORE);
        }

        /// <summary>
        /// Filter rows all use the element_filter_type layout, with a holder typed to their filter
        /// class and that class's callback. Any other view type gets a text row holder with the
        /// text item callback.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            RecyclerView.ViewHolder viewHolder;
            switch (viewType)
            {
                case (int)FilterListViewType.AssetType:
                    viewHolder = new FilterListItemViewHolder<AssetTypeFilter>(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.element_filter_type, parent, false), assetTypeFilterClicked);
                    break;
                case (int)FilterListViewType.Locale:
                    viewHolder = new FilterListItemViewHolder<LocaleFilter>(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.element_filter_type, parent, false), localeFilterClicked);
                    break;
                case (int)FilterListViewType.Taxa:
                    viewHolder = new FilterListItemViewHolder<TaxaFilter>(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.element_filter_type, parent, false), taxaFilterClicked);
                    break;
                default:
                    viewHolder = new FilterListTextItemViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.element_filter_text, parent, false), textItemClicked);
                    break;
            }

            return viewHolder;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The row's runtime type picks the cast, which matches the holder created for the view
            // type GetItemViewType reported at the same position.
            var item = Items[position];
            if (item is AssetTypeFilter)
            {
                (holder as FilterListItemViewHolder<AssetTypeFilter>).Filter = item as AssetTypeFilter;
            }
            else if (item is LocaleFilter)
            {
                (holder as FilterListItemViewHolder<LocaleFilter>).Filter = item as LocaleFilter;
            }
            else if (item is FilterListTextItem)
            {
                (holder as FilterListTextItemViewHolder).FilterListTextItem = item as FilterListTextItem;
            }
            else if (item is TaxaFilter)
            {
                (holder as FilterListItemViewHolder<TaxaFilter>).Filter = item as TaxaFilter;
            }
        }

        public override int GetItemViewType(int position)
        {
            // Rows that are none of the three filter classes, such as headers, summaries and MORE
            // or LESS rows, fall back to the Text view type.
            var fltype = FilterListViewType.Text;
            var item = Items[position];

            if (item is AssetTypeFilter)
            {
                fltype = FilterListViewType.AssetType;
            }
            else if (item is LocaleFilter)
            {
                fltype = FilterListViewType.Locale;
            }
            else if (item is TaxaFilter)
            {
                fltype = FilterListViewType.Taxa;
            }

            return (int)fltype;
        }

        public override int ItemCount => Items.Count;



        /// <summary>
        /// Clearing the field first makes the setter see a change even when the same filters object
        /// is passed again, so the rows are rebuilt on the next read. No change notification is
        /// raised here. With null, the field ends up null but the cached rows are kept.
        /// </summary>
        public void SetItems(AssetListFilters filters)
        {
            _assetListFilters = null;
            AssetListFilters = filters;
        }

        /// <summary>
        /// Summary rows carry the group's label as Text and a SubText that AssetListFilters builds
        /// from its filters. These helpers read AssetListFilters, so they run only while it is set.
        /// </summary>
        private FilterListTextItem AssetListSection()
        {
            return new FilterListTextItem
            {
                Text = RESOURCE,
                SubText = AssetListFilters.OnAssetTypeFilters(),
                Type = FilterListTextItem.ItemType.ResourceTypesList
            };
        }

        private FilterListTextItem TaxaListSection()
        {
            return new FilterListTextItem
            {
                Text = TAXA,
                SubText = AssetListFilters.OnTaxaFiltersWithoutFilterOrder(),
                Type = FilterListTextItem.ItemType.TaxaList
            };
        }

        /// <summary>
        /// The MORE row's SubText lists asset types without filter order, while the rows above it
        /// come in filter order.
        /// </summary>
        private FilterListTextItem moreTypesItem()
        {
            return new FilterListTextItem
            {
                Text = MORE,
                SubText = AssetListFilters.OnAssetTypeFiltersWithoutFilterOrder(),
                Type = FilterListTextItem.ItemType.ResourceTypesMore
            };
        }

        private FilterListTextItem LanguagesListSection()
        {
            return new FilterListTextItem
            {
                Text = LANGUAGE,
                SubText = AssetListFilters.OnLocaleFilters(),
                Type = FilterListTextItem.ItemType.LocalesList
            };
        }

        /// <summary>
        /// Headers carry only text and a row type, with no SubText.
        /// </summary>
        private FilterListTextItem AddHeaderItem(string headerText, FilterListTextItem.ItemType type)
        {
            var headerItem = new FilterListTextItem
            {
                Text = headerText,
                Type = type
            };
            return headerItem;
        }

    }
}

/*
 * Group of Feature items that also serves as an IItem, its DisplayTitle being the group Title. The
 * second constructor takes TotalCount, Items and Title from a ListGroup.
 */
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;

namespace Lorlatro.Common.Models
{
    public class FeatureGroup : BaseGroup<Feature>, IItem
    {
        public FeatureGroup()
        {
        }

        public FeatureGroup(ListGroup<Feature> group)
        {
            TotalCount = group.TotalCount;
            Items = group.Items;
            Title = group.Title;
        }

        public string DisplayTitle { get { return Title; } }
    }
}

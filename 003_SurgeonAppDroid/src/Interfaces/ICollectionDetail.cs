/*
 * Exposes a collection together with a list of its asset items.
 */
using Lorlatro.Common.Models;
using System.Collections.Generic;

namespace SurgeonApp.Droid.Interfaces
{
    public interface ICollectionDetail
    {
        Collection Collection { get; }

        IList<AssetItem> Items { get; }
    }
}

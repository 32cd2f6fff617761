/*
 * Names feature target kinds; None equals Undefined, so a switch can list only one of them.
 */
namespace Lorlatro.Common.Models
{
    public enum FeatureItemType
    {
        Undefined = 0,
        None = Undefined,
        Asset = 1,
        Collection = 2,
        Taxonomy = 3
    }
}

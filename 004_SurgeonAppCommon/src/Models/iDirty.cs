/*
 * Exposes an IsDirty boolean flag that can be read and set.
 */
namespace SurgeonApp.Common.Models
{
    public interface iDirty
    {
        bool IsDirty { get; set; }
    }
}

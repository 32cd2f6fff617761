/*
 * Exposes a navigation title string that can be read and set.
 */
namespace SurgeonApp.Common.Interfaces
{
    public interface ITitleProvider
    {
        string NavigationTitle { get; set; }
    }
}

/*
 * Extends IItem with the strings a list cell shows, plus a settable position and resource and file
 * types.
 */
namespace Lorlatro.Common.Interfaces
{
    public interface IDisplayable : IItem
    {
        string DisplayDate { get; }

        string SubTitle { get; }

        string Extra { get; }

        string ThumbnailUrl { get; }

        string ImageUrl { get; }

        int Position { get; set; }

        string ResourceType{ get; set; }

        string FileType{ get; set; }
    }
}

/*
 * Anything shareable exposes a single read-only Message string.
 */
namespace Lorlatro.Common.Interfaces
{
    public interface IShareable
    {
        string Message { get; }
    }
}

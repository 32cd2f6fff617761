/*
 * Fetches image bytes from a URL asynchronously; secure defaults to true.
 */
using System.Threading.Tasks;

namespace SurgeonApp.Common.Interfaces
{
    public interface IResourceLoader
    {
        Task<byte[]> GetImageDataAsync(string resourceUrl, bool secure = true);
    }
}

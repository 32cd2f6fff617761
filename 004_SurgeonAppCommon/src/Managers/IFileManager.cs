using System.Collections.Generic;
using System.Threading.Tasks;

namespace SurgeonApp.Common.Managers
{
    /// <summary>
    /// Interface for a Filemanager. Retrieves information about files on the device.
    /// </summary>
    interface IFileManager
    {
        /// <summary>
        /// Lists the files found in the cache area of the device.
        /// </summary>
        Task<IEnumerable<string>> Cache();
        /// <summary>
        /// Lists the files stored as downloads for offline use.
        /// </summary>
        Task<IEnumerable<string>> Downloads();
    }
}

using Newtonsoft.Json;
using Lorlatro.Common.Models;

namespace Lorlatro.Common.Interfaces
{
	/// <summary>
	/// API parameters have to implement this interface in order to be used as assets resource parameters for ApiClient.
	/// </summary>
    public interface IApiParameters
    {
        /// <summary>
        /// This method returns an object encapsulating the parameters.
        /// </summary>
		ApiClientParameters Get();
    }
}

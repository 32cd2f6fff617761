namespace SurgeonApp.Common.Models
{
    /// <summary>
    /// An interface representing a JSON object
    /// </summary>
    public interface IJsonRequest
    {
        /// <summary>
        /// Returns the JSON text for the body of the request.
        /// </summary>
        string RequestJSONString();
    }
}

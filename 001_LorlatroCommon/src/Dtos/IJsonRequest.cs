/*
 * Contract for request objects that render themselves as a JSON string.
 */
namespace Lorlatro.Common.Dtos
{
    public interface IJsonRequest
    {
        string RequestJSONString();
    }
}

/*
 * Builds a request string for a DTO type by creating an instance and asking it for
 * RequestJSONString. BaseDto<C> returns an empty string unless a subclass such as Taxa overrides
 * it.
 */
using System;

namespace Lorlatro.Common.Dtos
{
    public class BaseDto
    {
        public static string GetJsonForType<C, I>()
            where C : BaseDto<I>, new()
        {
            try
            {
                // The new() constraint guarantees the public parameterless constructor that
                // Activator needs here.
                return ((C)Activator.CreateInstance(typeof(C))).RequestJSONString();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }

    public class BaseDto<C> : IJsonRequest
    {
        [SQLite.IgnoreAttribute]
        public C Id { get; set; }

        public virtual string RequestJSONString()
        {
            return "";
        }
    }
}

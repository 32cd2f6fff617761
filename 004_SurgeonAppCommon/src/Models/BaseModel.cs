using System;
using SQLite;
using PCLStorage;
using SurgeonApp.Common.Constants;

using IFile = PCLStorage.IFile;
using Lorlatro.Common.Models;

namespace SurgeonApp.Common.Models
{
    /// <summary>
    /// BaseModel is the base class for model objects. It provides common member for every inheriting class
    /// so adding custom code in one place supports all inheritance classes.
    /// </summary>
    public class BaseModel<C>:IJsonRequest
    {
        /// <summary>
        /// Setup an ID by Specifying a Type Argument
        /// </summary>
        [Ignore]
        public C Id { get; set; }

        /// <summary>
        /// Because Id is marked [Ignore], SQLite-net never maps it to a table column.
        /// </summary>
        public BaseModel()
        {
        }

        /// <summary>
        /// Returns an empty string unless a subclass overrides it.
        /// </summary>
        public virtual string RequestJSONString()
        {
            return "";
        }
    }
}

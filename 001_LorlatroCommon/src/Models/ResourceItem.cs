/*
 * Id and title row for a resource, with an unsaved Type. It derives from ObservableObject, yet its
 * auto-properties raise no change notification when set.
 */
using System;
using System.Runtime.CompilerServices;
using Lorlatro.Common.Helpers;
using SQLite;
using Newtonsoft.Json;
using MvvmHelpers;

namespace Lorlatro.Common.Models
{
    public class ResourceItem : ObservableObject
    {
        [Column("id")]
        public string Id
        {
            get;
            set;
        }

        [Column("title")]
        public string Title
        {
            get;
            set;
        }

        [Ignore]
        public int Type
        {
            get;
            set;
        }

    }
}

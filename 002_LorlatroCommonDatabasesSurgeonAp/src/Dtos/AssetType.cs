/*
 * Asset type row of the AssetTypes table, filled either by Json.NET through its JsonProperty names
 * or by the JObject constructor. ParentId, stored in column parent, holds another type's Id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using Lorlatro.Common.Models;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Databases.SurgeonApp.Dtos
{
    [TableAttribute("AssetTypes")]
    public class AssetType : BaseDto<string>
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("parent")]
        [Column("parent")]
        public string ParentId { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        /// <summary>
        /// The JSON key is camel-case sortOrder, while AssetTypes reads lowercase sortorder.
        /// </summary>
        [JsonProperty("sortOrder")]
        public int? SortOrder { get; set; }

        /// <summary>
        /// A missing or null sortOrder leaves the nullable property null.
        /// </summary>
        public AssetType(JObject json)
        {
            Id = (string)json["id"];
            ParentId = (string)json["parent"];
            Title = (string)json["title"];
            SortOrder = (int?)json["sortOrder"];
        }

        // required for SQLite
        public AssetType()
        { }


        public override string RequestJSONString()
        {
            return "assettypes?";
        }
    }
}

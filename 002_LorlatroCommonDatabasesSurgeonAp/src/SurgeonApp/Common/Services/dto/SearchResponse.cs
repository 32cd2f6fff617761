/*
 * Holds one search result as read by Newtonsoft.Json, with each property bound to a snake_case
 * JSON key through its JsonProperty attribute.
 */
using global::Newtonsoft.Json;
using global::System;
using global::System.Collections.Generic;

namespace SurgeonApp.Common.Services.dto
{
    public class SearchResponse
    {
        [JsonProperty("asset_types")]
        public IList<string> AssetTypes { get; set; }

        [JsonProperty("audiences")]
        public IList<string> Audiences { get; set; }

        [JsonProperty("content_type")]
        public string ContentType { get; set; }

        /// <summary>
        /// Json.NET parses the created_at string into this DateTime during deserialization.
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("score")]
        public double Score { get; set; }
    }
}

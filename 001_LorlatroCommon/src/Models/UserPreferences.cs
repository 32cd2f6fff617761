/*
 * User settings serialized with Newtonsoft.Json under keys named like the properties.
 */
using Newtonsoft.Json;
using Lorlatro.Common.Dtos;

namespace Lorlatro.Common.Models
{
    #region UserPreferences
    public class UserPreferences
    {
        public UserPreferences()
        {
        }

        [JsonProperty("UserId")]
        public string UserId { get; set; }

        [JsonProperty("AcceptedTerms")]
        public bool AcceptedTerms { get; set; }

        [JsonProperty("VideoQuality")]
        public string VideoQuality { get; set; }

        [JsonProperty("AllowTracking")]
        public bool AllowTracking { get; set; } = true;
    }
    #endregion UserPreferences
}

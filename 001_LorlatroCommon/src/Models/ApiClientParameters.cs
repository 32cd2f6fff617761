/*
 * Holds the settings an API client reads: domains and paths for the API, search and
 * authentication, client credentials, tokens with an optional JWT expiry, and locale values.
 * Country defaults to "US", Language to "en" and AuthenticationToken to an empty string rather
 * than null.
 */
using System;
using Lorlatro.Common.Interfaces;

namespace Lorlatro.Common.Models
{
	public class ApiClientParameters
	{
        public string ApiDomain { get; set; }
		public string LorlatroClientCredentials { get; set; }
		public string LorlatroSearchPath { get; set; }
		public string LorlatroSearchAuthPath { get; set; }
		public string LorlatroSearchAuthConsumerCustomId { get; set; }
		public string AuthDomain { get; set; }
        public string AuthenticationPath { get; set; }
        public string AuthenticationToken { get; set; } = "";
        public string JwtToken { get; set; }
        public DateTime? JwtTokenExpiration { get; set; }
        public string Country { get; set; } = "US";
        public string Language { get; set; } = "en";
		public string Locale { get; set; }
		public string SearchDomain { get; set; }
		public string Renditionid { get; set; } = "h264-baseline-270-high";
	}
}

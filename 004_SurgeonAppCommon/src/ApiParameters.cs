/*
 * Builds the API client's connection settings by combining fixed endpoint strings, looked up by
 * key through the injected IDevice, with per-user values read from Settings. Each call to Get
 * creates a new ApiClientParameters, so changes to the token, country, locale or video quality
 * made between calls are picked up by the next call.
 */
using Lorlatro.Common;
using Lorlatro.Common.Databases.SurgeonApp;
using Lorlatro.Common.Helpers;
using Lorlatro.Common.Interfaces;
using Lorlatro.Common.Models;
using System.Text;

namespace SurgeonApp.Common
{
	public class ApiParameters : IApiParameters
	{

		IDevice localization;
		public ApiParameters(IDevice localization)
		{
			this.localization = localization;
		}

		public ApiClientParameters Get()
		{
			// Language and Locale are both filled from Settings.Locale, and Renditionid is filled
			// from Settings.VideoQuality.
			return new ApiClientParameters
			{
				ApiDomain = localization.GetString("ApiDomain"),
				LorlatroClientCredentials = localization.GetString("LorlatroClientCredentials"),
				LorlatroSearchPath = localization.GetString("LorlatroSearchPath"),
				LorlatroSearchAuthPath = localization.GetString("LorlatroSearchAuthPath"),
				LorlatroSearchAuthConsumerCustomId = localization.GetString("LorlatroSearchAuthConsumerCustomId"),
				AuthenticationPath = localization.GetString("AuthenticationPath"),
				AuthenticationToken = Settings.AuthenticationToken,
				Country = Settings.Country,
				JwtToken = Settings.JwtToken,
				JwtTokenExpiration = Settings.JwtTokenExpiration,
				Language = Settings.Locale,
				Locale = Settings.Locale,
				Renditionid = Settings.VideoQuality,
			};
		}
	}
}

/*
 * Plain holder for a user's client id, OAuth2 token, user id and creation date text.
 */
using Newtonsoft.Json;

namespace Lorlatro.Common.Models
{
	public class ClientUser
	{
		public string clientid { get; set; }
		public string oauth2token { get; set; }
		public string userid { get; set; }
		public string creationdate { get; set; }
	}
}

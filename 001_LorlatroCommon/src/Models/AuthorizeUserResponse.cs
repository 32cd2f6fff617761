/*
 * Result of authorizing a user. It carries the token and the User in public fields beside the
 * inherited members, and the token defaults to an empty string.
 */
namespace Lorlatro.Common.Models
{
	public class AuthorizeUserResponse : AsyncResponse<User>
	{
		public User User;
		public string AuthenticationToken = "";

		public AuthorizeUserResponse(ApiException error) : base(error)
		{
		}

		public AuthorizeUserResponse(string AuthenticationToken = "", User User = null, ApiException Error = null) : base(Error)
		{
			this.AuthenticationToken = AuthenticationToken;
			this.User = User;
		}
	}
}

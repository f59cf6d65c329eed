// Stands in for the app's servers: one external login in progress. The app gets its temporary session token and the
// login page's address; the login page marks it logged in once the user's password is right, and the app then
// trades the token for the session's auth, once.
namespace FieldServer
{
	public class LoginRequest
	{
		public string TemporarySessionToken;
		public string Email;
		public string CallbackUrl;
		public ServerUser User;
		public bool Used;
	}
}

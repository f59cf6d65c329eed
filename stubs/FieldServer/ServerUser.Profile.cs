// Stands in for the app's servers: what a user's profile adds to the user (the company name they give, their settings).
namespace FieldServer
{
	public partial class ServerUser
	{
		/// <summary>The company name the user gave on their profile, or null for their company's.</summary>
		public string CompanyName;
		public ServerProfileSettings Profile = new ServerProfileSettings();
	}
}

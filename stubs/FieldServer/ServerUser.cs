// Stands in for the app's servers: a user of the user service. The password is kept as a salted SHA-256 hash and
// checked on the login page.
using System;
using System.Security.Cryptography;
using System.Text;

namespace FieldServer
{
	public partial class ServerUser
	{
		public int ID;
		public string Guid;
		public string Email;
		public string FirstName;
		public string LastName;
		public string Phone;
		public ServerCompany Company;
		public string Language = "en";
		public DateTime Created;

		string salt;
		string hash;

		public void SetPassword(string password)
		{
			salt = Convert.ToBase64String(RandomNumberGenerator.GetBytes(16));
			hash = Hash(salt, password);
		}

		public bool CheckPassword(string password)
		{
			return hash != null && password != null
				&& CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(hash), Encoding.ASCII.GetBytes(Hash(salt, password)));
		}

		static string Hash(string salt, string password)
		{
			return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(salt + ":" + password)));
		}

		public string DisplayName => (FirstName + " " + LastName).Trim();
	}
}

using Common.Models;

namespace Common.Utilities
{
	/// <summary>
	/// A signature of a form: the signer's name, the signature already stored on the server
	/// (<see cref="RemoteFile"/>) and a newly drawn one (<see cref="Data"/>).
	/// </summary>
	public class SignatureData
	{
		public string Name { get; set; }
		public string RemoteFile { get; set; }
		public PhotoFile Data { get; set; }
	}
}

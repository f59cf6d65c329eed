/*
 * Holds one recipient's site user id, name, email and company as plain properties with no format
 * checks.
 */
namespace Field.Service
{
	using System.Reflection;

	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class RecipientUser : object {
		private int siteUserIDField;

		private string nameField;

		/// <summary>
		/// Stored as given, with no validation, so null, empty or malformed text is kept as is.
		/// </summary>
		private string emailField;

		private string companyField;
		
		public int SiteUserID {
			get {
				return this.siteUserIDField;
			}
			set {
				this.siteUserIDField = value;
			}
		}
		
		public string Name {
			get {
				return this.nameField;
			}
			set {
				this.nameField = value;
			}
		}
		
		public string Email {
			get {
				return this.emailField;
			}
			set {
				this.emailField = value;
			}
		}
		
		public string Company {
			get {
				return this.companyField;
			}
			set {
				this.companyField = value;
			}
		}
	}
}

/*
 * Carries sign-up form data across serialization. The DataContract attributes map each marked
 * property to a lowercase wire name. Properties without a DataMember stay out of serialization.
 */
using System;
using System.Runtime.Serialization;

namespace MiraTro.Shared
{
    [DataContract]
    public class SignUpForm
	{
		[DataMember(Name = "firstname")]
		public String FirstName { get; set; }

		[DataMember(Name = "lastname")]
		public String LastName { get; set; }

		[DataMember(Name = "company")]
		public String CompanyName { get; set; }

		[DataMember(Name = "email")]
		public String Email { get; set; }

		[DataMember(Name = "projectId", IsRequired=false)]
		public String PhoneNumber { get; set; }

		[DataMember(Name = "password")]
		public String Password { get; set; }

		[DataMember(Name = "companyType", IsRequired=false)]
		public String CompanyType { get; set; }

		[DataMember(Name = "language")]
		public String LanguageID { get; set; }

		[DataMember(Name = "consent")]
		public bool MarketingConsent { get; set; }

		[DataMember(Name = "consentBody", IsRequired=false)]
		public String MarketingConsentPlaceHolder { get; set; }

		[DataMember(Name = "commit",  IsRequired=false)]
		public bool Commit { get; set; }

		/// <summary>
		/// HasPasswordMessage, PasswordHash and Salt have no DataMember, so DataContract
		/// serialization neither reads nor writes them. They only hold values set in code.
		/// </summary>
		public String HasPasswordMessage { get; set; }

		public String PasswordHash { get; set; }

		public String Salt { get; set; }
	}
}

/*
 * Request for a free BIM promotion module: the chosen module, contact details, language,
 * newsletter choice and user role.
 */
using System.Runtime.Serialization;
using System.Reflection;

namespace Field.Service
{
	/// <summary>
	/// Free bim promotion request.
	/// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_FreeBimPromotionRequest
    {
        #region Fields
        public APP_FreeBimPromotionRequestModuleEnum RequestedModule { get; set; }
        public string Email { get; set; }
        // Old client without country storage.
        [DataMember(IsRequired = false)]
        public string Country { get; set; }
        public string Phone { get; set; }
        public string Message { get; set; }
        public string Language { get; set; }
        public bool ReceiveNewsletters { get; set; }
        public APP_FreeBimPromotionRequestRoleEnum UserRole { get; set; }
        #endregion
    }
}

/*
 * Carries hold-point details for a checklist view: who returned it and why, the work package and
 * workflow it belongs to, and the current role and holder. Every property is a string or a
 * nullable int, and each is flagged optional for data-contract serialization, so any of them may
 * be absent.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewChecklistHoldPointData
    {
        [DataMember(IsRequired = false)]
        public string HoldPointReturnBy { get; set; }
        [DataMember(IsRequired = false)]
        public string HoldPointReturnDescription { get; set; }
        [DataMember(IsRequired = false)]
        public string HoldPointWorkPackage { get; set; }
        [DataMember(IsRequired = false)]
        public int? HoldPointWorkPackageID { get; set; }
        [DataMember(IsRequired = false)]
        public int? HoldPointWorkflowID { get; set; }
        [DataMember(IsRequired = false)]
        public int? HoldPointCurrentRoleID { get; set; }
        [DataMember(IsRequired = false)]
        public int? HoldPointCurrentID { get; set; }
        [DataMember(IsRequired = false)]
        public string HoldPointCurrentName { get; set; }

    }
}

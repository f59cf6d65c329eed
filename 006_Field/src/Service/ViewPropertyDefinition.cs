/*
 * Describes one property definition linked to a project template: its identity (ID, MasterID,
 * ParentMasterID), value type and usage, allowed enumeration items, COBie export details,
 * requirement and visibility flags per object kind, and unit. Definitions nest through Children,
 * which holds further ViewPropertyDefinition objects, so a whole tree of definitions travels as
 * one object. It holds no logic, and consistency between its fields is left to the code that fills
 * it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewPropertyDefinition
    {
        public int ID { get; set; }
        public int MasterID { get; set; }
        public int ParentMasterID { get; set; }
        public int CommitLogID { get; set; }
        public int ProjectTemplateID { get; set; }
        public string Name { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsActive { get; set; }
        public bool IsVariable { get; set; }
        public PropertyTypeEnum ValueType { get; set; }
        public PropertyUsageEnum Usage { get; set; }
        public string ValueDefinition { get; set; }
        public int Order { get; set; }
        public int? TypeID { get; set; }
        public int? TenderID { get; set; }
        public int? NamingElementID { get; set; }
        public int? PaymentAgreementID { get; set; }
        public string LegacyID { get; set; }
        public string MatchName { get; set; }
        /// <summary>
        /// Two item lists exist side by side, EnumListItems and EnumListItemsSafety; only the
        /// safety list is flagged optional for data-contract serialization.
        /// </summary>
        public List<EnumerationItem> EnumListItems { get; set; }
        [DataMember(IsRequired = false)]
        public List<EnumerationItemSafety> EnumListItemsSafety { get; set; }
        public string DefaultValue { get; set; }
        public int ColumnInCOBie { get; set; }
        [DataMember(IsRequired = false)]
        public int? ProjectID { get; set; }
        public string NameInCOBie { get; set; }
        /// <summary>
        /// IsRequired, IsRequiredOnClose and isRequiredAtHandover are three independent flags, and
        /// any combination of them can be set.
        /// </summary>
        public bool IsRequired { get; set; }
        public bool IsRequiredOnClose { get; set; }
        public bool SummationEnabled { get; set; }
        public bool ContainsCorruptData { get; set; }
        public TenderPropertyTypeEnum TenderType { get; set; }
        public bool IsSelected { get; set; }
        public string Description { get; set; }
        public List<RemoteDescriptionFile> DescriptionFiles { get; set; }
        public bool isRequiredAtHandover { get; set; }
        public int ColumnWidth { get; set; }
        public bool ShowInList { get; set; }
        public bool IsHardcoded { get; set; }
        public bool CanBeDeleted { get; set; }
        public bool IsSystemProperty { get; set; }
        public bool IsImportable { get; set; }
        /// <summary>
        /// The Enabled and Required flags come in three pairs, one each for drawings, documents and
        /// models; nothing here stops a Required flag being true while its Enabled partner is
        /// false.
        /// </summary>
        public bool EnabledOnDrawings { get; set; }
        public bool EnabledOnDocuments { get; set; }
        public bool EnabledOnModels { get; set; }
        public bool RequiredOnDrawings { get; set; }
        public bool RequiredOnDocuments { get; set; }
        public bool RequiredOnModels { get; set; }
        public List<string> ConditionValues { get; set; }
        /// <summary>
        /// Children is a list of the same type, so definitions can nest to any depth; a walker must
        /// expect null as well as an empty list, since the property has no initializer.
        /// </summary>
        public List<ViewPropertyDefinition> Children { get; set; }
        [DataMember(IsRequired = false)]
        public int? CopiedFromMasterID { get; set; }
        [DataMember(IsRequired = false)]
        public UnitTypeEnum UnitType { get; set; }
        [DataMember(IsRequired = false)]
        public string CustomUnit { get; set; }

    }
}

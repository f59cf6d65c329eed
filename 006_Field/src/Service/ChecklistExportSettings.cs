using System.Runtime.Serialization;

namespace Field.Service
{
    /// <summary>
    /// Export options sent to the server; renaming is excluded so property names stay stable on the
    /// wire.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ChecklistExportSettings
    {
        // If new params are added:
        // Check if the new DataMember is used in a Contract (other than from FieldAPI) - if it's not used:
        // IsRequired = false must be added to the [DataMember] entry

        [DataMember(IsRequired = false)]
        public bool IsCombinedView { get; set; }
        /// <summary>
        /// These options carry no IsRequired = false, so they fall under the rule in the comment
        /// above when a contract uses them.
        /// </summary>
        public bool IncludeTasks { get; set; }
        public bool IncludeTaskAttachments { get; set; }
        public bool IncludeChecklistAttachments { get; set; }
        public bool IncludeHelpTexts { get; set; }
        public bool IncludeLargeImages { get; set; }

        [DataMember(IsRequired = false)]
        public bool IncludeNoImages { get; set; }

        [DataMember(IsRequired = false)]
        public bool IncludeHelpDocuments { get; set; }

        [DataMember(IsRequired = false)]
        public bool LegacyMode { get; set; }

        /// <summary>
        /// Selects which tasks are printed; an absent value deserializes to the enum's default
        /// member.
        /// </summary>
        public ChecklistExportChecklistTaskPrintTypeEnum TaskType { get; set; }

        /// <summary>
        /// Used for internal communication to the PDFExport API only.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool InternalSettingToCommunicateToNGPrintApiLargeImagesPrintedAlone { get; set; }

        [DataMember(IsRequired = false)]
        public bool IncludeHoldPointReturnMessages { get; set; }

        /// <summary>
        /// Optional on the wire; when missing, the enum default is used.
        /// </summary>
        [DataMember(IsRequired = false)]
        public PrintPaperSizeEnum PaperSize { get; set; }

        [DataMember(IsRequired = false)]
        public OrientationEnum OverviewReportPrintOrientation { get; set; }
    }
}

/*
 * Describes a batch of QR codes: a type, the string ids and element group ids to cover, an
 * optional building base id and the text labels printed with them. All are held as plain
 * properties with no checks between them.
 */
namespace Field.Service
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;

	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class QrCodes : object {
		private QrCodeTypeEnum typeField;

		private System.Collections.Generic.List<string> uniqueStringIDsField;

		private System.Collections.Generic.List<int> elementGroupIDsField;

		/// <summary>
		/// Nullable, so null means no building base id was given, which is distinct from the id 0.
		/// </summary>
		private System.Nullable<int> buildingBaseIDField;

		/// <summary>
		/// Label objects held by reference; the list is null until assigned.
		/// </summary>
		private System.Collections.Generic.List<QrPrintLabelText> textLabelsField;
		
		public QrCodeTypeEnum Type {
			get {
				return this.typeField;
			}
			set {
				this.typeField = value;
			}
		}
		
		public System.Collections.Generic.List<string> UniqueStringIDs {
			get {
				return this.uniqueStringIDsField;
			}
			set {
				this.uniqueStringIDsField = value;
			}
		}
		
		public System.Collections.Generic.List<int> ElementGroupIDs {
			get {
				return this.elementGroupIDsField;
			}
			set {
				this.elementGroupIDsField = value;
			}
		}

		public System.Nullable<int> BuildingBaseID
		{
			get
			{
				return this.buildingBaseIDField;
			}
			set
			{
				this.buildingBaseIDField = value;
			}
		}

		public System.Collections.Generic.List<QrPrintLabelText> TextLabels
		{
			get
			{
				return this.textLabelsField;
			}
			set
			{
				this.textLabelsField = value;
			}
		}
	}
}

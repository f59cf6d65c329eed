/*
 * Describes one text label for a printed QR code: an id, a name, a label type and a flag about
 * including the name.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class QrPrintLabelText : object {
		private int idField;

		private string nameField;

		private QrPrintLabelTextTypeEnum typeField;

		/// <summary>
		/// Defaults to false, so unless it is set the flag reads as not including the name.
		/// </summary>
		private bool includeNameField;
		
		public int Id {
			get {
				return this.idField;
			}
			set {
				this.idField = value;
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
		
		public QrPrintLabelTextTypeEnum Type {
			get {
				return this.typeField;
			}
			set {
				this.typeField = value;
			}
		}
		
		public bool IncludeName {
			get {
				return this.includeNameField;
			}
			set {
				this.includeNameField = value;
			}
		}
	}
}

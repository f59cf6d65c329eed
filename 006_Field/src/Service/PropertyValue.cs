/*
 * Carries one named property value in several parallel forms: a stored string, a display string, a
 * date, a date-time and a list of selected strings, each a plain get/set property. Nothing keeps
 * these forms in agreement, so StoredValue and DisplayValue can differ and several typed values
 * can be set at once. The last four members are marked optional and stay null if never assigned.
 */
namespace Field.Service
{
	using System.Collections.Generic;
	using System.Reflection;

	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class PropertyValue : object {
		private int masterIDField;
		
		private string nameField;
		
		private string storedValueField;
		
		private string displayValueField;
		
		private SimpleDate dateValueField;
		
		private SimpleDateTime dateTimeValueField;

		/// <summary>
		/// Kept by reference. Null when not supplied, which is a different state from an empty
		/// list.
		/// </summary>
		private System.Collections.Generic.List<string> listSelectionValuesField;
		
		/// <summary>
		/// InstanceID is text, unlike the int MasterID.
		/// </summary>
		private string instanceIDField;
		
		public int MasterID {
			get {
				return this.masterIDField;
			}
			set {
				this.masterIDField = value;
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
		
		public string StoredValue {
			get {
				return this.storedValueField;
			}
			set {
				this.storedValueField = value;
			}
		}
		
		public string DisplayValue {
			get {
				return this.displayValueField;
			}
			set {
				this.displayValueField = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=false)]
		public SimpleDate DateValue {
			get {
				return this.dateValueField;
			}
			set {
				this.dateValueField = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=false)]
		public SimpleDateTime DateTimeValue {
			get {
				return this.dateTimeValueField;
			}
			set {
				this.dateTimeValueField = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=false)]
		public System.Collections.Generic.List<string> ListSelectionValues {
			get {
				return this.listSelectionValuesField;
			}
			set {
				this.listSelectionValuesField = value;
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute(IsRequired=false)]
		public string InstanceID {
			get {
				return this.instanceIDField;
			}
			set {
				this.instanceIDField = value;
			}
		}
	}
}

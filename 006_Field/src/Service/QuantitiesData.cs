/*
 * Pairs a building base id with a descriptor string and an optional render colour, as three plain
 * properties.
 */
namespace Field.Service
{
	using System;
	using System.Reflection;

	[System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = true, Exclude = true)]
	public class QuantitiesData : object {
		private int buildingBaseIDField;

		private string descriptorField;

		/// <summary>
		/// Nullable int: null means no colour was given. How an int maps to a colour is not defined
		/// in this class.
		/// </summary>
		private System.Nullable<int> renderColorField;
		
		public int BuildingBaseID {
			get {
				return this.buildingBaseIDField;
			}
			set {
				this.buildingBaseIDField = value;
			}
		}
		
		public string Descriptor {
			get {
				return this.descriptorField;
			}
			set {
				this.descriptorField = value;
			}
		}
		
		public System.Nullable<int> RenderColor {
			get {
				return this.renderColorField;
			}
			set {
				this.renderColorField = value;
			}
		}
	}
}

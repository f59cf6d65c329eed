using System;
using System.Collections.Generic;
using System.Linq;
using Common.Utilities;
using Common.ViewModels;

namespace Common.Controls.Form
{
	/// <summary>
	/// A row that picks one of <see cref="Items"/>; the value is the picked item's value.
	/// </summary>
	public class EnumFormEntry : FormEntry<object>
	{
		public List<EnumDataItem> Items { get; set; } = new List<EnumDataItem>();

		/// <summary>
		/// Told of the item that matches a new value (null when none does).
		/// </summary>
		public Action<EnumDataItem> SelectedItemChanged { get; set; }

		/// <summary>
		/// The item whose value is the entry's value, or null.
		/// </summary>
		public EnumDataItem SelectedItem
		{
			get { return Items?.FirstOrDefault(x => Equals(x.Value, Value)); }
		}

		public EnumFormEntry()
		{
		}

		public EnumFormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, propertyName, visiblePropertyName)
		{
		}

		protected override void OnValueChanged(object value)
		{
			base.OnValueChanged(value);
			SelectedItemChanged?.Invoke(SelectedItem);
		}
	}
}

using System;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	/// <summary>
	/// One row of a <see cref="FormView"/>: a label, an accessory, whether it shows and whether it is
	/// required. The platform views read these members; the typed value lives in
	/// <see cref="FormEntry{T}"/>.
	/// </summary>
	public abstract class FormEntry : BindableObject
	{
		/// <summary>
		/// Text colour of a row that shows its placeholder instead of a value.
		/// </summary>
		public static Color PlaceHolderColor = CalbedexColors.PlaceHolder;

		/// <summary>
		/// Attached to the cell that <see cref="GetCell"/> returns, so the platform can draw the accessory.
		/// </summary>
		public static readonly BindableProperty CellAccessoryProperty =
			BindableProperty.CreateAttached("CellAccessory", typeof(AccessoryType), typeof(FormEntry), AccessoryType.None);

		public static readonly BindableProperty VisibleProperty =
			BindableProperty.Create(nameof(Visible), typeof(bool), typeof(FormEntry), true,
				propertyChanged: (b, o, n) => ((FormEntry)b).VisibleChanged?.Invoke(b, (bool)n));

		public static readonly BindableProperty IsRequiredProperty =
			BindableProperty.Create(nameof(IsRequired), typeof(bool), typeof(FormEntry), false,
				propertyChanged: (b, o, n) => ((FormEntry)b).IsRequiredChanged?.Invoke(b, (bool)n));

		public event EventHandler<bool> VisibleChanged;
		public event EventHandler<bool> IsRequiredChanged;

		/// <summary>
		/// Identifies the entry inside its form; a new guid unless the caller names it.
		/// </summary>
		public string UID { get; set; } = Guid.NewGuid().ToString();

		/// <summary>
		/// Whatever the caller wants back from the entry in its handlers.
		/// </summary>
		public object DataObject { get; set; }

		public string Label { get; set; }
		public string Placeholder { get; set; }
		public bool IsReadOnly { get; set; }
		public AccessoryType CellAccessory { get; set; } = AccessoryType.None;

		public bool Visible
		{
			get { return (bool)GetValue(VisibleProperty); }
			set { SetValue(VisibleProperty, value); }
		}

		public bool IsRequired
		{
			get { return (bool)GetValue(IsRequiredProperty); }
			set { SetValue(IsRequiredProperty, value); }
		}

		/// <summary>
		/// The label, marked with an asterisk while the entry is required.
		/// </summary>
		public string LabelWithRequiredText
		{
			get { return IsRequired ? $"{Label} *" : Label; }
		}

		/// <summary>
		/// What an empty row shows: the placeholder (or else the label), marked while required.
		/// </summary>
		public string PlaceHolderWithRequiredText
		{
			get
			{
				var text = string.IsNullOrEmpty(Placeholder) ? Label : Placeholder;
				return IsRequired ? $"{text} ({L.T("Required")})" : text;
			}
		}

		protected FormEntry()
		{
		}

		/// <summary>
		/// Binds <see cref="Visible"/> to a bool property of the view model when one is named.
		/// </summary>
		protected FormEntry(BindableViewModel bindingContext, string visiblePropertyName)
		{
			BindingContext = bindingContext;
			if (!string.IsNullOrEmpty(visiblePropertyName))
			{
				SetBinding(VisibleProperty, new Binding(visiblePropertyName, BindingMode.OneWay));
			}
		}

		/// <summary>
		/// Whether the entry holds a value; a required entry without one fails
		/// <see cref="IsValid"/>.
		/// </summary>
		public abstract bool HasValue { get; }

		/// <summary>
		/// A hidden entry is always valid; a visible one is valid unless it is required and empty.
		/// </summary>
		public virtual bool IsValid()
		{
			return !Visible || !IsRequired || HasValue;
		}

		/// <summary>
		/// The cell that shows this entry where a form is drawn from cells.
		/// </summary>
		public virtual Cell GetCell()
		{
			var cell = new TextCell { Text = Label };
			SetAccessoryType(cell);
			return cell;
		}

		protected void SetAccessoryType(Cell cell)
		{
			cell?.SetValue(CellAccessoryProperty, CellAccessory);
		}
	}
}

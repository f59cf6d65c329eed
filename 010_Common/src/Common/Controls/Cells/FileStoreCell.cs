/*
 * Describes one file-store row for the platform side. Bindable properties carry the icon and its
 * tint, the texts and the text colour, flags for the drawing, drop-down and status icons, and an
 * offline busy state. The cell lays nothing out itself. Its only logic is InvokeMoreButtonClicked,
 * which the platform row calls so that MoreButtonClicked reaches shared handlers along with the
 * row's item.
 */
using System;
using Xamarin.Forms;

namespace Common.Controls.Cells
{
	/// <summary>
	/// A file or folder row of the file store: icon, name, description and detail, whether it has a
	/// drawing, its offline state, and a drop-down (more) button.
	/// </summary>
	public class FileStoreCell : Cell
	{
		public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string), typeof(FileStoreCell), null);
		/// <summary>
		/// The tint defaults to transparent and the text colour to black; these values apply to a
		/// row that binds neither.
		/// </summary>
		public static readonly BindableProperty IconTintColorProperty = BindableProperty.Create(nameof(IconTintColor), typeof(Color), typeof(FileStoreCell), Color.Transparent);
		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(FileStoreCell), null);
		public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(FileStoreCell), Color.Black);
		public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description), typeof(string), typeof(FileStoreCell), null);
		public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(string), typeof(FileStoreCell), null);
		/// <summary>
		/// All display flags default to false, so a row that binds none of them leaves each one
		/// off.
		/// </summary>
		public static readonly BindableProperty ShowDrawingProperty = BindableProperty.Create(nameof(ShowDrawing), typeof(bool), typeof(FileStoreCell), false);
		public static readonly BindableProperty ShowDropDownProperty = BindableProperty.Create(nameof(ShowDropDown), typeof(bool), typeof(FileStoreCell), false);
		public static readonly BindableProperty OfflineStatusIconProperty = BindableProperty.Create(nameof(OfflineStatusIcon), typeof(string), typeof(FileStoreCell), null);
		public static readonly BindableProperty OfflineIsBusyProperty = BindableProperty.Create(nameof(OfflineIsBusy), typeof(bool), typeof(FileStoreCell), false);
		public static readonly BindableProperty ShowStatusIconProperty = BindableProperty.Create(nameof(ShowStatusIcon), typeof(bool), typeof(FileStoreCell), false);

		/// <summary>
		/// The drop-down button was tapped; the sender is the cell, the second argument its binding
		/// context, the row.
		/// </summary>
		public event EventHandler<object> MoreButtonClicked;

		public string Icon { get { return (string)GetValue(IconProperty); } set { SetValue(IconProperty, value); } }
		public Color IconTintColor { get { return (Color)GetValue(IconTintColorProperty); } set { SetValue(IconTintColorProperty, value); } }
		public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
		public Color TextColor { get { return (Color)GetValue(TextColorProperty); } set { SetValue(TextColorProperty, value); } }
		public string Description { get { return (string)GetValue(DescriptionProperty); } set { SetValue(DescriptionProperty, value); } }
		public string Detail { get { return (string)GetValue(DetailProperty); } set { SetValue(DetailProperty, value); } }
		public bool ShowDrawing { get { return (bool)GetValue(ShowDrawingProperty); } set { SetValue(ShowDrawingProperty, value); } }
		public bool ShowDropDown { get { return (bool)GetValue(ShowDropDownProperty); } set { SetValue(ShowDropDownProperty, value); } }
		public string OfflineStatusIcon { get { return (string)GetValue(OfflineStatusIconProperty); } set { SetValue(OfflineStatusIconProperty, value); } }
		public bool OfflineIsBusy { get { return (bool)GetValue(OfflineIsBusyProperty); } set { SetValue(OfflineIsBusyProperty, value); } }
		public bool ShowStatusIcon { get { return (bool)GetValue(ShowStatusIconProperty); } set { SetValue(ShowStatusIconProperty, value); } }

		/// <summary>
		/// Called by the platform row; the row's binding context travels as the cell's.
		/// </summary>
		public void InvokeMoreButtonClicked(object bindingContext)
		{
			// Adopts the row's object first, so handlers get the same item through both the
			// argument and the cell's BindingContext. The comparison is by reference. A null
			// argument keeps the current context, and the same object skips the assignment and the
			// binding updates it would cause.
			if (bindingContext != null && BindingContext != bindingContext)
				BindingContext = bindingContext;
			// The event is raised even when no context is known, in which case handlers receive
			// null.
			MoreButtonClicked?.Invoke(this, BindingContext);
		}
	}
}

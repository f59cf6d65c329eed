using System;
using System.Collections.Generic;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	/// <summary>
	/// A titled group of entries in a <see cref="FormView"/>. A section that is hidden, or whose
	/// entries are all hidden, is not drawn.
	/// </summary>
	public class FormSection : BindableObject
	{
		public static readonly BindableProperty VisibleProperty =
			BindableProperty.Create(nameof(Visible), typeof(bool), typeof(FormSection), true,
				propertyChanged: (b, o, n) => ((FormSection)b).VisibleChanged?.Invoke(b, (bool)n));

		public event EventHandler<bool> VisibleChanged;

		public string UID { get; set; } = Guid.NewGuid().ToString();
		public string Title { get; set; }
		public List<FormEntry> Children { get; set; } = new List<FormEntry>();

		public bool Visible
		{
			get { return (bool)GetValue(VisibleProperty); }
			set { SetValue(VisibleProperty, value); }
		}

		public FormSection()
		{
		}

		/// <summary>
		/// Binds <see cref="Visible"/> to a bool property of the view model.
		/// </summary>
		public FormSection(BindableViewModel bindingContext, string visiblePropertyName)
		{
			BindingContext = bindingContext;
			if (!string.IsNullOrEmpty(visiblePropertyName))
			{
				SetBinding(VisibleProperty, new Binding(visiblePropertyName, BindingMode.OneWay));
			}
		}
	}
}

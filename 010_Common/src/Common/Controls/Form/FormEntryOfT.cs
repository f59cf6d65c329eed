using System;
using System.Collections;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	/// <summary>
	/// A form entry whose value is of type <typeparamref name="T"/>. Made with a view model and a
	/// property name, the value is bound two-way to that property, so the view model sees what the
	/// user enters and the row shows what the view model sets.
	/// </summary>
	public class FormEntry<T> : FormEntry
	{
		public static readonly BindableProperty ValueProperty =
			BindableProperty.Create(nameof(Value), typeof(T), typeof(FormEntry<T>), default(T), BindingMode.TwoWay,
				propertyChanged: (b, o, n) => ((FormEntry<T>)b).OnValueChanged((T)n));

		public event EventHandler<T> ValueChanged;

		public T Value
		{
			get { return (T)GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		public FormEntry()
		{
		}

		public FormEntry(BindableViewModel bindingContext, string propertyName, string visiblePropertyName = null)
			: base(bindingContext, visiblePropertyName)
		{
			if (!string.IsNullOrEmpty(propertyName))
			{
				SetBinding(ValueProperty, new Binding(propertyName, BindingMode.TwoWay));
			}
		}

		protected virtual void OnValueChanged(T value)
		{
			ValueChanged?.Invoke(this, value);
		}

		public override bool HasValue
		{
			get
			{
				object value = Value;
				switch (value)
				{
					case null:
						return false;
					case string text:
						return !string.IsNullOrWhiteSpace(text);
					case FormattedString formatted:
						return formatted.Spans.Count > 0 && !string.IsNullOrWhiteSpace(formatted.ToString());
					case ICollection collection:
						return collection.Count > 0;
					default:
						return true;
				}
			}
		}
	}
}

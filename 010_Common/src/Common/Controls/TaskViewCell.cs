/*
 * Holds the values of one task row as bindable properties; the class builds no views itself. The
 * more button is reported through MoreButtonClicked. That event is raised from outside through
 * InvokeMoreButtonClicked, which sends the given context or, when none is given, the cell's own
 * binding context.
 */
using System;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A task row: coloured status circle, title and detail, body text, deadline, labels in the
	/// corners, a thumbnail and a more button.
	/// </summary>
	public class TaskViewCell : Cell
	{
		/// <summary>
		/// Plain properties with no change callbacks. The defaults are a black title, a default
		/// task color and a visible more button.
		/// </summary>
		public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TaskViewCell), null);
		public static readonly BindableProperty TitleColorProperty = BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(TaskViewCell), Color.Black);
		public static readonly BindableProperty DetailProperty = BindableProperty.Create(nameof(Detail), typeof(string), typeof(TaskViewCell), null);
		public static readonly BindableProperty BodyTextProperty = BindableProperty.Create(nameof(BodyText), typeof(string), typeof(TaskViewCell), null);
		public static readonly BindableProperty DeadlineTextProperty = BindableProperty.Create(nameof(DeadlineText), typeof(string), typeof(TaskViewCell), null);
		public static readonly BindableProperty TaskColorProperty = BindableProperty.Create(nameof(TaskColor), typeof(Color), typeof(TaskViewCell), Color.Default);
		public static readonly BindableProperty TopRightLabelProperty = BindableProperty.Create(nameof(TopRightLabel), typeof(string), typeof(TaskViewCell), null);
		public static readonly BindableProperty BottomLeftLabelProperty = BindableProperty.Create(nameof(BottomLeftLabel), typeof(string), typeof(TaskViewCell), null);
		public static readonly BindableProperty ThumbnailUrlProperty = BindableProperty.Create(nameof(ThumbnailUrl), typeof(string), typeof(TaskViewCell), null);
		public static readonly BindableProperty ShowMoreButtonProperty = BindableProperty.Create(nameof(ShowMoreButton), typeof(bool), typeof(TaskViewCell), true);

		/// <summary>
		/// The more button was tapped; the second argument is the row's binding context.
		/// </summary>
		public event EventHandler<object> MoreButtonClicked;

		public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value); } }
		public Color TitleColor { get { return (Color)GetValue(TitleColorProperty); } set { SetValue(TitleColorProperty, value); } }
		public string Detail { get { return (string)GetValue(DetailProperty); } set { SetValue(DetailProperty, value); } }
		public string BodyText { get { return (string)GetValue(BodyTextProperty); } set { SetValue(BodyTextProperty, value); } }
		public string DeadlineText { get { return (string)GetValue(DeadlineTextProperty); } set { SetValue(DeadlineTextProperty, value); } }
		public Color TaskColor { get { return (Color)GetValue(TaskColorProperty); } set { SetValue(TaskColorProperty, value); } }
		public string TopRightLabel { get { return (string)GetValue(TopRightLabelProperty); } set { SetValue(TopRightLabelProperty, value); } }
		public string BottomLeftLabel { get { return (string)GetValue(BottomLeftLabelProperty); } set { SetValue(BottomLeftLabelProperty, value); } }
		public string ThumbnailUrl { get { return (string)GetValue(ThumbnailUrlProperty); } set { SetValue(ThumbnailUrlProperty, value); } }
		public bool ShowMoreButton { get { return (bool)GetValue(ShowMoreButtonProperty); } set { SetValue(ShowMoreButtonProperty, value); } }

		/// <summary>
		/// Whether the cell has a row to show (its binding context is set).
		/// </summary>
		public bool IsValid()
		{
			// Only the binding context is checked, not any of the property values.
			return BindingContext != null;
		}

		public void InvokeMoreButtonClicked(object bindingContext)
		{
			// A null argument falls back to BindingContext, so callers that do not have the row
			// can pass null. The event still carries null while the cell is unbound.
			MoreButtonClicked?.Invoke(this, bindingContext ?? BindingContext);
		}
	}
}

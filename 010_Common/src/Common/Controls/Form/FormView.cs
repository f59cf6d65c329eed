using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Common.Controls.Form
{
	/// <summary>
	/// A form made of <see cref="FormSection"/>s of <see cref="FormEntry"/>s. The platform view draws
	/// <see cref="Items"/> and draws them again on <see cref="ItemsUpdated"/>, which is raised when the
	/// items are set, when <see cref="NotifyItemsChanged"/> is called, and when a section or entry
	/// turns visible or hidden (while <see cref="IsVisibleChangedHandlerEnabled"/>).
	/// </summary>
	public class FormView : View
	{
		/// <summary>
		/// Whether the section cards cast a shadow; set once for the whole app.
		/// </summary>
		public static bool HasShadow = true;

		public class ScrollToEvent : EventArgs
		{
			public int SectionIndex { get; set; }
			public int EntryIndex { get; set; }
			public bool Animated { get; set; }
		}

		public static readonly BindableProperty HasMarginProperty =
			BindableProperty.Create(nameof(HasMargin), typeof(bool), typeof(FormView), true);

		public static readonly BindableProperty HasFabProperty =
			BindableProperty.Create(nameof(HasFab), typeof(bool), typeof(FormView), false);

		public static readonly BindableProperty IntentProperty =
			BindableProperty.Create(nameof(Intent), typeof(TableIntent), typeof(FormView), TableIntent.Form);

		public static readonly BindableProperty HasUnevenRowsProperty =
			BindableProperty.Create(nameof(HasUnevenRows), typeof(bool), typeof(FormView), true);

		public static readonly BindableProperty HeaderProperty =
			BindableProperty.Create(nameof(Header), typeof(object), typeof(FormView), null);

		public static readonly BindableProperty FooterProperty =
			BindableProperty.Create(nameof(Footer), typeof(object), typeof(FormView), null);

		public static readonly BindableProperty HeaderTemplateProperty =
			BindableProperty.Create(nameof(HeaderTemplate), typeof(DataTemplate), typeof(FormView), null);

		public static readonly BindableProperty FooterTemplateProperty =
			BindableProperty.Create(nameof(FooterTemplate), typeof(DataTemplate), typeof(FormView), null);

		public event EventHandler ItemsUpdated;
		public event EventHandler<ScrollToEvent> ScrollToRequested;

		IEnumerable<FormSection> _Items = new List<FormSection>();

		/// <summary>
		/// When false, entries and sections that turn visible or hidden don't redraw the form; the
		/// caller then calls <see cref="NotifyItemsChanged"/> once.
		/// </summary>
		public bool IsVisibleChangedHandlerEnabled { get; set; } = true;

		public bool HasMargin
		{
			get { return (bool)GetValue(HasMarginProperty); }
			set { SetValue(HasMarginProperty, value); }
		}

		public bool HasFab
		{
			get { return (bool)GetValue(HasFabProperty); }
			set { SetValue(HasFabProperty, value); }
		}

		public TableIntent Intent
		{
			get { return (TableIntent)GetValue(IntentProperty); }
			set { SetValue(IntentProperty, value); }
		}

		public bool HasUnevenRows
		{
			get { return (bool)GetValue(HasUnevenRowsProperty); }
			set { SetValue(HasUnevenRowsProperty, value); }
		}

		public object Header
		{
			get { return GetValue(HeaderProperty); }
			set { SetValue(HeaderProperty, value); }
		}

		public object Footer
		{
			get { return GetValue(FooterProperty); }
			set { SetValue(FooterProperty, value); }
		}

		public DataTemplate HeaderTemplate
		{
			get { return (DataTemplate)GetValue(HeaderTemplateProperty); }
			set { SetValue(HeaderTemplateProperty, value); }
		}

		public DataTemplate FooterTemplate
		{
			get { return (DataTemplate)GetValue(FooterTemplateProperty); }
			set { SetValue(FooterTemplateProperty, value); }
		}

		public IEnumerable<FormSection> Items
		{
			get { return _Items; }
			set
			{
				Detach(_Items);
				_Items = value?.ToList() ?? new List<FormSection>();
				Attach(_Items);
				OnPropertyChanged();
				NotifyItemsChanged();
			}
		}

		/// <summary>
		/// Every entry of every section, in order.
		/// </summary>
		public List<FormEntry> AllEntries
		{
			get { return Items.SelectMany(section => section.Children ?? new List<FormEntry>()).ToList(); }
		}

		/// <summary>
		/// The visible entries of the visible sections that are required and hold no value.
		/// </summary>
		public List<FormEntry> InvalidEntries
		{
			get { return Items.Where(section => section.Visible).SelectMany(section => section.Children ?? new List<FormEntry>()).Where(entry => !entry.IsValid()).ToList(); }
		}

		public bool IsValid
		{
			get { return InvalidEntries.Count == 0; }
		}

		public void NotifyItemsChanged()
		{
			ItemsUpdated?.Invoke(this, EventArgs.Empty);
		}

		public FormSection GetSection(string sectionUID)
		{
			return Items.FirstOrDefault(section => section.UID == sectionUID);
		}

		/// <summary>
		/// Adds the entry at the end of the section (or at <paramref name="index"/>). The form is
		/// redrawn by the caller's <see cref="NotifyItemsChanged"/>.
		/// </summary>
		public void AddEntry(string sectionUID, FormEntry entry, int? index = null)
		{
			AddEntries(sectionUID, new[] { entry }, index);
		}

		public void AddEntries(string sectionUID, IEnumerable<FormEntry> entries, int? index = null)
		{
			var section = GetSection(sectionUID);
			if (section == null || entries == null)
				return;

			if (section.Children == null)
				section.Children = new List<FormEntry>();

			var list = entries.ToList();
			if (index.HasValue && index.Value >= 0 && index.Value <= section.Children.Count)
				section.Children.InsertRange(index.Value, list);
			else
				section.Children.AddRange(list);

			list.ForEach(AttachEntry);
		}

		/// <summary>
		/// Removes the entry with this UID from whichever section holds it; with
		/// <paramref name="notify"/> the form is redrawn at once.
		/// </summary>
		public bool RemoveEntry(string entryUID, bool notify = true)
		{
			foreach (var section in Items)
			{
				var entry = section.Children?.FirstOrDefault(x => x.UID == entryUID);
				if (entry != null)
				{
					DetachEntry(entry);
					section.Children.Remove(entry);
					if (notify)
						NotifyItemsChanged();
					return true;
				}
			}
			return false;
		}

		public void ClearSectionEntries(string sectionUID)
		{
			var section = GetSection(sectionUID);
			if (section?.Children == null)
				return;

			section.Children.ForEach(DetachEntry);
			section.Children.Clear();
		}

		/// <summary>
		/// Asks the platform view to scroll to the entry. The indexes count only what is drawn:
		/// visible sections with a visible entry, and their visible entries.
		/// </summary>
		public bool ScrollToEntry(string entryUID, bool animated)
		{
			var sectionIndex = 0;
			foreach (var section in Items.Where(s => s.Visible && (s.Children?.Any(e => e.Visible) ?? false)))
			{
				var entryIndex = section.Children.Where(e => e.Visible).ToList().FindIndex(e => e.UID == entryUID);
				if (entryIndex >= 0)
				{
					ScrollToRequested?.Invoke(this, new ScrollToEvent { SectionIndex = sectionIndex, EntryIndex = entryIndex, Animated = animated });
					return true;
				}
				sectionIndex++;
			}
			return false;
		}

		void Attach(IEnumerable<FormSection> sections)
		{
			foreach (var section in sections)
			{
				section.VisibleChanged += Item_VisibleChanged;
				section.Children?.ForEach(AttachEntry);
			}
		}

		void Detach(IEnumerable<FormSection> sections)
		{
			foreach (var section in sections)
			{
				section.VisibleChanged -= Item_VisibleChanged;
				section.Children?.ForEach(DetachEntry);
			}
		}

		void AttachEntry(FormEntry entry)
		{
			entry.VisibleChanged -= Item_VisibleChanged;
			entry.VisibleChanged += Item_VisibleChanged;
		}

		void DetachEntry(FormEntry entry)
		{
			entry.VisibleChanged -= Item_VisibleChanged;
		}

		void Item_VisibleChanged(object sender, bool visible)
		{
			if (IsVisibleChangedHandlerEnabled)
				NotifyItemsChanged();
		}
	}
}

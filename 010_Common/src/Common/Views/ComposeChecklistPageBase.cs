using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.Extensions;
using Common.Models;
using Common.Models.Checklist;
using Common.Utilities;
using Common.Views.Popups;
using Xamarin.Forms;

namespace Common.Views
{
	/// <summary>
	/// The page a checklist is filled in on. Once the view model has the template and the
	/// checklist, the page builds a form (GetEditItems): one entry per shown template item, whose
	/// values go back to the checklist through the view model. Conditional items show only while
	/// their condition is met (UpdateVisibleItems). Tapping an item opens its item page (comments,
	/// photos, tasks); apps add their own entries and reactions by overriding.
	/// </summary>
	public abstract class ComposeChecklistPageBase : ExtendedContentPage
	{
		public ComposeChecklistViewModelBase ViewModel { get; }

		/// <summary>
		/// Takes and picks the photos of the checklist items.
		/// </summary>
		protected abstract PhotoManagerBase PhotoManager { get; set; }

		/// <summary>
		/// The form the checklist is shown in.
		/// </summary>
		protected FormView EditView { get; }

		/// <summary>
		/// The template item and value behind each entry, by the entry's UID.
		/// </summary>
		protected Dictionary<string, ChecklistDisplayItem> EntryTemplateDictionary { get; } = new Dictionary<string, ChecklistDisplayItem>();

		/// <summary>
		/// The section the checklist items are in.
		/// </summary>
		protected string MainSectionUID { get; set; }

		/// <summary>
		/// The entry to scroll to when the form is shown (and by ScrollToEntry).
		/// </summary>
		protected string ScrollToEntryUID { get; set; }

		/// <summary>
		/// Whether the form scrolls to ScrollToEntryUID by itself when it is shown.
		/// </summary>
		protected bool AutoScrollToEntry { get; set; }

		protected bool Recovered { get; }

		bool _formBuilt;

		protected ComposeChecklistPageBase(ComposeChecklistViewModelBase viewModel, bool recovered = false)
		{
			ViewModel = viewModel;
			Recovered = recovered;
			this.SetViewModel(viewModel);
			this.SetBinding(TitleProperty, nameof(ComposeChecklistViewModelBase.PageTitle));

			EditView = new FormView();
			var grid = new Grid();
			grid.Children.Add(EditView);
			grid.Children.Add(SelectItemPage.CreateStatusView());
			Content = grid;

			viewModel.PropertyChanged += ViewModel_PropertyChanged;
			if (viewModel.IsReady)
			{
				BuildForm();
			}
			SetupToolbarItems();
		}

		void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ComposeChecklistViewModelBase.IsReady) && ViewModel.IsReady)
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					BuildForm();
					SetupToolbarItems();
				});
			}
		}

		/// <summary>
		/// Builds the form from the template and the checklist (once the view model is ready).
		/// </summary>
		void BuildForm()
		{
			EntryTemplateDictionary.Clear();
			EditView.Items = GetEditItems();
			_formBuilt = true;
			if (AutoScrollToEntry)
			{
				ScrollToEntry(false);
			}
		}

		#region Form

		/// <summary>
		/// The sections of the form: by default one section with the header and body items.
		/// </summary>
		protected virtual List<FormSection> GetEditItems()
		{
			var section = new FormSection { Title = "" };
			MainSectionUID = section.UID;
			var (header, body) = ViewModel.Template.GetItems();
			var bodyEntries = GetBodyEntries(body);
			section.Children.AddRange(GetHeaderEntries(header));
			section.Children.AddRange(bodyEntries);
			return new List<FormSection> { section };
		}

		/// <summary>
		/// The entries of the header items (shown above the checklist items).
		/// </summary>
		protected List<FormEntry> GetHeaderEntries(List<ChecklistTemplateItemBase> items, bool applyVisibility = true)
		{
			return GetEntries(items, applyVisibility);
		}

		/// <summary>
		/// The entries of the checklist items, their conditional and dynamic children included.
		/// With applyVisibility, conditional items whose condition is not met are hidden.
		/// </summary>
		protected List<FormEntry> GetBodyEntries(List<ChecklistTemplateItemBase> items, bool applyVisibility = true)
		{
			return GetEntries(items, applyVisibility);
		}

		List<FormEntry> GetEntries(List<ChecklistTemplateItemBase> items, bool applyVisibility)
		{
			var entries = new List<FormEntry>();
			foreach (var templateItem in items ?? new List<ChecklistTemplateItemBase>())
			{
				AddEntries(entries, templateItem, null);
			}
			if (applyVisibility)
			{
				ShowVisibleItemsOnly(entries);
			}
			return entries;
		}

		void AddEntries(List<FormEntry> entries, ChecklistTemplateItemBase templateItem, string dynamicInstanceID)
		{
			var checklistItem = ViewModel.ChecklistManager.GetValueItem(templateItem, ViewModel.Checklist, dynamicInstanceID);
			if (checklistItem != null && checklistItem.IsDeletedDynamicInstance)
			{
				return;
			}
			var entry = GetChecklistFormEntry(templateItem, checklistItem);
			if (entry != null)
			{
				EntryTemplateDictionary[entry.UID] = new ChecklistDisplayItem(templateItem, checklistItem);
				entries.Add(entry);
			}
			foreach (var child in templateItem.Children ?? new List<ChecklistTemplateItemBase>())
			{
				AddEntries(entries, child, dynamicInstanceID);
			}
		}

		/// <summary>
		/// The entry of one template item and its value.
		/// </summary>
		protected virtual FormEntry GetChecklistFormEntry(ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
		{
			switch (templateItem.ValueType)
			{
				case TemplateValueType.Heading:
				case TemplateValueType.Subheading:
				case TemplateValueType.Dynamic:
					return new HeadingEntry
					{
						Value = templateItem.Name,
						IsSubHeading = templateItem.ValueType == TemplateValueType.Subheading,
					};
			}

			var data = new RegistrationItemData
			{
				Type = RegistrationItemData.TypeOf(templateItem.ValueType),
				Value = ViewModel.ChecklistManager.GetDisplayValue(templateItem, checklistItem, false),
				DateValue = checklistItem?.DateTimeValue ?? checklistItem?.DateValue,
				AddSubtractButtons = templateItem.AddSubtractButtons,
				CanNavigate = true,
				ShowQuickActions = ViewModel.CanShowQuickActions(templateItem, checklistItem),
				HasComment = !string.IsNullOrEmpty(checklistItem?.Comment),
				HasPhoto = checklistItem != null && ViewModel.ChecklistManager.HasAnyChecklistPhotos(templateItem.Key, checklistItem.DynamicInstanceID),
				HasDocumentAttachment = checklistItem != null && ViewModel.ChecklistManager.HasAnyAttachedDocuments(templateItem.Key, checklistItem.DynamicInstanceID),
				HasHelpTextOrDocument = !string.IsNullOrEmpty(templateItem.Description) || templateItem.DescriptionFiles?.Any() == true,
			};
			if (templateItem.ValueType == TemplateValueType.RGY || templateItem.ValueType == TemplateValueType.RG)
			{
				data.ListOptions = ViewModel.ChecklistManager.GetSegmentedControlOptions(templateItem);
			}
			if (templateItem.ValueType == TemplateValueType.SafetyCount)
			{
				data.CounterValue = checklistItem?.SafetyCountValue ?? new RedGreenCounterValue(0, 0);
			}

			var entry = new RegistrationItemFormEntry
			{
				Label = templateItem.Name,
				Value = data,
				IsRequired = ViewModel.GetIsRequired(templateItem),
				IsImageRequired = templateItem.ImageIsRequired,
				IsReadOnly = !ViewModel.ChecklistManager.CanEditItem(templateItem),
			};
			entry.Clicked = () => OpenChecklistItemPage(templateItem, checklistItem);
			entry.InfoClicked = () => OpenChecklistItemPage(templateItem, checklistItem);
			entry.TextValueChanged = text =>
			{
				ViewModel.UpdateItem(checklistItem, text?.NewTextValue);
				if (text?.TextIsCompleted == true)
				{
					UpdateVisibility();
				}
			};
			entry.DateChanged = date =>
			{
				if (checklistItem != null)
				{
					if (templateItem.ValueType == TemplateValueType.DateTime)
						checklistItem.DateTimeValue = date;
					else
						checklistItem.DateValue = date?.Date;
				}
				ViewModel.UpdateItem(checklistItem, date?.ToString("o", CultureInfo.InvariantCulture));
			};
			entry.SegmentedControlValueChanged = option => ChecklistItem_SegmentedValueChanged(entry, templateItem, checklistItem, option);
			entry.RedGreenCounterValueChanged = counter => ChecklistItem_CounterValueChanged(entry, counter, templateItem, checklistItem);
			entry.ListButtonClicked = () => ShowList(entry, templateItem, checklistItem);
			entry.QuickAddActionClicked = () => ShowQuickActions(templateItem, checklistItem);
			return entry;
		}

		/// <summary>
		/// An empty row between groups of entries.
		/// </summary>
		protected FormEntry GetSectionSpacer()
		{
			return new HeadingEntry { Value = "", TopPadding = 10, BottomPadding = 0 };
		}

		/// <summary>
		/// Hides the entries whose conditional item isn't met; see UpdateVisibleItems.
		/// </summary>
		protected void ShowVisibleItemsOnly(List<FormEntry> entries)
		{
			UpdateVisibleItems(entries);
		}

		/// <summary>
		/// Shows the entries of the items the checklist shows now (conditions met, dynamic copies not
		/// deleted) and hides the others; true when any entry changed.
		/// </summary>
		protected virtual bool UpdateVisibleItems(List<FormEntry> entries)
		{
			var visible = ViewModel.ChecklistManager.GetVisibleItems();
			var changed = false;
			foreach (var entry in entries)
			{
				if (!EntryTemplateDictionary.TryGetValue(entry.UID, out var item))
				{
					continue;
				}
				var show = visible.Any(v => v.TemplateItem == item.TemplateItem
					&& (v.ChecklistItem?.DynamicInstanceID ?? "") == (item.ChecklistItem?.DynamicInstanceID ?? ""));
				if (entry.Visible != show)
				{
					entry.Visible = show;
					changed = true;
				}
			}
			return changed;
		}

		/// <summary>
		/// Shows or hides the conditional entries after a value changed.
		/// </summary>
		void UpdateVisibility()
		{
			if (!_formBuilt)
			{
				return;
			}
			var entries = EditView.GetSection(MainSectionUID)?.Children ?? EditView.AllEntries;
			if (UpdateVisibleItems(entries))
			{
				EditView.NotifyItemsChanged();
			}
		}

		/// <summary>
		/// Shows an entry's value again after its item changed (e.g. after its item page was closed).
		/// </summary>
		protected virtual void UpdateItem(FormEntry item, out bool valuesHaveChanged)
		{
			valuesHaveChanged = false;
			if (item is RegistrationItemFormEntry entry && EntryTemplateDictionary.TryGetValue(entry.UID, out var displayItem))
			{
				var value = ViewModel.ChecklistManager.GetDisplayValue(displayItem.TemplateItem, displayItem.ChecklistItem, false);
				if (entry.Value?.Value != value)
				{
					entry.UpdateDisplayValue(value);
					valuesHaveChanged = true;
				}
			}
		}

		void UpdateItems()
		{
			var changed = false;
			foreach (var entry in EditView.AllEntries)
			{
				UpdateItem(entry, out var entryChanged);
				changed |= entryChanged;
			}
			var entries = EditView.GetSection(MainSectionUID)?.Children ?? EditView.AllEntries;
			if (UpdateVisibleItems(entries) || changed)
			{
				EditView.NotifyItemsChanged();
			}
		}

		/// <summary>
		/// Scrolls to ScrollToEntryUID.
		/// </summary>
		protected void ScrollToEntry(bool animated)
		{
			if (!string.IsNullOrEmpty(ScrollToEntryUID))
			{
				EditView.ScrollToEntry(ScrollToEntryUID, animated);
			}
		}

		#endregion

		#region Item reactions

		/// <summary>
		/// A colour (or other segmented) answer was chosen.
		/// </summary>
		protected virtual void ChecklistItem_SegmentedValueChanged(RegistrationItemFormEntry entry, ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem, SegmentedControlOption selectedOption)
		{
			ViewModel.UpdateItem(checklistItem, selectedOption?.Data);
			UpdateVisibility();
		}

		/// <summary>
		/// Values were picked from an item's list.
		/// </summary>
		protected virtual void List_ItemsSelected(RegistrationItemFormEntry entry, List<ListItem> items, ChecklistItemBase checklistItem, ChecklistTemplateItemBase templateItem)
		{
			var keys = items?.Select(i => i.MatchName).ToList() ?? new List<string>();
			if (checklistItem != null)
			{
				checklistItem.ListSelectionValues = keys;
			}
			ViewModel.UpdateItem(checklistItem, keys.FirstOrDefault());
			entry.UpdateDisplayValue(ViewModel.ChecklistManager.GetDisplayValue(templateItem, checklistItem, false));
			UpdateVisibility();
		}

		/// <summary>
		/// The red/green counts of a safety count item changed.
		/// </summary>
		protected virtual void ChecklistItem_CounterValueChanged(RegistrationItemFormEntry entry, RedGreenCounterValue counterValues, ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
		{
			if (checklistItem != null)
			{
				checklistItem.SafetyCountValue = counterValues;
			}
			ViewModel.UpdateItem(checklistItem, counterValues == null ? null : $"{counterValues.RedCountValue};{counterValues.GreenCountValue}");
		}

		void ShowList(RegistrationItemFormEntry entry, ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
		{
			var selected = new HashSet<string>(checklistItem?.ListSelectionValues ?? new List<string>());
			if (!string.IsNullOrEmpty(checklistItem?.Value))
			{
				selected.Add(checklistItem.Value);
			}
			var items = (templateItem.ListItems ?? new List<KeyValue>())
				.Select(kv => new ListItem { Name = kv.Value, MatchName = kv.Key, Checked = selected.Contains(kv.Key) })
				.ToList();
			var page = new SelectItemPopupPage(templateItem.Name, items, new SelectItemPopupPage.Configuration
			{
				MultiSelect = templateItem.IsMultiSelect(),
				OrderBy = ViewModels.SortType.GivenOrder,
				ShowClearButton = !templateItem.IsRequired,
			});

			void OnItemsSelected(object sender, List<ListItem> picked)
			{
				page.ItemsSelected -= OnItemsSelected;
				Navigation.PopPopupAsyncFixed();
				List_ItemsSelected(entry, picked, checklistItem, templateItem);
			}

			page.ItemsSelected += OnItemsSelected;
			Navigation.PushPopupAsyncFixed(page);
		}

		async void ShowQuickActions(ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
		{
			var actions = ViewModel.GetQuickActions(templateItem, checklistItem);
			if (actions == null || !actions.Any())
			{
				return;
			}
			var picked = await ActionSheet.Show(actions);
			if (picked != null)
			{
				OnQuickActionClicked(picked.Data as string ?? picked.Label, templateItem, checklistItem);
			}
		}

		/// <summary>
		/// A quick action of an item was chosen (the app knows what each does).
		/// </summary>
		protected virtual void OnQuickActionClicked(string selectAction, ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
		{
		}

		/// <summary>
		/// The page an item opens on (comment, photos, tasks); apps return their item page
		/// (ChecklistItemPageBase) here.
		/// </summary>
		protected abstract Page GetChecklistItemPage(ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem);

		async void OpenChecklistItemPage(ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
		{
			var page = GetChecklistItemPage(templateItem, checklistItem);
			if (page == null)
			{
				return;
			}
			if (page is ExtendedContentPage itemPage)
			{
				itemPage.Popped += ChecklistItemPage_Popped;
			}
			await Navigation.PushAsyncFixed(page);
		}

		void ChecklistItemPage_Popped(object sender, EventArgs e)
		{
			((ExtendedContentPage)sender).Popped -= ChecklistItemPage_Popped;
			UpdateItems();
		}

		/// <summary>
		/// Adds photos (edited or taken) to an item.
		/// </summary>
		protected void EditPhotos(List<DocumentFile> photos, ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
		{
			UpdatePhotos(photos, templateItem, checklistItem);
		}

		/// <summary>
		/// Attaches the files to the item and shows the item again.
		/// </summary>
		protected void UpdatePhotos(List<DocumentFile> photos, ChecklistTemplateItemBase templateItem, ChecklistItemBase checklistItem)
		{
			if (photos == null || checklistItem == null)
			{
				return;
			}
			foreach (var photo in photos.Where(p => p != null))
			{
				ViewModel.ChecklistManager.ChecklistPhotos.Add(new ChecklistPhoto(photo, checklistItem));
			}
			ViewModel.IsChanged = true;
			UpdateItems();
		}

		#endregion

		#region Toolbar

		protected virtual List<ExtendedToolbarItem> GetToolbarItems()
		{
			return new List<ExtendedToolbarItem>();
		}

		/// <summary>
		/// Builds the toolbar again from GetToolbarItems.
		/// </summary>
		protected void SetupToolbarItems()
		{
			ToolbarItems.Clear();
			foreach (var item in GetToolbarItems() ?? new List<ExtendedToolbarItem>())
			{
				ToolbarItems.Add(item);
			}
		}

		/// <summary>
		/// The page is closed without saving.
		/// </summary>
		protected virtual async void CancelHandler()
		{
			await Navigation.PopModalAsyncFixed();
		}

		protected override bool OnBackButtonPressed()
		{
			CancelHandler();
			return true;
		}

		#endregion

		protected override void DisposePage()
		{
			ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
			base.DisposePage();
		}
	}
}

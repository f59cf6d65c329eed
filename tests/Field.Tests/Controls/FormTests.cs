/*
 * Covers the form system. Entries bind by property name to a BindableViewModel, optionally with a
 * second property that controls visibility. FormView reaches entries through its sections for
 * validation, edits by UID and scroll requests. A view-model OnPropertyChanged updates the bound
 * entries and, for visibility, raises FormView's ItemsUpdated.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.ViewModels;
using Field.Tests.Views;
using Xunit;

namespace Field.Tests.Controls
{
	public class FormTests
	{
		/// <summary>
		/// Each setter raises OnPropertyChanged, which lets bound entries follow later changes.
		/// ShowComment starts true.
		/// </summary>
		class EditViewModel : BindableViewModel
		{
			string _Name;
			public string Name { get { return _Name; } set { _Name = value; OnPropertyChanged(); } }

			bool _ShowComment = true;
			public bool ShowComment { get { return _ShowComment; } set { _ShowComment = value; OnPropertyChanged(); } }

			string _Comment;
			public string Comment { get { return _Comment; } set { _Comment = value; OnPropertyChanged(); } }
		}

		public FormTests()
		{
			FormsTestPlatform.Init();
		}

		[Fact]
		public void EntryValueFollowsViewModelBothWays()
		{
			var viewModel = new EditViewModel { Name = "Hall" };
			// The entry reads Name through the property name and writes back to it when Value is
			// set.
			var entry = new TextFormEntry(viewModel, nameof(EditViewModel.Name));

			Assert.Equal("Hall", entry.Value);

			entry.Value = "Kitchen";
			Assert.Equal("Kitchen", viewModel.Name);

			viewModel.Name = "Attic";
			Assert.Equal("Attic", entry.Value);
		}

		[Fact]
		public void FormReportsRequiredEntriesWithoutValueAndSkipsHiddenOnes()
		{
			var viewModel = new EditViewModel { ShowComment = false };
			var name = new TextFormEntry(viewModel, nameof(EditViewModel.Name)) { IsRequired = true };
			// The third argument names the visibility property. While ShowComment is false the
			// required comment is not reported.
			var comment = new TextMultiLineFormEntry(viewModel, nameof(EditViewModel.Comment), nameof(EditViewModel.ShowComment)) { IsRequired = true };
			var form = new FormView { Items = new[] { new FormSection { Children = new List<FormEntry> { name, comment } } } };

			Assert.Equal(new FormEntry[] { name }, form.InvalidEntries);

			viewModel.Name = "Hall";
			viewModel.ShowComment = true;
			Assert.Equal(new FormEntry[] { comment }, form.InvalidEntries);

			// A whitespace-only value counts as missing.
			viewModel.Comment = "   ";
			Assert.False(form.IsValid);
			viewModel.Comment = "Crack in the wall";
			Assert.True(form.IsValid);
		}

		[Fact]
		public void VisibilityChangesRedrawTheFormOnlyWhileTheHandlerIsEnabled()
		{
			var viewModel = new EditViewModel();
			var comment = new TextMultiLineFormEntry(viewModel, nameof(EditViewModel.Comment), nameof(EditViewModel.ShowComment));
			var form = new FormView { Items = new[] { new FormSection { Children = new List<FormEntry> { comment } } } };
			var updates = 0;
			form.ItemsUpdated += (s, e) => updates++;

			// While the handler is enabled, one visibility change causes exactly one update. After
			// it is disabled the next change causes none.
			viewModel.ShowComment = false;
			Assert.Equal(1, updates);

			form.IsVisibleChangedHandlerEnabled = false;
			viewModel.ShowComment = true;
			Assert.Equal(1, updates);
		}

		[Fact]
		public void EntriesAreAddedAtAnIndexAndRemovedByUid()
		{
			var first = new LabelFormEntry { UID = "a" };
			var last = new LabelFormEntry { UID = "c" };
			var section = new FormSection { UID = "s", Children = new List<FormEntry> { first, last } };
			var form = new FormView { Items = new[] { section } };

			// Index 1 puts "b" between "a" and "c" in section "s".
			form.AddEntries("s", new[] { new LabelFormEntry { UID = "b" } }, 1);
			Assert.Equal(new[] { "a", "b", "c" }, form.AllEntries.Select(x => x.UID));

			Assert.True(form.RemoveEntry("a"));
			form.ClearSectionEntries("s");
			Assert.Empty(form.AllEntries);
		}

		[Fact]
		public void ScrollIndexesCountOnlyDrawnSectionsAndEntries()
		{
			var hiddenSection = new FormSection { Visible = false, Children = new List<FormEntry> { new LabelFormEntry() } };
			var target = new LabelFormEntry();
			var section = new FormSection { Children = new List<FormEntry> { new LabelFormEntry { Visible = false }, new LabelFormEntry(), target } };
			var form = new FormView { Items = new[] { hiddenSection, section } };
			FormView.ScrollToEvent request = null;
			form.ScrollToRequested += (s, e) => request = e;

			// The hidden section and the hidden entry are not counted. The target is therefore
			// entry 1 of section 0.
			Assert.True(form.ScrollToEntry(target.UID, true));
			Assert.Equal(0, request.SectionIndex);
			Assert.Equal(1, request.EntryIndex);
		}

		[Theory]
		[InlineData("12", true, 12)]
		[InlineData("", true, null)]
		[InlineData("1x", false, 7)]
		public void IntegerEntryTakesOnlyWholeNumbers(string text, bool accepted, int? expected)
		{
			// Starting at 7 shows that rejected text keeps the old value, while empty text clears
			// it to null.
			var entry = new IntegerFormEntry { Value = 7 };

			Assert.Equal(accepted, entry.TrySetValue(text));
			Assert.Equal(expected, entry.Value);
		}

		[Fact]
		public void DurationIsComposedOfHoursAndMinutes()
		{
			var entry = new TimeDurationFormEntry();

			entry.Hours = 1;
			entry.Minutes = 30;

			// 1 h and 30 min make 90 minutes, and Hours and Minutes read back from that total.
			Assert.Equal(90, entry.Value);
			Assert.Equal(1, entry.Hours);
			Assert.Equal(30, entry.Minutes);
		}

		[Fact]
		public void RegistrationItemCounterButtonsPassTheNewValueOn()
		{
			var entry = new RegistrationItemFormEntry
			{
				Value = new RegistrationItemData { Type = RegistrationItemData.ValueType.Integer, Value = "" }
			};
			var sent = new List<string>();
			entry.TextValueChanged = data => sent.Add(data.NewTextValue);

			// Empty text counts as 0, so Add gives 1 and two Subtracts give 0 then -1. Each new
			// text goes to TextValueChanged and into Value.Value.
			entry.AddSubtractIntegerValue(RegistrationItemData.IntegerOperation.Add);
			entry.AddSubtractIntegerValue(RegistrationItemData.IntegerOperation.Subtract);
			entry.AddSubtractIntegerValue(RegistrationItemData.IntegerOperation.Subtract);

			Assert.Equal(new[] { "1", "0", "-1" }, sent);
			Assert.Equal("-1", entry.Value.Value);
		}
	}
}

/*
 * Shows a fillable checklist PDF in a Syncfusion viewer, while the bound view model holds the
 * checklist, template, location, work package and status. Edits in the viewer mark the form as
 * changed. Saving runs validation, shows a loading popup, serializes the viewer's current document
 * and passes it to the view model, whose Saved event then closes the popup and the page and
 * reports a RegistrationSentResult through the callback. Status and location changes re-run
 * auto-fill on the current document, and handlers attached to child pages are removed when those
 * pages pop.
 */
using Common;
using Common.Controls;
using Common.DependencyServices;
using Common.Extensions;
using Common.Models;
using Common.Models.Checklist;
using Common.Netwerk;
using Common.Utilities;
using Common.Views.Popups;
using Field.Caching.Synchronization;
using Field.Models;
using Field.Models.Checklist;
using Field.Models.Owned;
using Field.Service;
using Field.Utilities;
using Field.ViewModels;
using Microsoft.AppCenter.Crashes;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfPdfViewer.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ComposeChecklistPDFPage : ExtendedContentPage, IComposePage
	{
		/// <summary>
		/// Also set as BindingContext, so XAML bindings and every handler here read and write the
		/// same instance.
		/// </summary>
		readonly ComposeChecklistPDFViewModel ViewModel;
		/// <summary>
		/// Invoked after a successful save, and also handed to the registration-type popup opened
		/// from the title.
		/// </summary>
		public Action<RegistrationSentResult> RegistrationSentCallback { get; set; }

		public ComposeChecklistPDFPage(int checklistID, string identificationField, bool isReadOnly, bool isCreatedFromPlanned2D3DRegistration = false)
			: this(new ComposeChecklistPDFViewModel(checklistID, identificationField, isReadOnly, isCreatedFromPlanned2D3DRegistration))
		{
		}

		public ComposeChecklistPDFPage(string plannedChecklistID, string identificationField, BimSelection selection)
			: this(new ComposeChecklistPDFViewModel(plannedChecklistID, identificationField, selection))
		{
		}

		/// <summary>
		/// The last view-model argument is true exactly when a planned item is supplied.
		/// </summary>
		public ComposeChecklistPDFPage(APP_PostChecklist checklist, ChecklistTypeIdentifier identifier, BimSelection selection = null, PlannedItem plannedItem = null)
			: this(new ComposeChecklistPDFViewModel(Models.Checklist.Checklist.From(checklist, identifier, null, plannedItem), false, selection, plannedItem != null))
		{
		}

		public ComposeChecklistPDFPage(ChecklistAction action)
			: this(new ComposeChecklistPDFViewModel(Models.Checklist.Checklist.From(action), false, null, action.IsCreatedFromPlanned2D3DRegistration))
		{
		}

		public ComposeChecklistPDFPage(ComposeChecklistPDFViewModel viewModel)
		{
			ViewModel = viewModel;
			BindingContext = viewModel;
			// Reset here so that ValidateForm only checks the location for new checklists or after
			// the location is changed on this page.
			viewModel.LocationChanged = false;

			// Subscribed before the UI is built; ViewModel_Saved removes the subscription again.
			viewModel.Saved += ViewModel_Saved;
			InitializeComponent();
			SetupUI();

			this.PdfViewerControl.DocumentLoaded += PdfViewerControl_DocumentLoaded;
			this.PdfViewerControl.FormFieldValueChanged += PdfViewerControlOnFormFieldValueChanged;

			// Only new checklists that are neither in the outbox nor planned get a clickable title
			// for switching the registration type.
			if (ViewModel.IsNew && !ViewModel.InOutbox && !ViewModel.IsPlanned)
			{
				this.SetToolbarTitleCommand(new ClickCommand(ToolbarTitleClicked));
			}
		}

		void ToolbarTitleClicked()
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// ConfirmBeforeSelection carries whether there are unsaved edits at the moment of
				// the click.
				var page = new SelectRegistrationTypePage(null, ViewModel.Checklist.TypeIdentifier, RegistrationType.Checklist, ViewModel.Location,
					RegistrationSentCallback)
				{
					ParentPage = this,
					ConfirmBeforeSelection = ViewModel.IsChanged
				};
				Navigation.PushPopupAsyncFixed(page);
			});
		}

		/// <summary>
		/// Returning true stops the system from popping the page. A first press collapses an open
		/// expanded header, and a later press runs the same cancel flow as the close button.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			DependencyServiceFactory.AppUtils.ClearFocusForAndroid();
			if (ViewModel.ExpandedHeaderIsVisible)
			{
				ViewModel.ExpandedHeaderIsVisible = false;
			}
			else
			{
				CancelHandler();
			}
			return true;
		}

		/// <summary>
		/// The viewer is unloaded first, then a full collection is forced and finalizers are
		/// awaited before the status bar is disposed.
		/// </summary>
		protected override void DisposePage()
		{
			this.PdfViewerControl.Unload();
			GC.Collect();
			GC.WaitForPendingFinalizers();
			StatusBar?.Dispose();
		}

		public override string ToString()
        {
            return $"{base.ToString()} ID={ViewModel.Checklist?.ID} IdentificationField={ViewModel.IdentificationField} Template={ViewModel.Template?.Name}";
        }

        /// <summary>
        /// The viewer's own toolbar is disabled, and the text selection menu offers only Copy.
        /// </summary>
        void SetupUI()
		{
			this.PdfViewerControl.Toolbar = new Toolbar
			{
				Enabled = false
			};
			this.PdfViewerControl.TextSelectionSettings = new TextSelectionSettings
			{
				ShowContextMenu = true,
				TextSelectionColor = CalbedexColors.CalbedexGreen.MultiplyAlpha(0.3),
				TextSelectionHandleColor = CalbedexColors.CalbedexDarkGreen,
				MenuOptions =
				{
					Copy = { IsVisible = true },
					Highlight = { IsVisible = false },
					Strikethrough = { IsVisible = false },
                    Underline = { IsVisible = false }
                }
			};
			SetupToolbarItems();
		}

		void SetupToolbarItems()
		{
			var items = new List<ExtendedToolbarItem>();
			// Only iOS gets an explicit close item; on other platforms closing goes through
			// OnBackButtonPressed.
			if (Device.RuntimePlatform == Device.iOS)
			{
				var closeButton = ToolbarExtensions.CreateCloseButton(new ClickCommand(CancelHandler));
				items.Add(closeButton);
			}

			if (!ViewModel.IsReadOnly)
			{
				var saveButton = new ExtendedToolbarItem
				{
					Text = L.T("Save"),
					Priority = 1,
					Order = ToolbarItemOrder.Primary,
					Command = new ClickCommand(SaveHandler)
				};
				// The binding path resolves against the view model because it is the
				// BindingContext.
				saveButton.SetBinding(ExtendedToolbarItem.IsEnabledProperty, nameof(ViewModel.SaveEnabled));
				items.Add(saveButton);
			}
			base.SetToolbarItems(items);
		}

		/// <summary>
		/// The IsSaving check drops repeated taps. The loading popup pushed here stays open until
		/// ViewModel_Saved pops it.
		/// </summary>
		async void SaveHandler()
		{
			if (ViewModel.IsSaving) return;

			if (!await ValidateForm()) return;

			await ShowLoadingPopup(L.T("Saving..."));

			// Serializing the viewer's document is how the filled-in form values reach the view
			// model.
			var stream = this.PdfViewerControl.SaveDocument();
			this.ViewModel.Save(stream);
		}

		/// <summary>
		/// Checks run in order, and the first failure shows its alert and returns false.
		/// </summary>
		public async Task<bool> ValidateForm()
		{
			if (ViewModel.IsPlannedLocationRequired && ViewModel.Location == null)
			{
				await DisplayAlert(L.T("Location is required"), string.Format(L.T("The checklist can only be created in the zone {0}"), ViewModel.PlannedItem.ZoneName), L.T("OK"));
				return false;
			}

			if ((ViewModel.LocationChanged || ViewModel.IsNew) && !LocationUtilities.IsValidLocation(ViewModel.Location, "Checklist PDF"))
			{
				return false;
			}

			// For a completed checklist the user may reopen it: Closed is cleared and SaveHandler
			// starts over with full validation, while this call still returns false so the outer
			// save stops.
			if (ViewModel.ShowStatusBar)
			{
				bool result = await DisplayAlert(null, L.T("It is not allowed to save changes to a completed checklist. In order to save the changes, reopen and then save."),
													L.T("Reopen and save"), L.T("Cancel"));
				if (result)
				{
					ViewModel.Closed = false;
					SaveHandler();
				}
				return false;
			}

			var template = ViewModel.Template;
			// A new checklist on a control-plan template must already have an inspection point,
			// meaning ControlPlanItemID is set.
			if (FieldChecklistUtilities.IsAttachedToControlPlan(template) && ViewModel.IsNew && !ViewModel.Checklist.TypeIdentifier.ControlPlanItemID.HasValue)
			{
				await DisplayAlert(L.T("Inspection point is required"), L.T("Please select an inspection point."), L.T("OK"));
				return false;
			}

			var location = ViewModel.Location;
			// A linked template needs an Acc or Bim location. For example, a null location or any
			// other location type fails this check.
			if (template != null && template.IsLinked() && (location == null || (location.LocationType != LocationType.Acc && location.LocationType != LocationType.Bim)))
			{
				await DisplayAlert(L.T("Location is required"), L.T("Please select a location on a drawing or in 3D."), L.T("OK"));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Read-only or unchanged pages close at once. Otherwise the action sheet's answer is
		/// compared with the localized button texts, and Cancel or dismissing the sheet leaves the
		/// page open.
		/// </summary>
		async void CancelHandler()
		{
			if (ViewModel.IsSaving) return;

			if (ViewModel.IsReadOnly || !ViewModel.IsChanged)
			{
				await this.Navigation.PopModalAsyncFixed();
			}
			else
			{
				var saveOrCancel = await this.DisplayActionSheetFixed(L.T("Do you want to save the changes?"), L.T("Cancel"), L.T("Discard changes"), new[] { L.T("Save changes") });
				if (saveOrCancel == L.T("Discard changes"))
				{
					await this.Navigation.PopModalAsyncFixed();
				}
				else if (saveOrCancel == L.T("Save changes"))
				{
					SaveHandler();
				}
			}
		}

		/// <summary>
		/// Runs on the main thread. It unsubscribes first so a later Saved event cannot pop pages
		/// twice, then pops the loading popup before the modal page.
		/// </summary>
		void ViewModel_Saved(object sender, EventArgs e)
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				ViewModel.Saved -= ViewModel_Saved;
				await this.Navigation.PopPopupAsyncFixed();
				await this.Navigation.PopModalAsyncFixed();

				var result = new RegistrationSentResult
				{
					Mode = RegistrationMode.Form,
					Type = RegistrationType.Checklist,
					Selection = ViewModel.Location,
					TypeIdentifier = ViewModel.Checklist.TypeIdentifier
				};
				// For control-plan checklists the result mode comes from the plan type, and the
				// plan ID and type are added to the result.
				if (ViewModel.IsAttachedToControlPlan && ViewModel.ControlPlan != null)
				{
					result.Mode = ControlPlanUtilities.ControlPlanTypeToRegistrationMode(ViewModel.ControlPlan.PlanType).Value;
					result.ControlPlanID = ViewModel.ControlPlan.ID;
					result.PlanType = ViewModel.ControlPlan.PlanType;
				}
				RegistrationSentCallback?.Invoke(result);
			});
		}

		void PdfViewerControl_DocumentLoaded(object sender, EventArgs args)
		{
		}

		void PdfViewerControlOnFormFieldValueChanged(object sender, FormFieldValueChangedEventArgs args)
		{
			// Only a real change of value marks the form as changed.
			if (args.NewValue != args.OldValue)
			{
				ViewModel.IsFormFieldValueChanged = true;
			}
		}

		void Header_OnClicked(object sender, EventArgs e)
		{
			// The header expands when the checklist is editable, or when it is read-only but shows
			// a location.
			ViewModel.ExpandedHeaderIsVisible = !ViewModel.IsReadOnly || ViewModel.ShowLocation;
		}

		void ExpandedHeader_OnBackgroundClicked(object sender, EventArgs e)
		{
			ViewModel.ExpandedHeaderIsVisible = false;
		}

		/// <summary>
		/// Toggles between open and closed, records that the status changed, then refreshes fields
		/// that auto-fill on completion.
		/// </summary>
		void Status_OnClicked(object sender, EventArgs e)
		{
			ViewModel.Closed = !ViewModel.Closed;
			ViewModel.StatusChanged = true;

			UpdateAutoFilledItemsOnStatusChanged();
		}

		/// <summary>
		/// Planned checklists open the planned-item drawing page with the test-plan type. Other
		/// checklists open a drawing page that only views the location when read-only and lets the
		/// user select one otherwise.
		/// </summary>
		async void Location_OnClicked(object sender, EventArgs e)
		{
			DrawingPage page;
			if (ViewModel.IsPlanned)
			{
				page = DrawingUtilities.GetDrawingPageForPlannedItem(ViewModel.LocationClone, ViewModel.PlannedItem, ControlPlanTypeEnum.TestPlan);
			}
			else
			{
				page = new DrawingPage(ViewModel.LocationClone, ViewModel.IsReadOnly ? ViewModels.Mode.ViewLocation : ViewModels.Mode.SelectLocation, !ViewModel.IsReadOnly);
			}
			// Both handlers are removed again in DrawingPage_OnPopped.
			page.LocationSelected += DrawingPage_OnLocationSelected;
			page.Popped += DrawingPage_OnPopped;
			await this.Navigation.PushAsyncFixed(page);
		}

		void WorkPackage_OnClicked(object sender, EventArgs e)
		{
			var items = ViewModel.ChecklistManager.GetWorkPackageAndControlPointsListItems();

			// The popup title depends on whether the template is attached to a control plan.
			var page = new SelectItemPopupPage(FieldChecklistUtilities.IsAttachedToControlPlan(ViewModel.Template) ? L.T("Select inspection point") : L.T("Select work package"), items);
			page.ItemSelected += WorkPackagePage_ItemSelected;
			page.Popped += WorkPackagePage_Popped;
			Navigation.PushPopupAsyncFixed(page);
		}

		void WorkPackagePage_Popped(object sender, EventArgs e)
		{
			var page = (SelectItemPopupPage)sender;
			page.ItemSelected -= WorkPackagePage_ItemSelected;
			page.Popped -= WorkPackagePage_Popped;
		}

		/// <summary>
		/// Item data is expected to be a ChecklistWorkPackage, and the popup is closed once an item
		/// is chosen.
		/// </summary>
		void WorkPackagePage_ItemSelected(object sender, ListItem item)
		{
			var package = (ChecklistWorkPackage)item.Data;
			ViewModel.WorkPackage = package;
			Navigation.PopPopupAsyncFixed();
		}

		void DrawingPage_OnPopped(object sender, EventArgs e)
		{
			var page = (DrawingPage)sender;
			page.LocationSelected -= DrawingPage_OnLocationSelected;
			page.Popped -= DrawingPage_OnPopped;
		}

		async void DrawingPage_OnLocationSelected(object sender, BimSelection selection)
		{
			// The location is stored and flagged as changed on the checklist, the drawing page is
			// popped, and then fields that auto-fill on edit are refreshed.
			ViewModel.Location = selection;
			ViewModel.Checklist.LocationChanged = true;

			await this.Navigation.PopAsyncFixed();
			UpdateAutoFilledItemsOnLocationChanged();
		}

		/// <summary>
		/// Skips the update when no template item uses OnCompletion mode. For example, a template
		/// whose items are all OnEdit returns here.
		/// </summary>
		void UpdateAutoFilledItemsOnStatusChanged()
		{
			var allItemsHaveDifferentAutoFillMode = ViewModel.Template.Items.All(x => !x.CastAsField().AutoFillPdfFieldMode.Equals(APP_AutoFillPDFFieldModeEnum.OnCompletion));
			if (allItemsHaveDifferentAutoFillMode) return;

			UpdateAutoFilledItems(true, false);
		}

		/// <summary>
		/// Same shortcut as above, but for items using OnEdit mode.
		/// </summary>
		void UpdateAutoFilledItemsOnLocationChanged()
		{
			var allItemsHaveDifferentAutoFillMode = ViewModel.Template.Items.All(x => !x.CastAsField().AutoFillPdfFieldMode.Equals(APP_AutoFillPDFFieldModeEnum.OnEdit));
			if (allItemsHaveDifferentAutoFillMode) return;

			UpdateAutoFilledItems(false, true);
		}

		/// <summary>
		/// The live viewer document is saved first so that auto-fill works on the user's latest
		/// values. The loading popup is removed when the update finishes.
		/// </summary>
		async void UpdateAutoFilledItems(bool statusChanged, bool locationChanged)
		{
			await ShowLoadingPopup();
			var stream = this.PdfViewerControl.SaveDocument();
			await ViewModel.UpdateAutoFilledItems(stream, statusChanged, locationChanged);
			await this.Navigation.PopPopupAsyncFixed();
		}

		/// <summary>
		/// Because ?? binds looser than +, a caller's text is shown unchanged, for example
		/// "Saving...", and only a null text falls back to the localized "Updating" with "..."
		/// appended. The 200 ms delay follows the push of the popup.
		/// </summary>
		async Task ShowLoadingPopup(string text = null)
		{
			await this.Navigation.PushPopupAsyncFixed(new LoadingPopup(text ?? L.T("Updating") + "..."));
			await Task.Delay(200);
		}
	}
}

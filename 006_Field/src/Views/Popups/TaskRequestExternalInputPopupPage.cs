/*
 * Popup form that asks an external party for input on a task. It has required email, name, company
 * and message fields bound to a view model, plus a send button. Tapping outside or pressing back
 * does not close it directly. Both go through CanClosePopup, which asks for confirmation when the
 * view model reports changes and then raises Cancelled. Sending checks connectivity and input,
 * shows a loading popup while the view model sends, and raises Sent on success or shows an error.
 * Closing is signalled through Sent and Cancelled.
 */
using System;
using System.Collections.Generic;
using Common.Utilities;
using Common.Views;
using Common.Controls.Form;
using Common.Controls.Form.Entries;
using Common.DependencyServices;
using Common.Extensions;
using Common.ViewModels;
using Common.Views.Popups;
using Field.Utilities;
using Field.ViewModels.Popups;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

#pragma warning disable CS4014    // Because this call is not awaited, execution of the current method continues before the call is completed - consider applying the 'await' operator                      to the result of the call.

namespace Field.Views.Popups
{
    public class TaskRequestExternalInputPopupPage : TablePopupPage
    {
        #region Constructors

        public TaskRequestExternalInputPopupPage(int taskId)
        {
            ViewModel = new TaskRequestExternalInputViewModel(taskId);
            BindingContext = ViewModel;
            // Automatic closing is turned off so every dismissal passes through CanClosePopup and
            // its unsaved-changes check.
            this.CloseWhenBackButtonIsClicked = false;
            this.CloseWhenBackgroundIsClicked = false;

            // Setup layout

            SetHeaderTemplate(
                FieldUtilities.GetTitleHeaderTemplate(
                    L.T("Request input from external party")),
                null);
        }

        #endregion Constructor(s)

        readonly TaskRequestExternalInputViewModel ViewModel;
        public event EventHandler Sent;
        public event EventHandler Cancelled;

        /// <summary>
        /// Entries bind to view-model properties by name. Labels come from localizing the property
        /// names, except for the company label. The first section holds the inputs and the second
        /// holds the send button.
        /// </summary>
        protected override List<FormSection> GetListItems()
        {
            // Build list

            var listSectionHasSelectedOption = new FormSection
            {
                Children = new List<FormEntry>
                {
                    new TextFormEntry(ViewModel, nameof(TaskRequestExternalInputViewModel.Email))
                    {
                        Label = L.T(nameof(TaskRequestExternalInputViewModel.Email)),
                        Keyboard = Keyboard.Email,
                        AutoCorrect = false,
                        IsRequired = true
                    },

                    new TextFormEntry(ViewModel, nameof(TaskRequestExternalInputViewModel.Name))
                    {
                        Label = L.T(nameof(TaskRequestExternalInputViewModel.Name)),
                        IsRequired = true,
                        AutoCorrect = false,
                    },

                    new TextFormEntry(ViewModel, nameof(TaskRequestExternalInputViewModel.CompanyName))
                    {
                        Label = L.T("Company name"),
                        IsRequired = true,
                        AutoCorrect = false,
                    },

                    new TextMultiLineFormEntry(ViewModel, nameof(TaskRequestExternalInputViewModel.Message), "")
                    {
                        Label = L.T(nameof(TaskRequestExternalInputViewModel.Message)),
                        IsRequired = true,
                        MinimumLines = 5,
                    },
                }
            };

            var listSectionNotSelectedOption = new FormSection
            {
                Children = new List<FormEntry>
                {
                    new ButtonFormEntry
                    {
                        Value = L.T("Send request"),
                        TextColor = CalbedexColors.CalbedexGreen,
                        Clicked = OnSendButtonClicked
                    },
                }
            };

            var list = new List<FormSection>
            {
                listSectionHasSelectedOption,
                listSectionNotSelectedOption
            };

            return list;
        }

        /// <summary>
        /// With changes, a confirmation is shown on the main thread: Delete raises Cancelled and
        /// Cancel does nothing. Without changes, Cancelled is raised at once.
        /// </summary>
        void CanClosePopup()
        {
            if (ViewModel.IsChanged)
            {
                Device.BeginInvokeOnMainThread(() =>
                    DependencyServiceFactory.AppUtils.DisplayAlert(
                        L.T("Are you sure you want to discard your changes?"),
                        null, new AlertButton(L.T("Delete"), AlertButton.Type.Delete,
                            () =>
                            {
                                Cancelled?.Invoke(this, EventArgs.Empty);
                            }),
                        new AlertButton(L.T("Cancel"), AlertButton.Type.Cancel, () => { })));
            }
            else
            {
                Cancelled?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override bool OnBackgroundClicked()
        {
            CanClosePopup();
            return base.OnBackgroundClicked();
        }

        protected override bool OnBackButtonPressed()
        {
            CanClosePopup();
            // Returning true consumes the back press, so the page stays until a Cancelled handler
            // acts.
            return true;
        }

        /// <summary>
        /// Without internet, an alert is shown and nothing is sent. Invalid input makes this do
        /// nothing further. On failure, the error alert is awaited before the loading popup is
        /// removed, and the loading popup is removed after either outcome.
        /// </summary>
        async void OnSendButtonClicked()
        {
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                await DisplayAlert(L.T("Could not send the request"), L.T("Please check your internet connection."), L.T("OK"));
                return;
            }
            if (ViewModel.IsValidInput())
            {
                await Navigation.PushPopupAsyncFixed(new LoadingPopup(L.T("Sending...")));
                var success = await ViewModel.Send();
                if (success)
                {
                    Sent?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                     await DisplayAlert(L.T("Could not send the request"), L.T("An error occurred"), L.T("OK"));
                }
                await Navigation.PopPopupAsyncFixed();
            }
        }
    }
}

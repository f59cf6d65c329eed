/*
 * Shows a page of promoted features: the constructor hooks the view model's InfoChanged event, and
 * each raise rebuilds the form from the current page's sections, one titled section per entry and
 * one row per feature. Rows for features with a URL open details, as a popup for documents and
 * images or through the URL utility otherwise, but only when the internet is available. The trial
 * button opens a request popup, which is closed after the request is sent and followed by a
 * thank-you alert. On appearing, the status bar overlay is sized to the top safe-area inset and
 * the tab badge is cleared.
 */
using Common.Controls;
using Common.Controls.Form;
using Common.DependencyServices;
using Common.Extensions;
using Common.Services;
using Common.Utilities;
using Field.ModuleFreeBIM.ViewModels;
using Field.ModuleFreeBIM.Views.Popups;
using Field.Service;
using Field.Utilities;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.ModuleFreeBIM.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpgradePage : ExtendedContentPage
    {
        UpgradeViewModel ViewModel;

        public UpgradePage() : base()
        {
            ViewModel = new UpgradeViewModel();
            // Subscribed before Update runs at the end of the constructor, so an InfoChanged
            // raised by that first update already fills the list.
            ViewModel.InfoChanged += ViewModel_InfoChanged;
            BindingContext = ViewModel;

            InitializeComponent();

            ViewModel.Update();
        }

        private void ViewModel_InfoChanged(object sender, EventArgs e)
        {
            SetListItems();
        }

        private void SetListItems()
        {
            var currentPage = ViewModel.CurrentPage;
            // A null current page replaces the items with an empty list instead of leaving the
            // previous sections shown.
            if (currentPage == null)
            {
                // Clear
                FormViewContent.Items = new List<FormSection>();
                return;
            }

            FormViewContent.Items = currentPage.Sections.Select(GetFeatureSection).ToList();
        }

        FormEntry GetFeatureEntry(APP_FreeBimPromotionFeature feature)
        {
            var entry = new NavigateFormEntry(L.T(feature.Name), null);
            // Every row starts with no accessory and no tap action; only a feature with a
            // non-blank Url gets the detail button, and both the button and the row tap go to
            // OpenDetail.
            entry.CellAccessory = AccessoryType.None;

            if (!string.IsNullOrWhiteSpace(feature.Url))
            {
                entry.CellAccessory = AccessoryType.DetailButton;
                entry.DetailClicked = () => OpenDetail(feature);
                entry.Clicked = () => OpenDetail(feature);
            }

            return entry;
        }

        FormSection GetFeatureSection(APP_FreeBimPromotionSection section)
        {
            var formSection = new FormSection()
            {
                Title = L.T(section.Name),
                Children = section.Features?.Select(GetFeatureEntry).ToList(),
            };
            return formSection;
        }

        private void OpenDetail(APP_FreeBimPromotionFeature feature)
        {
            FileClass fileClass = FileUtilities.GetFileClass(feature.Url);
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                DisplayAlert(L.T("No connection"), L.T("An internet connection is required to view more details about this feature."), L.T("OK"));
                return;
            }

            string pathOrUrl = FieldUtilities.GetURL(feature.Url);
            // Documents and images open in the in-app popup; every other file class, including
            // unrecognised ones, is handed to OpenUrl.
            switch (fileClass)
            {
                case FileClass.document:
                case FileClass.image:

                    Navigation.PushPopupAsyncFixed(new UpgradeDetailPopupPage(pathOrUrl, L.T(feature.Name)));
                    break;
                default:
                    UrlUtilities.OpenUrl(pathOrUrl);
                    break;
            }
        }

        private void RequestFreeTrial_ButtonClicked(object sender, EventArgs e)
        {
            var popup = new UpgradeRequestPopupPage(ViewModel.SelectedPage);
            popup.TrialRequestSent += RequestUpgradePage_TrialRequestSent;
            Navigation.PushPopupAsyncFixed(popup);
        }

        private async void RequestUpgradePage_TrialRequestSent(object sender, EventArgs e)
        {
            ((UpgradeRequestPopupPage)sender).TrialRequestSent -= RequestUpgradePage_TrialRequestSent;

            await Navigation.PopPopupAsyncFixed();
            await DisplayAlert(L.T("Thank you for your request", "Thank you for your request. We will contact you shortly."), null, L.T("OK"));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Set height of overlay for phones with notch
            var safeAreaTopInset = DependencyServiceFactory.AppUtils.GetSafeAreaInset(false);
            // The height is only reassigned when it differs by more than 0.05, so a height of 44
            // with an inset of 44.02 is left as it is.
            if (Math.Abs(StatusBarOverlay.HeightRequest - safeAreaTopInset.Top) > 0.05)
            {
                StatusBarOverlay.HeightRequest = safeAreaTopInset.Top;
            }
            ViewModel.RemoveUpgradeTabBadge();
        }
    }
}

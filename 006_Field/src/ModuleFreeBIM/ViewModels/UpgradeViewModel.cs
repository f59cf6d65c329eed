/*
 * Drives the page that promotes further modules. Three commands select the Design, Construction or
 * Facility Management section, and CurrentPage returns that section of the promotion fetched by
 * Update. Selecting a section refreshes the three button colors and raises InfoChanged; Update
 * also raises InfoChanged after a successful fetch. The tab badge compares the fetched promotion's
 * version with the version saved in the project cache settings. RemoveUpgradeTabBadge saves the
 * current version, so the badge stays cleared until a promotion with a different version is
 * fetched.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Field.Caching;
using Field.Service;
using Field.Services;
using Field.Views;
using Xamarin.Forms;

namespace Field.ModuleFreeBIM.ViewModels
{
    public class UpgradeViewModel : ViewModelBase
    {
        public event EventHandler InfoChanged;

        public ICommand DesignCommand { get; private set; }
        public ICommand ConstructionCommand { get; private set; }
        public ICommand FacilityManagementCommand { get; private set; }
        public APP_FreeBimPromotion Promotion { get; set; }

        private APP_FreeBimPromotionRequestModuleEnum _SelectedModule;
        /// <summary>
        /// Backed by _SelectedModule. The setter raises no PropertyChanged for this property
        /// itself, only the color notices and InfoChanged.
        /// </summary>
        public APP_FreeBimPromotionRequestModuleEnum SelectedPage
        {
            get =>
                _SelectedModule;
            set
            {
                _SelectedModule = value;
                UpdateButtonColors();
                InfoChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Null until Update has loaded Promotion. Any enum value other than the three sections
        /// throws.
        /// </summary>
        public APP_FreeBimPromotionPage CurrentPage
        {
            get
            {
                switch (SelectedPage)
                {
                    case APP_FreeBimPromotionRequestModuleEnum.Design:
                        return Promotion?.DesignPage;
                    case APP_FreeBimPromotionRequestModuleEnum.Construction:
                        return Promotion?.ConstructionPage;
                    case APP_FreeBimPromotionRequestModuleEnum.FacilityManagement:
                        return Promotion?.FacilityManagementPage;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public Color DesignButtonColor =>
            SelectedPage == APP_FreeBimPromotionRequestModuleEnum.Design ? CalbedexColors.CalbedexGreen : CalbedexColors.Gray;
        public Color ConstructionButtonColor =>
            SelectedPage == APP_FreeBimPromotionRequestModuleEnum.Construction ? CalbedexColors.CalbedexGreen : CalbedexColors.Gray;
        public Color FacilityManagementButtonColor =>
            SelectedPage == APP_FreeBimPromotionRequestModuleEnum.FacilityManagement ? CalbedexColors.CalbedexGreen : CalbedexColors.Gray;

        public UpgradeViewModel()
        {
            RefreshCommand = new ClickCommand(Update);
            PageTitle = L.T("More features");
            DesignCommand = new ClickCommand(() => SelectedPage = APP_FreeBimPromotionRequestModuleEnum.Design);
            ConstructionCommand = new ClickCommand(() => SelectedPage = APP_FreeBimPromotionRequestModuleEnum.Construction);
            FacilityManagementCommand = new ClickCommand(() => SelectedPage = APP_FreeBimPromotionRequestModuleEnum.FacilityManagement);
            // Assigning through the setter means the colors and InfoChanged are updated before any
            // fetch happens.
            SelectedPage = APP_FreeBimPromotionRequestModuleEnum.Design;
        }

        public async void Update()
        {
            // When offline, no request is made and the error state is shown straight away.
            if (!DependencyServiceFactory.AppUtils.IsInternetAvailable())
            {
                IsBusy = false;
                ShowError();
                return;
            }

            NoData = true;
            IsBusy = true;
            SetStatusChanged();
            try
            {
                Promotion = (await WS.Field.GetFreeBimPromotionAsync()).Value;
                NoData = false;
                IsBusy = false;
                InfoChanged?.Invoke(this, EventArgs.Empty);
                SetStatusChanged();
                // Called only after Promotion has been set, because the badge logic reads its
                // Version.
                UpdateUpgradeTabBadge();
            }
            catch (Exception e)
            {
                ShowError(e);
                CrashReporting.ReportError(e);
            }
        }

        private void ShowError(Exception e = null)
        {
            IsBusy = false;
            NoData = true;
            // The text comes from GetErrorText whatever exception is passed in.
            NoDataText = CalbedexUtil.GetErrorText();
            SetStatusChanged();
        }

        private async void UpdateUpgradeTabBadge()
        {
            // Example: a saved version of 3 and a fetched version of 4 give a badge of 1; equal
            // versions give null, which clears the badge.
            var badge = Promotion.Version == ProjectCache.Instance.Settings.FreeBimPromotionVersion ? (int?)null : 1;
            // This method is async void and not awaited, so the one-second delay does not hold up
            // Update.
            await Task.Delay(1000);
            Device.BeginInvokeOnMainThread(() =>
            {
                ModulesTabbedPage.SetModuleBadge(ModulesTabbedPage.FieldTab.FreeBimPromotion, badge);
            });
        }

        public void RemoveUpgradeTabBadge()
        {
            // When no promotion has been loaded, 0 is saved.
            ProjectCache.Instance.Settings.FreeBimPromotionVersion = Promotion?.Version ?? 0;
            ProjectCache.Instance.Settings.Save();
            Device.BeginInvokeOnMainThread(() =>
            {
                ModulesTabbedPage.SetModuleBadge(ModulesTabbedPage.FieldTab.FreeBimPromotion, null);
            });
        }

        private void UpdateButtonColors()
        {
            // Each color is computed from SelectedPage, so all three have to be re-notified
            // whenever it changes.
            OnPropertyChanged("DesignButtonColor");
            OnPropertyChanged("ConstructionButtonColor");
            OnPropertyChanged("FacilityManagementButtonColor");
        }
    }
}

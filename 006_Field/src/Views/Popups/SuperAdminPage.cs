/*
 * Builds a table popup of admin switches and actions: translation display toggles, copying
 * untranslated translation keys, marking the app review card ready, an outbox auto-send setting
 * and two crash tests. GetListItems creates the sections, then finds three BoolFormEntry cells by
 * position and attaches ValueChanged handlers that write the new value to Language or
 * CalbedexUtil. The two translation toggles first ask for confirmation. They revert the cell on
 * Cancel, and on confirmation they close the popup and rebuild the modules tabbed page. The table
 * footer lists the untranslated keys and the current app review score, and it is refreshed when
 * the review card is set ready.
 */
using Common;
using Common.Controls.Form;
using Common.Extensions;
using Common.Utilities;
using Common.Views;
using Field.Utilities;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Field.Views.Popups
{
    public class SuperAdminPage : TablePopupPage
    {
        public SuperAdminPage()
        {
            BindingContext = new object();
            CloseWhenBackgroundIsClicked = true;
        }

        protected override List<FormSection> GetListItems()
        {
            // The footer is recomputed on each list build, so reopening the page shows the current
            // untranslated keys and review score.
            SetTableFooterText();
            var result = new List<FormSection>();

            result.Add(new FormSection()
            {
                Children = new List<FormEntry>
                {
                    new BoolFormEntry{Label = "Show translation keys", Value = Language.ShowTranslationKeys},
                    new BoolFormEntry{Label = "Show double text", Value = Language.ShowDoubleText},
                    new NavigateFormEntry()
                    {
                        Label = "Copy untranslated keys",
                        Clicked = CopyUntranslatedText,
                        CellAccessory = Common.Extensions.AccessoryType.None
                    },
                    new NavigateFormEntry()
                    {
                        Label = "Set app review card ready",
                        Clicked = SetAppReviewReady,
                        CellAccessory = Common.Extensions.AccessoryType.None
                    }
                },
            });

            result.Add(new FormSection()
            {
                Title = "Saved Settings",
                Children = new List<FormEntry>
                {
                    new BoolFormEntry{Label = "Outbox Auto-send Disabled", Value = CalbedexUtil.DisableOutboxAutoSendSetting},
                }
            });

            result.Add(new FormSection()
            {
                Title = "Crash tests",
                Children = new List<FormEntry>
                {
                    new NavigateFormEntry()
                    {
                        Label = "AppCenter crash test",
                        Clicked = AppCenterCrashTest,
                        CellAccessory = Common.Extensions.AccessoryType.None
                    },
                    new NavigateFormEntry()
                    {
                        Label = "UI-Thread crash test",
                        Clicked = UIThreadCrashTest,
                        CellAccessory = Common.Extensions.AccessoryType.None,
                        Visible = Device.RuntimePlatform == Device.iOS
                    }
                },
            });

            // The handlers are found by index: result[0].Children[0] and [1] are the two
            // translation toggles, and result[1].Children[0] is the outbox switch. Inserting or
            // reordering entries ahead of them rewires these handlers, and if a cast yields
            // something other than a BoolFormEntry, it returns null and the subscription throws.
            var isOverrideTranslationsCell = result[0].Children[0] as BoolFormEntry;
            isOverrideTranslationsCell.ValueChanged += OverrideTranslationChanged;

            var showExtraTextCell = result[0].Children[1] as BoolFormEntry;
            showExtraTextCell.ValueChanged += ShowExtraTextChanged;

            var overrideAutoSendOutboxCell = result[1].Children[0] as BoolFormEntry;
            overrideAutoSendOutboxCell.ValueChanged += OverrideAutoSendOutboxChanged;

            return result;
        }

        void SetAppReviewReady()
        {
            CalbedexUtil.AppRater.SetAppReviewReady();
            // Refreshes the footer so the new review score shows without reopening the page.
            SetTableFooterText();
        }

        async void AppCenterCrashTest()
        {
            // A handled error with two properties is reported first, and then an exception is
            // thrown from an async void method. Because of that, it goes to the synchronization
            // context rather than back to the tap handler.
            CrashReporting.ReportError(new System.Exception("This is a test. Does AppCenter error reporting work???"), new[] { "HasFailed: true", "HasNotFailed: false" });
            throw new System.Exception("This is a test. Does AppCenter work???");
        }

        async void UIThreadCrashTest()
        {
            // Task.Run makes DisplayAlert run on a thread-pool thread, to show how the platform
            // reacts to UI calls made off the main thread.
            await Task.Run(() => DisplayAlert("UI Thread crash test", "This alert should not be shown as we invoke some UI from a background thread", "OK"));
        }

        void CopyUntranslatedText()
        {
            Common.DependencyServices.DependencyServiceFactory.AppUtils.CopyToClipboard(Language.GetUnstranslatedKeysString());
            DisplayAlert("Untranslated text are copied to clipboard!", null, "OK");
        }

        async void OverrideTranslationChanged(object sender, bool boolValue)
        {
            // Returns early when the stored setting already matches. If reverting the cell below
            // raises ValueChanged again with the old value, this stops a second prompt.
            if (Language.ShowTranslationKeys == boolValue)
                return;

            if (!(await AreYouSure()))
            {
                var cell = sender as BoolFormEntry;
                // On Cancel the toggle is put back to its previous value, and the setting is left
                // unchanged.
                cell.Value = !boolValue;
            }
            else
            {
                Language.ShowTranslationKeys = boolValue;
                // The setting is stored before the reload, so the rebuilt pages read the new
                // value.
                ResetModulesTabbedPage();
            }
        }

        async void OverrideAutoSendOutboxChanged(object sender, bool boolValue)
        {
            // Unlike the translation toggles, this setting has no confirmation and triggers no
            // reload; the value is saved as soon as it differs.
            if (CalbedexUtil.DisableOutboxAutoSendSetting == boolValue)
                return;

            CalbedexUtil.DisableOutboxAutoSendSetting = boolValue;
        }

        async void ShowExtraTextChanged(object sender, bool boolValue)
        {
            if (Language.ShowDoubleText == boolValue)
                return;

            if (!(await AreYouSure()))
            {
                var cell = sender as BoolFormEntry;
                cell.Value = !boolValue;
            }
            else
            {
                Language.ShowDoubleText = boolValue;
                ResetModulesTabbedPage();
            }
        }

        async void ResetModulesTabbedPage()
        {
            // The popup close is awaited before ResetModulesTabbedPage(false) rebuilds the tabbed
            // page.
            await Navigation.PopPopupAsyncFixed(true);
            ModulesTabbedPage.ResetModulesTabbedPage(false);
        }

        async Task<bool> AreYouSure()
        {
            // Yields true for "Reload pages" and false for "Cancel".
            return await DisplayAlert("A reload is required in order for the change to take effect", null, "Reload pages", "Cancel");
        }

        void SetTableFooterText()
        {
            TableFooterText = $"Untranslated keys:\n\n{Language.GetUnstranslatedKeysString()}\n\nCurrent app review score: {CalbedexUtil.AppRater.ComputeScore()}";
        }
    }
}

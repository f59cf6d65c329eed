/*
 * A popup for choosing or entering a text value. Completing the entry or choosing the "use this"
 * row raises ItemSelected with the view model's trimmed title. A personal or work package row
 * raises it with that row's own title, and the save row adds the typed title to the view model's
 * list instead. The view model is created before InitializeComponent, and a fade animation
 * replaces the popup's default one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Interfaces.Animations;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Field.ViewModels.Popups;

namespace Field.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuickFieldsPage : ExtendedPopupPage
    {
        public QuickFieldsViewModel ViewModel;
        
        /// <summary>
        /// Carries the chosen text to subscribers; nothing in this class closes the popup after
        /// raising it.
        /// </summary>
        public event EventHandler<string> ItemSelected;

        public QuickFieldsPage(Service.APP_Role role, string title)
        {
            ViewModel = new QuickFieldsViewModel(role, title);
            // Set before InitializeComponent so the XAML bindings find the view model as they are
            // created.
            BindingContext = ViewModel;
            InitializeComponent();
            Animation = new MyFadeAnimation();
        }
        

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Queued on the main thread so focus runs after appearing; the cursor goes to the end
            // with nothing selected, e.g. text "abc" gives position 3, null text gives 0.
            Device.BeginInvokeOnMainThread(() =>
            {
                QuickFieldEntry.Focus();
                QuickFieldEntry.CursorPosition = QuickFieldEntry.Text?.Length ?? 0;
                QuickFieldEntry.SelectionLength = 0;
            });
        }

        private void QuickFieldEntry_OnCompleted(object sender, EventArgs e)
        {
            ItemSelected?.Invoke(this, ViewModel.TrimmedTitle);
        }

        private void ListView_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            var item = e.SelectedItem as QuickFieldItem;
            OnItemSelected(item);
        }

        /// <summary>
        /// Async void because it is an event handler; a null item is ignored.
        /// </summary>
        private async void QuickFieldCell_MoreClicked(object sender, QuickFieldItem item)
        {
            if (item == null)
            {
                return;
            }

            var deleteButton = new ActionSheetItem(L.T("Delete"), "Trash.png");
            if (await ActionSheet.Show(new List<ActionSheetItem> {deleteButton}, item.Title) == deleteButton)
            {
                // Items with ID 0 cannot be deleted yet; the user is told to retry after
                // synchronization.
                if (item.ID == 0)
                {
                    await DisplayAlert(L.T("Deletion of this subject is not possible before synchronization."),
                        L.T("Please try again later."), L.T("OK"));
                    return;
                }
                ViewModel.RemoveQuickField(item);
            }
        }
        

        private void OnItemSelected(QuickFieldItem item)
        {
            if (item == null)
            {
                return;
            }
            switch (item.Type)
            {
                case QuickFieldItem.QuickFieldItemType.UseThis:
                    ItemSelected?.Invoke(this, ViewModel.TrimmedTitle);
                    break;
                case QuickFieldItem.QuickFieldItemType.Personal:
                case QuickFieldItem.QuickFieldItemType.WorkPackage:
                    ItemSelected?.Invoke(this, item.Title);
                    break;
                case QuickFieldItem.QuickFieldItemType.Save:
                    ViewModel.AddQuickField(ViewModel.TrimmedTitle);
                    // Clearing the selection lets Save be tapped again; the resulting null
                    // selection reaches OnItemSelected and is ignored there.
                    QuickFieldList.SelectedItem = null;
                    break;
                default:
                    // Any item type not handled above throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
    
    
    /// <summary>
    /// Starts content at opacity 0, fades it to 1 over 250 ms on show and back to 0 on hide;
    /// Disposing does nothing.
    /// </summary>
    internal class MyFadeAnimation : IPopupAnimation
    {
        public void Preparing(View content, Rg.Plugins.Popup.Pages.PopupPage page)
        {
            content.Opacity = 0;
        }

        public void Disposing(View content, Rg.Plugins.Popup.Pages.PopupPage page)
        {
        }

        public async Task Appearing(View content, Rg.Plugins.Popup.Pages.PopupPage page)
        {
            await content.FadeToFixed(1, 250);
        }

        public async Task Disappearing(View content, Rg.Plugins.Popup.Pages.PopupPage page)
        {
            await content.FadeToFixed(0, 250);
        }
    }
}

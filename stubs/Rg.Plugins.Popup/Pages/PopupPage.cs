// Stands in for Rg.Plugins.Popup's PopupPage: a page shown over the current page through the popup
// stack (PopupNavigation), closed by a click on its background when CloseWhenBackgroundIsClicked.
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public event EventHandler BackgroundClicked;

        public static readonly BindableProperty IsAnimationEnabledProperty = BindableProperty.Create(nameof(IsAnimationEnabled), typeof(bool), typeof(PopupPage), true);
        public bool IsAnimationEnabled
        {
            get => (bool)GetValue(IsAnimationEnabledProperty);
            set => SetValue(IsAnimationEnabledProperty, value);
        }

        /// <summary>
        /// Only stored in this stub: nothing here lays the content out inside the system insets,
        /// which the library's PopupPage does when this is true. HasKeyboardOffset and
        /// BackgroundInputTransparent are likewise only stored, while the library's page and
        /// renderers act on them.
        /// </summary>
        public static readonly BindableProperty HasSystemPaddingProperty = BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);
        public bool HasSystemPadding
        {
            get => (bool)GetValue(HasSystemPaddingProperty);
            set => SetValue(HasSystemPaddingProperty, value);
        }

        public static readonly BindableProperty AnimationProperty = BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage));
        public IPopupAnimation Animation
        {
            get => (IPopupAnimation)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public static readonly BindableProperty HasKeyboardOffsetProperty = BindableProperty.Create(nameof(HasKeyboardOffset), typeof(bool), typeof(PopupPage), true);
        public bool HasKeyboardOffset
        {
            get => (bool)GetValue(HasKeyboardOffsetProperty);
            set => SetValue(HasKeyboardOffsetProperty, value);
        }

        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);
        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }

        public static readonly BindableProperty BackgroundInputTransparentProperty = BindableProperty.Create(nameof(BackgroundInputTransparent), typeof(bool), typeof(PopupPage), false);
        public bool BackgroundInputTransparent
        {
            get => (bool)GetValue(BackgroundInputTransparentProperty);
            set => SetValue(BackgroundInputTransparentProperty, value);
        }

        public bool IsBeingAppeared { get; private set; }
        public bool IsBeingDismissed { get; private set; }

        public PopupPage()
        {
            BackgroundColor = Color.FromHex("#80000000");
            Animation = new ScaleAnimation();
        }

        #region Animation

        internal void PreparingAnimation()
        {
            Animation?.Preparing(Content, this);
        }

        internal void DisposingAnimation()
        {
            Animation?.Disposing(Content, this);
        }

        internal async Task AppearingAnimation()
        {
            IsBeingAppeared = true;
            OnAppearingAnimationBegin();
            await OnAppearingAnimationBeginAsync();
            if (Animation != null)
                await Animation.Appearing(Content, this);
            OnAppearingAnimationEnd();
            await OnAppearingAnimationEndAsync();
            IsBeingAppeared = false;
        }

        internal async Task DisappearingAnimation()
        {
            IsBeingDismissed = true;
            OnDisappearingAnimationBegin();
            await OnDisappearingAnimationBeginAsync();
            if (Animation != null)
                await Animation.Disappearing(Content, this);
            OnDisappearingAnimationEnd();
            await OnDisappearingAnimationEndAsync();
            IsBeingDismissed = false;
        }

        protected virtual void OnAppearingAnimationBegin() { }
        protected virtual void OnAppearingAnimationEnd() { }
        protected virtual void OnDisappearingAnimationBegin() { }
        protected virtual void OnDisappearingAnimationEnd() { }
        protected virtual Task OnAppearingAnimationBeginAsync() => Task.CompletedTask;
        protected virtual Task OnAppearingAnimationEndAsync() => Task.CompletedTask;
        protected virtual Task OnDisappearingAnimationBeginAsync() => Task.CompletedTask;
        protected virtual Task OnDisappearingAnimationEndAsync() => Task.CompletedTask;

        #endregion

        internal void SendAppearingInternal()
        {
            ((IPageController)this).SendAppearing();
        }

        internal void SendDisappearingInternal()
        {
            ((IPageController)this).SendDisappearing();
        }

        /// <summary>
        /// What the platform does when the dimmed background around the content is clicked: raises
        /// BackgroundClicked and removes the page from the popup stack when OnBackgroundClicked
        /// says so.
        /// </summary>
        public bool SendBackgroundClick()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);
            var isClose = OnBackgroundClicked();
            if (isClose && PopupNavigation.Instance.PopupStack.Contains(this))
                _ = PopupNavigation.Instance.RemovePageAsync(this);
            return isClose;
        }

        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }

        /// <summary>
        /// A popup closes on the back button unless its page says otherwise; Page's own answer would pop
        /// the application's modal stack instead.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }
    }
}

using System;
using System.ComponentModel;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Dashboard
{
	/// <summary>
	/// A dashboard card bound to its card view model: shows the items while there are some, the
	/// no-data text while there are none, a spinner while loading, and an optional footer button.
	/// The dashboard asks each card to update and follows its busy state.
	/// </summary>
	public class DashboardCardView : CalbedexCardView, IDisposable
	{
		public static readonly BindableProperty NoDataTextProperty = Create(nameof(NoDataText), typeof(string), null);
		public static readonly BindableProperty HasDataProperty = Create(nameof(HasData), typeof(bool), true);
		public static readonly BindableProperty IsLoadingContentProperty = Create(nameof(IsLoadingContent), typeof(bool), false);
		public static readonly BindableProperty FooterButtonTitleProperty = Create(nameof(FooterButtonTitle), typeof(string), null);
		public static readonly BindableProperty ShowFooterButtonProperty = Create(nameof(ShowFooterButton), typeof(bool), false);

		static BindableProperty Create(string name, Type type, object defaultValue)
		{
			return BindableProperty.Create(name, type, typeof(DashboardCardView), defaultValue, propertyChanged: (b, o, n) => ((DashboardCardView)b).UpdateCard());
		}

		public event EventHandler IsBusyChanged;
		public event EventHandler FooterButtonClicked;

		readonly Label NoDataLabel;
		readonly ActivityIndicator LoadingIndicator;
		readonly Button FooterButton;

		public ViewModelBase ViewModel { get; private set; }

		public string NoDataText { get { return (string)GetValue(NoDataTextProperty); } set { SetValue(NoDataTextProperty, value); } }
		public bool HasData { get { return (bool)GetValue(HasDataProperty); } set { SetValue(HasDataProperty, value); } }
		public bool IsLoadingContent { get { return (bool)GetValue(IsLoadingContentProperty); } set { SetValue(IsLoadingContentProperty, value); } }
		public string FooterButtonTitle { get { return (string)GetValue(FooterButtonTitleProperty); } set { SetValue(FooterButtonTitleProperty, value); } }
		public bool ShowFooterButton { get { return (bool)GetValue(ShowFooterButtonProperty); } set { SetValue(ShowFooterButtonProperty, value); } }

		public bool IsBusy
		{
			get { return ViewModel?.IsBusy ?? false; }
		}

		/// <summary>
		/// When the card's data was last brought up to date (read from the card view model).
		/// </summary>
		public DateTime? LastUpdated
		{
			get { return ViewModel?.GetType().GetProperty("LastUpdated")?.GetValue(ViewModel) as DateTime?; }
		}

		/// <summary>
		/// The number the card counts towards the dashboard tab's badge.
		/// </summary>
		public int BadgeValue
		{
			get { return ViewModel?.GetType().GetProperty("BadgeValue")?.GetValue(ViewModel) is int value ? value : 0; }
		}

		public DashboardCardView(ViewModelBase viewModel)
		{
			NoDataLabel = new Label { FontSize = 14, TextColor = CalbedexColors.Gray, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(17, 15) };
			LoadingIndicator = new ActivityIndicator { Margin = new Thickness(0, 15), HorizontalOptions = LayoutOptions.Center };
			FooterButton = new Button { BackgroundColor = Color.Transparent, TextColor = CalbedexColors.CalbedexGreen };
			FooterButton.Clicked += (s, e) => FooterButtonClicked?.Invoke(this, EventArgs.Empty);
			CardLayout.Children.Add(NoDataLabel);
			CardLayout.Children.Add(LoadingIndicator);
			CardLayout.Children.Add(FooterButton);

			ViewModel = viewModel;
			BindingContext = viewModel;
			if (ViewModel != null)
				ViewModel.PropertyChanged += ViewModel_PropertyChanged;
			UpdateCard();
		}

		void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(ViewModelBase.IsBusy))
				IsBusyChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Asks the card view model to update, from the cache only or from the server too.
		/// </summary>
		public void Update(bool loadFromCache)
		{
			ViewModel?.GetType().GetMethod("Update", new[] { typeof(bool) })?.Invoke(ViewModel, new object[] { loadFromCache });
		}

		protected override void UpdateCard()
		{
			base.UpdateCard();
			if (NoDataLabel == null)
				return;

			LoadingIndicator.IsVisible = LoadingIndicator.IsRunning = IsLoadingContent;
			NoDataLabel.Text = NoDataText;
			NoDataLabel.IsVisible = !HasData && !IsLoadingContent && !string.IsNullOrEmpty(NoDataText);
			if (ContainerView != null)
				ContainerView.IsVisible = HasData;
			FooterButton.Text = FooterButtonTitle;
			FooterButton.IsVisible = ShowFooterButton;
		}

		public void Dispose()
		{
			if (ViewModel == null)
				return;
			ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
			ViewModel.Dispose();
			ViewModel = null;
		}
	}
}

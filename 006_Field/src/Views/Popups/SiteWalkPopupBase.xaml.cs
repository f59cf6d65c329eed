/*
 * A base popup page that builds its XAML layout, stores the given view model and makes it the
 * binding context, so the layout's bindings resolve against that view model. It exposes bindable
 * properties for header and body text, two buttons with their commands, busy flags and an error
 * icon. Their CLR setters are private, so code outside the class reads them or sets them through
 * the bindable property objects. The constructor also stops the popup from closing on a
 * back-button press or a background tap.
 */
using Field.ViewModels.Popups;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Views.Popups {

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SiteWalkPopupBase : Common.Controls.ExtendedPopupPage {

		/// <summary>
		/// Kept as the concrete view model type so derived popups can use its members without
		/// casting BindingContext; being readonly, it keeps pointing at the constructor's argument
		/// even if BindingContext is later replaced.
		/// </summary>
		protected readonly SiteWalkPopupViewModelBase PopupViewModel;
		/// <summary>
		/// Like every property below, it is registered as OneWay with no validation or change
		/// callback, so it holds whatever value is bound or set on it.
		/// </summary>
		public static readonly BindableProperty ShowErrorIconProperty = BindableProperty.Create("ShowErrorIcon", typeof(bool), typeof(SiteWalkPopupBase), null, BindingMode.OneWay, null);
		public bool ShowErrorIcon {
			get { return (bool)GetValue(ShowErrorIconProperty); }
			private set => SetValue(ShowErrorIconProperty, value);
		}

		/// <summary>
		/// The tint applied to the error icon; it is independent of ShowErrorIcon, which alone
		/// decides visibility.
		/// </summary>
		public static readonly BindableProperty ErrorIconTintColorProperty = BindableProperty.Create("ErrorIconTintColor", typeof(Color), typeof(SiteWalkPopupBase), null, BindingMode.OneWay, null);
		public Color ErrorIconTintColor {
			get { return (Color)GetValue(ErrorIconTintColorProperty); }
			private set => SetValue(ErrorIconTintColorProperty, value);
		}

		/// <summary>
		/// Text properties default to an empty string rather than null, so a label bound to them
		/// shows nothing until a value arrives.
		/// </summary>
		public static readonly BindableProperty HeaderLabelProperty = BindableProperty.Create("HeaderLabel", typeof(string), typeof(SiteWalkPopupBase), string.Empty, BindingMode.OneWay, null);
		public string HeaderLabel {
			get { return (string)GetValue(HeaderLabelProperty); }
			private set => SetValue(HeaderLabelProperty, value);
		}

		public static readonly BindableProperty LabelProperty = BindableProperty.Create("Label", typeof(string), typeof(SiteWalkPopupBase), string.Empty, BindingMode.OneWay, null);
		public string Label {
			get { return (string)GetValue(LabelProperty); }
			private set => SetValue(LabelProperty, value);
		}

		public static readonly BindableProperty CancelButtonLabelProperty = BindableProperty.Create("CancelButtonLabel", typeof(string), typeof(SiteWalkPopupBase), string.Empty, BindingMode.OneWay, null);
		public string CancelButtonLabel {
			get { return (string)GetValue(CancelButtonLabelProperty); }
			private set => SetValue(CancelButtonLabelProperty, value);
		}

		public static readonly BindableProperty ShowCancelButtonProperty = BindableProperty.Create("ShowCancelButton", typeof(bool), typeof(SiteWalkPopupBase), null, BindingMode.OneWay, null);
		public string ShowCancelButton {
			get { return (string)GetValue(ShowCancelButtonProperty); }
			private set => SetValue(ShowCancelButtonProperty, value);
		}

		/// <summary>
		/// The action run by the cancel button; it defaults to null until a binding supplies one.
		/// </summary>
		public static readonly BindableProperty CancelCommandProperty = BindableProperty.Create("CancelCommand", typeof(ICommand), typeof(SiteWalkPopupBase), null, BindingMode.OneWay, null);
		public ICommand CancelCommand {
			get { return (ICommand)GetValue(CancelCommandProperty); }
			private set => SetValue(CancelCommandProperty, value);
		}

		public static readonly BindableProperty ButtonLabelProperty = BindableProperty.Create("ButtonLabel", typeof(string), typeof(SiteWalkPopupBase), string.Empty, BindingMode.OneWay, null);
		public string ButtonLabel {
			get { return (string)GetValue(ButtonLabelProperty); }
			private set => SetValue(ButtonLabelProperty, value);
		}

		public static readonly BindableProperty ShowButtonProperty = BindableProperty.Create("ShowButton", typeof(bool), typeof(SiteWalkPopupBase), null, BindingMode.OneWay, null);
		public bool ShowButton {
			get { return (bool)GetValue(ShowButtonProperty); }
			private set => SetValue(ShowButtonProperty, value);
		}

		/// <summary>
		/// The action run by the main button, paired with ButtonEnabled and ShowButton below.
		/// </summary>
		public static readonly BindableProperty ButtonCommandProperty = BindableProperty.Create("ButtonCommand", typeof(ICommand), typeof(SiteWalkPopupBase), null, BindingMode.OneWay, null);
		public ICommand ButtonCommand {
			get { return (ICommand)GetValue(ButtonCommandProperty); }
			private set => SetValue(ButtonCommandProperty, value);
		}

		public static readonly BindableProperty ButtonEnabledProperty = BindableProperty.Create("ButtonEnabled", typeof(bool), typeof(SiteWalkPopupBase), null, BindingMode.OneWay, null);
		public bool ButtonEnabled {
			get { return (bool)GetValue(ButtonEnabledProperty); }
			private set => SetValue(ButtonEnabledProperty, value);
		}

		public static readonly BindableProperty IsBusyProperty = BindableProperty.Create("IsBusy", typeof(bool), typeof(SiteWalkPopupBase), null, BindingMode.OneWay, null);
		public bool IsBusy {
			get { return (bool)GetValue(IsBusyProperty); }
			private set => SetValue(IsBusyProperty, value);
		}

		public static readonly BindableProperty IsBlockingBusyProperty = BindableProperty.Create("IsBlockingBusy", typeof(bool), typeof(SiteWalkPopupBase), null, BindingMode.OneWay, null);
		public bool IsBlockingBusy {
			get { return (bool)GetValue(IsBlockingBusyProperty); }
			private set => SetValue(IsBlockingBusyProperty, value);
		}

		/// <summary>
		/// InitializeComponent runs first so the XAML elements exist before BindingContext is
		/// assigned; their bindings then resolve against the view model.
		/// </summary>
		public SiteWalkPopupBase(SiteWalkPopupViewModelBase viewModel) {
			InitializeComponent();
			PopupViewModel = viewModel;
			BindingContext = viewModel;
			// With both flags false, a tap outside the popup or the back button leaves it open, so
			// closing depends on other code such as a bound command.
			CloseWhenBackButtonIsClicked = false;
			CloseWhenBackgroundIsClicked = false;
		}
	}
}

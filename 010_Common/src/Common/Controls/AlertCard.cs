/*
 * Builds a prompt card in code: an icon, a bold title, a message, a Yes button and an optional No
 * button inside a white frame, plus a small close image. Each bindable property pushes its new
 * value straight into one of those child controls, and taps come out as YesClicked or
 * CloseClicked. The card starts hidden and stays hidden until a page calls UpdateVisibility, which
 * copies the overridable ShowAlertCard flag into IsVisible; Dispose only hides it again.
 */
using System;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A dashboard card that asks the user something (an icon, a message, Yes and a close cross).
	/// It is shown only while <see cref="ShowAlertCard"/> says so; the page calls
	/// <see cref="UpdateVisibility"/> when that may have changed.
	/// </summary>
	public class AlertCard : ContentView, IDisposable
	{
		public event EventHandler YesClicked;
		public event EventHandler CloseClicked;

		/// <summary>
		/// The child controls are protected so subclasses can reach them; IconImage starts hidden,
		/// so a subclass that wants an icon must set both its source and IsVisible.
		/// </summary>
		protected readonly Image IconImage;
		protected readonly Label TitleLabel;
		protected readonly Label MessageLabel;
		protected readonly Button YesButton;
		protected readonly Button NoButton;

		/// <summary>
		/// Whether the card should be on screen now.
		/// </summary>
		public virtual bool ShowAlertCard
		{
			// The base card never shows: a subclass must override this before UpdateVisibility can
			// make the card visible.
			get { return false; }
		}

		public static readonly BindableProperty TitleProperty = Create(nameof(Title), typeof(string), null, (card, value) => card.TitleLabel.Text = (string)value);
		public static readonly BindableProperty DescriptionProperty = Create(nameof(Description), typeof(string), null, (card, value) => card.MessageLabel.Text = (string)value);
		/// <summary>
		/// A null value falls back to the localized default, so clearing FirstButtonText restores
		/// Yes instead of leaving an empty button; SecondButtonText does the same with No.
		/// </summary>
		public static readonly BindableProperty FirstButtonTextProperty = Create(nameof(FirstButtonText), typeof(string), null, (card, value) => card.YesButton.Text = (string)value ?? L.T("Yes"));
		public static readonly BindableProperty SecondButtonTextProperty = Create(nameof(SecondButtonText), typeof(string), null, (card, value) => card.NoButton.Text = (string)value ?? L.T("No"));
		public static readonly BindableProperty NoButtonShownProperty = Create(nameof(NoButtonShown), typeof(bool), false, (card, value) => card.NoButton.IsVisible = (bool)value);

		/// <summary>
		/// Wraps BindableProperty.Create so that each change callback casts the bindable to
		/// AlertCard and passes the new value to apply. Callbacks run only on a real change, and
		/// default values never trigger them, so the constructor sets the initial button texts and
		/// visibility itself.
		/// </summary>
		static BindableProperty Create(string name, Type type, object defaultValue, Action<AlertCard, object> apply)
		{
			return BindableProperty.Create(name, type, typeof(AlertCard), defaultValue, propertyChanged: (b, o, n) => apply((AlertCard)b, n));
		}

		public string Title { get { return (string)GetValue(TitleProperty); } set { SetValue(TitleProperty, value); } }
		/// <summary>
		/// The message under the title (XAML names it Description).
		/// </summary>
		public string Message { get { return Description; } set { Description = value; } }
		public string Description { get { return (string)GetValue(DescriptionProperty); } set { SetValue(DescriptionProperty, value); } }
		/// <summary>
		/// The texts of the Yes and No buttons; the No button shows only with <see cref="NoButtonShown"/>.
		/// </summary>
		public string FirstButtonText { get { return (string)GetValue(FirstButtonTextProperty); } set { SetValue(FirstButtonTextProperty, value); } }
		public string SecondButtonText { get { return (string)GetValue(SecondButtonTextProperty); } set { SetValue(SecondButtonTextProperty, value); } }
		public bool NoButtonShown { get { return (bool)GetValue(NoButtonShownProperty); } set { SetValue(NoButtonShownProperty, value); } }

		public AlertCard()
		{
			IconImage = new Image { WidthRequest = 32, HeightRequest = 32, IsVisible = false, VerticalOptions = LayoutOptions.Start };
			TitleLabel = new Label { FontSize = 15, FontAttributes = FontAttributes.Bold, TextColor = CalbedexColors.Black };
			MessageLabel = new Label { FontSize = 14, TextColor = CalbedexColors.GrayDark };
			// These initial texts match the fallbacks that the button text properties use for
			// null.
			YesButton = new Button { Text = L.T("Yes"), BackgroundColor = Color.Transparent, TextColor = CalbedexColors.CalbedexGreen, HorizontalOptions = LayoutOptions.End };
			NoButton = new Button { Text = L.T("No"), BackgroundColor = Color.Transparent, TextColor = CalbedexColors.Gray, HorizontalOptions = LayoutOptions.End, IsVisible = false };
			var close = new Image { Source = "CloseSmall.png", WidthRequest = 20, HeightRequest = 20, VerticalOptions = LayoutOptions.Start };
			// An Image has no Clicked event, so a tap gesture with a command routes the tap to
			// OnCloseClicked.
			close.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnCloseClicked) });
			YesButton.Clicked += (s, e) => OnYesClicked();
			NoButton.Clicked += (s, e) => OnNoClicked();

			// Gives the card its own name scope and registers IconImage under that name, so a
			// FindByName lookup on the card resolves to the image.
			var nameScope = new Xamarin.Forms.Internals.NameScope();
			Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
			((Xamarin.Forms.Internals.INameScope)nameScope).RegisterName(nameof(IconImage), IconImage);

			var texts = new StackLayout { Spacing = 4, HorizontalOptions = LayoutOptions.FillAndExpand, Children = { TitleLabel, MessageLabel, new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, Children = { NoButton, YesButton } } } };
			Content = new Frame
			{
				Padding = 15,
				CornerRadius = 5,
				HasShadow = false,
				BackgroundColor = CalbedexColors.White,
				Content = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 12, Children = { IconImage, texts, close } }
			};
			Padding = new Thickness(10, 5);
			// The card is hidden from the start; only UpdateVisibility can make it visible.
			IsVisible = false;
		}

		protected virtual void OnYesClicked()
		{
			YesClicked?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// No has no event of its own and counts as a close, so CloseClicked handlers see both the
		/// No button and the close image.
		/// </summary>
		protected virtual void OnNoClicked()
		{
			OnCloseClicked();
		}

		protected virtual void OnCloseClicked()
		{
			CloseClicked?.Invoke(this, EventArgs.Empty);
		}

		public void UpdateVisibility()
		{
			IsVisible = ShowAlertCard;
		}

		/// <summary>
		/// This only hides the card; the events keep their handlers.
		/// </summary>
		public void Dispose()
		{
			IsVisible = false;
		}
	}
}

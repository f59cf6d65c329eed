using System;
using Common.DependencyServices;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A thin bar at the top of a page with a message. While listening to connectivity and the
	/// device is offline it tells so instead. Its message shows only while the bar is enabled and has something to say.
	/// </summary>
	public class PageStatusBar : ContentView, IDisposable
	{
		public static readonly BindableProperty MessageProperty =
			BindableProperty.Create(nameof(Message), typeof(string), typeof(PageStatusBar), null, propertyChanged: (b, o, n) => ((PageStatusBar)b).Update());

		public static readonly BindableProperty MessageColorProperty =
			BindableProperty.Create(nameof(MessageColor), typeof(Color), typeof(PageStatusBar), Color.White, propertyChanged: (b, o, n) => ((PageStatusBar)b).Update());

		public static readonly BindableProperty MessageBackgroundColorProperty =
			BindableProperty.Create(nameof(MessageBackgroundColor), typeof(Color), typeof(PageStatusBar), CalbedexColors.Gray, propertyChanged: (b, o, n) => ((PageStatusBar)b).Update());

		public static readonly BindableProperty ListenToConnectivityChangesProperty =
			BindableProperty.Create(nameof(ListenToConnectivityChanges), typeof(bool), typeof(PageStatusBar), true, propertyChanged: (b, o, n) => ((PageStatusBar)b).Update());

		readonly Label MessageLabel;
		bool IsDisposed;

		public string Message
		{
			get { return (string)GetValue(MessageProperty); }
			set { SetValue(MessageProperty, value); }
		}

		public Color MessageColor
		{
			get { return (Color)GetValue(MessageColorProperty); }
			set { SetValue(MessageColorProperty, value); }
		}

		public Color MessageBackgroundColor
		{
			get { return (Color)GetValue(MessageBackgroundColorProperty); }
			set { SetValue(MessageBackgroundColorProperty, value); }
		}

		public bool ListenToConnectivityChanges
		{
			get { return (bool)GetValue(ListenToConnectivityChangesProperty); }
			set { SetValue(ListenToConnectivityChangesProperty, value); }
		}

		/// <summary>
		/// The text the bar shows now: the offline notice while listening and offline, else the message.
		/// </summary>
		public string DisplayedMessage { get; private set; }

		public PageStatusBar()
		{
			MessageLabel = new Label { FontSize = 13, HorizontalTextAlignment = TextAlignment.Center, Margin = new Thickness(10, 4) };
			Content = MessageLabel;
			PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == nameof(IsEnabled))
					Update();
			};
			Update();
		}

		/// <summary>
		/// Checks connectivity again and redraws the bar.
		/// </summary>
		public void Update()
		{
			if (IsDisposed || MessageLabel == null)
				return;

			var offline = ListenToConnectivityChanges && !IsInternetAvailable();
			DisplayedMessage = offline ? L.T("No internet connection") : Message;

			MessageLabel.Text = DisplayedMessage;
			MessageLabel.TextColor = offline ? Color.White : MessageColor;
			BackgroundColor = offline ? CalbedexColors.GrayDark : MessageBackgroundColor;
			MessageLabel.IsVisible = IsEnabled && !string.IsNullOrEmpty(DisplayedMessage);
		}

		static bool IsInternetAvailable()
		{
			try
			{
				return DependencyServiceFactory.AppUtils?.IsInternetAvailable() ?? true;
			}
			catch (InvalidOperationException)
			{
				// No platform services yet (outside the app): count as online.
				return true;
			}
		}

		public void Dispose()
		{
			IsDisposed = true;
		}
	}
}

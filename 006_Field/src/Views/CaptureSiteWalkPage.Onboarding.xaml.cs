/*
 * Adds camera onboarding and start-location helpers to the site walk capture page. A small handler
 * object carries the page, the chosen camera and the onboarding popup. Its click handler closes
 * the popup and then opens the recording popup for that camera. Its Popped handler detaches both
 * subscriptions once the popup closes. Start-location selection opens a drawing page wired to
 * start-location callbacks, and a static builder produces the bound layout for one help text
 * entry.
 */
using System;
using Common.Extensions;
using Common.Models;
using Common.Utilities;
using Field.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using SelectionMode = Field.ViewModels.SelectionMode;

namespace Field.Views
{
	public partial class CaptureSiteWalkPage : Common.Controls.ExtendedContentPage, IComposePage
	{
		/// <summary>
		/// Holds the state the popup event handlers need, so the same delegates that were
		/// subscribed can later be unsubscribed.
		/// </summary>
		private sealed class CameraOnboardingHandlers
		{
			public CaptureSiteWalkPage page;
			public Camera360 selectedCamera;
			public SitewalkCameraOnboardingPopUp cameraOnboardingPage;

			internal async void OnStartRecordingClicked(object sender, EventArgs e)
			{
				// The onboarding popup is removed before the recording popup is pushed, so the two
				// popups are not open at the same time.
				await PopupNavigation.Instance.PopAsync();
				await page.PushRecordingPopUp(selectedCamera);
			}

			internal void OnPopped(object sender, EventArgs e)
			{
				// Both handlers are removed when the popup closes, so the popup no longer holds
				// references to this object.
				cameraOnboardingPage.StartRecordingClicked -= OnStartRecordingClicked;
				cameraOnboardingPage.Popped -= OnPopped;
			}
		}

		private async void ShowStartLocationSelection()
		{
			// The drawing page receives both current locations but opens in start-location mode,
			// and the chosen point comes back through LocationSelected.
			DrawingPage drawingPage = new DrawingPage(ViewModel.StartLocation, ViewModel.EndLocation, SelectionMode.StartLocation);
			drawingPage.LocationSelected += DrawingPage_OnStartLocationSelected;
			drawingPage.Popped += DrawingPageForStartLocation_OnPopped;
			await Navigation.PushAsyncFixed(drawingPage);
			// Raised only after the push has finished, so bindings on the primary button text read
			// it again.
			OnPropertyChanged("PrimaryButtonText");
		}

		/// <summary>
		/// Builds the template view for one help text entry, and its bindings expect the item to
		/// expose Image, Header and Text.
		/// </summary>
		private static View CreateHelpTextItemView()
		{
			Grid grid = new Grid
			{
				AutomationId = "CaptureSiteWalkHelpText",
				Padding = new Thickness(5, 0, 10, 0),
				BackgroundColor = Color.Transparent,
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star }
				},
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				}
			};

			Image image = new Image
			{
				Aspect = Aspect.AspectFit,
				WidthRequest = 56,
				HeightRequest = 56,
				Margin = new Thickness(3, 3, 10, 0),
				VerticalOptions = LayoutOptions.Start
			};
			Grid.SetRow(image, 0);
			Grid.SetColumn(image, 0);
			// The icon spans both rows, so the header and body text stack beside it in the second
			// column.
			Grid.SetRowSpan(image, 2);
			image.SetBinding(Image.SourceProperty, "Image");
			image.SetValue(ImageExtensions.TintColorProperty, CalbedexColors.Black);
			grid.Children.Add(image);

			Label headerLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = CalbedexColors.Black,
				FontAttributes = FontAttributes.Bold
			};
			Grid.SetRow(headerLabel, 0);
			Grid.SetColumn(headerLabel, 1);
			headerLabel.SetBinding(Label.TextProperty, "Header");
			grid.Children.Add(headerLabel);

			Label textLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = CalbedexColors.Gray
			};
			Grid.SetRow(textLabel, 1);
			Grid.SetColumn(textLabel, 1);
			textLabel.SetBinding(Label.TextProperty, "Text");
			grid.Children.Add(textLabel);

			return grid;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BIMProxy;
using Common.AR;
using Common.BimEngine;
using Common.Controls;
using Common.Extensions;
using Common.Utilities;
using Common.ViewModels;
using RalsaRo.Geometry3D;
using Xamarin.Forms;

namespace Common.Views
{
	/// <summary>
	/// The augmented reality page over the building model: the model (<see cref="ThreeDView"/>)
	/// drawn over the camera picture, moved by the platform's AR service (<see cref="AR"/>). Tapping
	/// an element picks it (<see cref="SetupPickInfoUI"/>): the app's page names it
	/// (<see cref="GetElementName"/>) and shows it in <see cref="Callout3D"/>. When the page closes,
	/// <see cref="IsPositionChanged"/> tells whether AR moved the view, and the selection holds the
	/// new position. The app's pages call <see cref="OnSleep"/>/<see cref="OnResume"/> as the app
	/// goes to the background and back.
	/// </summary>
	public class ARPageBase : ExtendedContentPage
	{
		static ARPageBase s_current;

		public ARViewModelBase ViewModel { get; }

		/// <summary>
		/// The platform's AR service; null where the device has none.
		/// </summary>
		protected IAugmentedRealityService AR { get; }

		protected Controller Controller { get; } = new Controller();

		protected MappingUpdater Mapping { get; } = new MappingUpdater();

		protected Grid MainGrid { get; }

		protected ThreeDView ThreeDView { get; }

		/// <summary>
		/// The picked element's sheet; made by <see cref="CreateCallout3D"/>.
		/// </summary>
		protected BottomSheetAR Callout3D { get; set; }

		/// <summary>
		/// AR moved the view away from where it started.
		/// </summary>
		public bool IsPositionChanged { get; private set; }

		/// <summary>
		/// Whether AR runs (the service is set up and tracking).
		/// </summary>
		public bool IsARRunning { get; private set; }

		readonly Label _statusLabel;
		Double3 _startTranslation;
		Double3? _startWorldPosition;

		public ARPageBase(ARViewModelBase viewModel)
		{
			ViewModel = viewModel;
			this.SetViewModel(viewModel);
			NavigationPage.SetHasNavigationBar(this, false);
			AR = AugmentedReality.Service;

			ThreeDView = new ThreeDView(null);
			if (viewModel.FreeModelData != null)
				ThreeDView.SetScene(viewModel.FreeModelData);
			ThreeDView.ElementSelected += (s, id) => SetupPickInfoUI(id);

			_statusLabel = new Label { TextColor = Color.White, BackgroundColor = Color.FromRgba(0, 0, 0, 0.5), Padding = new Thickness(12), HorizontalTextAlignment = TextAlignment.Center, VerticalOptions = LayoutOptions.Start, IsVisible = false };
			var closeButton = new ImageButton { Source = "Close.png", WidthRequest = 40, HeightRequest = 40, BackgroundColor = Color.Transparent, HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Start, Margin = new Thickness(8), Command = viewModel.CloseCommand };

			MainGrid = new Grid { Children = { ThreeDView, _statusLabel, closeButton } };
			Content = MainGrid;
		}

		/// <summary>
		/// The app went to the background: AR pauses.
		/// </summary>
		public static void OnSleep()
		{
			s_current?.AR?.OnPause();
		}

		/// <summary>
		/// The app came back: AR goes on.
		/// </summary>
		public static void OnResume()
		{
			s_current?.AR?.OnResume();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
			s_current = this;
			if (!IsARRunning)
				StartAR();
		}

		void StartAR()
		{
			if (AR == null)
			{
				ShowStatus(L.T(AugmentedReality.NoServiceReason));
				return;
			}

			Controller.UIRotation = AR.GetUIRotation();
			AR.IsARAvailable(
				() => Device.BeginInvokeOnMainThread(async () =>
				{
					if (ViewModel.AutoStartDelay > 0)
						await Task.Delay(TimeSpan.FromSeconds(ViewModel.AutoStartDelay));
					if (!AR.Init(Controller, Mapping, status => ShowStatus(GetStatusText(status))))
						return;
					_startTranslation = Controller.APITranslation;
					_startWorldPosition = ViewModel.Selection?.WorldPosition;
					IsARRunning = true;
					AR.OnResume();
					ShowStatus(null);
					await CheckBuilding();
				}),
				status => ShowStatus(GetStatusText(status)));
		}

		/// <summary>
		/// AR places the model on the building's levels and rooms; a building the model has no rooms
		/// for is reported (<see cref="ReportErrorOnBuilding"/>).
		/// </summary>
		async Task CheckBuilding()
		{
			var levels = await GetBimLevels();
			var rooms = await GetBimRooms();
			if (levels != null && rooms != null && rooms.Count == 0)
				ReportErrorOnBuilding();
		}

		static string GetStatusText(ARStatus status)
		{
			switch (status)
			{
				case ARStatus.NoCameraFound:
					return L.T("The camera is not available");
				case ARStatus.InstallARError:
					return L.T("Augmented reality could not be installed");
				default:
					return L.T("This device does not support AR");
			}
		}

		void ShowStatus(string text)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				_statusLabel.Text = text;
				_statusLabel.IsVisible = !string.IsNullOrEmpty(text);
			});
		}

		/// <summary>
		/// Makes <see cref="Callout3D"/> (once); the app's page sets its buttons.
		/// </summary>
		protected virtual void CreateCallout3D()
		{
			if (Callout3D == null)
				Callout3D = new BottomSheetAR();
		}

		/// <summary>
		/// An element was picked: it becomes the selection, with where it was hit, and its sheet opens.
		/// </summary>
		protected virtual void SetupPickInfoUI(int pickInfoID)
		{
			if (ViewModel.Selection == null)
				return;

			ViewModel.Selection.ElementID = pickInfoID;
			ViewModel.Selection.TargetPosition = ThreeDView.ClickPosition;
			ViewModel.Selection.ClickDirection = ThreeDView.ClickDirection;

			var (elementName, elementColor) = GetElementName(pickInfoID);

			CreateCallout3D();
			if (Callout3D.Parent == null)
				MainGrid.Children.Add(Callout3D);
			Callout3D.Show(elementName, elementColor);
			UpdateElementProperties();
		}

		/// <summary>
		/// The caption and colour an element is shown with; the app's page looks them up.
		/// </summary>
		protected virtual (string elementName, Color elementColor) GetElementName(int elementID)
		{
			return (string.Empty, Color.Default);
		}

		/// <summary>
		/// Reads the picked element's properties into the selection; done by the app's page.
		/// </summary>
		protected virtual void UpdateElementProperties()
		{
		}

		protected virtual Task<List<ViewLevel>> GetBimLevels()
		{
			return Task.FromResult<List<ViewLevel>>(null);
		}

		protected virtual Task<List<ResponseRoom>> GetBimRooms()
		{
			return Task.FromResult<List<ResponseRoom>>(null);
		}

		/// <summary>
		/// The model has no rooms for the building AR places it in; the app's page reports it.
		/// </summary>
		protected virtual void ReportErrorOnBuilding()
		{
		}

		/// <summary>
		/// The primary button of the sheet; the app's page starts a registration (or hands back the
		/// location).
		/// </summary>
		public virtual void CreateRegistration()
		{
		}

		/// <summary>
		/// The screenshot button; the app's page takes and hands on the picture.
		/// </summary>
		public virtual void TakeScreenShot_Clicked(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Takes a picture of the view (model over camera); <paramref name="taken"/> gets it once.
		/// </summary>
		protected void TakeScreenshot(Action<byte[]> taken)
		{
			EventHandler<byte[]> handler = null;
			handler = (s, image) =>
			{
				ThreeDView.ScreenshotTaken -= handler;
				taken?.Invoke(image);
			};
			ThreeDView.ScreenshotTaken += handler;
			ThreeDView.TakeScreenshot();
		}

		/// <summary>
		/// Hides the picked element (peels it away) so what is behind it can be picked.
		/// </summary>
		protected void Peel()
		{
			var selection = ViewModel.Selection;
			if (selection == null || string.IsNullOrEmpty(selection.ElementUniqueID))
				return;
			if (selection.PeeledUniqueIDs == null)
				selection.PeeledUniqueIDs = new List<string>();
			if (!selection.PeeledUniqueIDs.Contains(selection.ElementUniqueID))
				selection.PeeledUniqueIDs.Add(selection.ElementUniqueID);
			CloseCallout3D();
		}

		/// <summary>
		/// No element picked any more.
		/// </summary>
		protected void DeselectElement()
		{
			ThreeDView.DeselectElement(true);
			if (ViewModel.Selection != null)
			{
				ViewModel.Selection.ElementID = 0;
				ViewModel.Selection.ElementName = null;
				ViewModel.Selection.ElementUniqueID = null;
			}
		}

		protected void CloseCallout3D()
		{
			Callout3D?.Hide();
		}

		/// <summary>
		/// Where AR took the view is kept in the selection (from where AR started), so the page below
		/// can follow it once this page is gone.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
			if (!IsARRunning || ViewModel.Selection == null)
				return;
			var moved = Controller.APITranslation - _startTranslation;
			if (moved.Length() > 0)
			{
				ViewModel.Selection.WorldPosition = (_startWorldPosition ?? Double3.Zero) + moved;
				IsPositionChanged = true;
			}
		}

		protected override void DisposePage()
		{
			if (IsARRunning)
			{
				AR?.Stop();
				IsARRunning = false;
			}
			if (s_current == this)
				s_current = null;
			ThreeDView.Dispose();
			base.DisposePage();
		}
	}
}

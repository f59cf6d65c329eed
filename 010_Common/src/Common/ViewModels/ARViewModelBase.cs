using System.Collections.Generic;
using System.Windows.Input;
using Common.BimEngine;
using Common.Models;
using Xamarin.Forms;

namespace Common.ViewModels
{
	/// <summary>
	/// View model of the augmented reality (TwinBIM) page: what the 3D view showed when AR was
	/// opened (selection, loaded model, filters, the picked floor point) and how AR starts. It is a
	/// snapshot, so the AR page does not follow later changes of the drawing page.
	/// </summary>
	public class ARViewModelBase : ViewModelBase
	{
		public BimSelectionBase Selection { get; }

		public Loader.LoadedModelData FreeModelData { get; }

		public int BaseFilterID { get; }

		public List<int> ViewFilterIDs { get; }

		public ElementFilter ElementFilter { get; }

		public List<Property3DFilter> PropertyFilters { get; }

		/// <summary>
		/// The site's element ID property (what identifies an element to the user).
		/// </summary>
		public string ElementIDProperty { get; }

		/// <summary>
		/// The point below the user in the model where AR places the model.
		/// </summary>
		public PickInfo PickInfo { get; }

		/// <summary>
		/// Seconds before AR starts by itself.
		/// </summary>
		public int AutoStartDelay { get; }

		/// <summary>
		/// How far away the model is drawn (null: no limit).
		/// </summary>
		public double? ModelMaxDistance { get; }

		/// <summary>
		/// AR was opened to take a screen capture for a registration.
		/// </summary>
		public bool IsScreenCapture { get; }

		/// <summary>
		/// Closes the AR page (shown modally).
		/// </summary>
		public ICommand CloseCommand { get; }

		public ARViewModelBase(BimSelectionBase selection, Loader.LoadedModelData freeModelData, int baseFilterID, List<int> viewFilterIDs,
			ElementFilter elementFilter, List<Property3DFilter> propertyFilters, string elementIDProperty, PickInfo pickInfo,
			int autoStartDelay, double? modelMaxDistance, bool isScreenCapture)
		{
			Selection = selection;
			FreeModelData = freeModelData;
			BaseFilterID = baseFilterID;
			ViewFilterIDs = viewFilterIDs ?? new List<int>();
			ElementFilter = elementFilter;
			PropertyFilters = propertyFilters ?? new List<Property3DFilter>();
			ElementIDProperty = elementIDProperty;
			PickInfo = pickInfo;
			AutoStartDelay = autoStartDelay;
			ModelMaxDistance = modelMaxDistance;
			IsScreenCapture = isScreenCapture;
			CloseCommand = new Command(async () =>
			{
				if (Navigation != null)
				{
					await Navigation.PopModalAsync();
				}
			});
		}
	}
}

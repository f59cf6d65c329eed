using System;
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Common.DependencyServices;

namespace Common.Models
{
	/// <summary>
	/// How a photo form entry gets its photos: from the device's picker, up to
	/// <see cref="MaxPhotoCount"/> in all, plus the app's own extra sources
	/// (<see cref="GetAdditionalActions"/>), which <see cref="AdditionalActionClicked"/> carries out.
	/// </summary>
	public class PhotoManagerBase
	{
		/// <summary>
		/// Told of an extra source the user picked, with a callback for photos to edit first and one
		/// for photos to add as they are.
		/// </summary>
		public Action<ActionSheetItem, Action<List<DocumentFile>>, Action<List<DocumentFile>>> AdditionalActionClicked { get; set; }

		public virtual int MaxPhotoCount => 20;

		/// <summary>
		/// Extra sources offered beside camera and library; null for none.
		/// </summary>
		public virtual List<ActionSheetItem> GetAdditionalActions()
		{
			return null;
		}

		/// <summary>
		/// How many more photos fit next to the ones there are.
		/// </summary>
		public int RemainingCount(int existingCount)
		{
			return Math.Max(0, MaxPhotoCount - existingCount);
		}

		/// <summary>
		/// Opens the device's photo picker for as many photos as still fit and hands the picked ones on.
		/// </summary>
		public virtual void PickPhotos(int existingCount, Action<List<DocumentFile>> add)
		{
			var remaining = RemainingCount(existingCount);
			if (remaining == 0)
				return;

			DependencyServiceFactory.PhotoUtil?.ShowPhotoPicker(photos =>
			{
				if (photos != null && photos.Count > 0)
					add(photos.Take(remaining).Cast<DocumentFile>().ToList());
			}, ImageQuality.Low, remaining);
		}
	}
}

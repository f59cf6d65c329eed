/*
 * Renders a file-store cell through a reusable FileStoreCellViewGroup. GetCellCore either builds a
 * new view group or refreshes a recycled one from the cell. OnCellPropertyChanged then pushes each
 * changed cell property into the matching targeted update on that view group. The renderer keeps
 * only the view it returned last, so live updates reach that view.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Common.Controls.Cells;
using Common.Droid.Utilities;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.Cells.FileStoreCell), typeof(Common.Droid.CustomRenderers.Cells.FileStoreCellRenderer))]

namespace Common.Droid.CustomRenderers.Cells {
	class FileStoreCellRenderer : CellRenderer {
		FileStoreCellViewGroup fileStoreCellView;

		protected override Android.Views.View GetCellCore(Cell item, Android.Views.View convertView, ViewGroup parent, Context context) {
			FileStoreCell fileStoreCell = (FileStoreCell)item;
			 // Stored in the base Cell property so OnCellPropertyChanged can read the cell's
			 // current values later.
			 Cell = fileStoreCell;

			var listView = (Android.Widget.ListView)parent;
			listView.SetSelector(Resource.Drawable.selectable_item_background);
			listView.SetDrawSelectorOnTop(true);

			// convertView is reused only when it is already a FileStoreCellViewGroup; any other
			// recycled view is replaced by a new one.
			fileStoreCellView = convertView as FileStoreCellViewGroup;
			if (fileStoreCellView == null) {
				fileStoreCellView = new FileStoreCellViewGroup(context, fileStoreCell);
			} else {
				fileStoreCellView.UpdateUI(fileStoreCell);
			}

			return fileStoreCellView;
		}

		protected override void OnCellPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			base.OnCellPropertyChanged(sender, e);

			// Property changes that arrive before any view has been built are ignored.
			if(fileStoreCellView == null) {
				return;
			}

			FileStoreCell fileStoreCell = (FileStoreCell)Cell;

			// Each case refreshes a single part of the row instead of calling UpdateUI; property
			// names not listed cause no view update.
			switch (e.PropertyName) {
				case nameof(FileStoreCell.Icon):
					fileStoreCellView.UpdateIcon(fileStoreCell.Icon);
					break;
				case nameof(FileStoreCell.IconTintColor):
					fileStoreCellView.UpdateIconTintColor(fileStoreCell.IconTintColor);
					break;
				case nameof(FileStoreCell.Text):
					fileStoreCellView.UpdateText(fileStoreCell.Text);
					break;
				case nameof(FileStoreCell.TextColor):
					fileStoreCellView.UpdateTextColor(fileStoreCell.TextColor);
					break;
				case nameof(FileStoreCell.Description):
					fileStoreCellView.UpdateDescription(fileStoreCell.Description);
					break;
				case nameof(FileStoreCell.Detail):
					fileStoreCellView.UpdateDetail(fileStoreCell.Detail);
					break;
				case nameof(FileStoreCell.ShowDrawing):
					fileStoreCellView.UpdateDrawingVisibility(fileStoreCell.ShowDrawing);
					break;
				case nameof(FileStoreCell.ShowDropDown):
					fileStoreCellView.UpdateDropDownVisibility(fileStoreCell.ShowDropDown);
					break;
				case nameof(FileStoreCell.OfflineStatusIcon):
					fileStoreCellView.UpdateOfflineStatusIcon(fileStoreCell.OfflineStatusIcon);
					break;
				case nameof(FileStoreCell.ShowStatusIcon):
					fileStoreCellView.UpdateStatusIconVisibility(fileStoreCell.ShowStatusIcon);
					break;
				case nameof(FileStoreCell.OfflineIsBusy):
					fileStoreCellView.UpdateOfflineIsBusy(fileStoreCell.OfflineIsBusy);
					break;
			}
		}
	}
}

/*
 * Wraps one file store folder, file or custom filter in a bindable list row, with the source
 * object kept in Data. Each From factory copies the display fields and then calls UpdateStatus.
 * UpdateStatus asks FileOfflineManager for the offline status of a file or folder, maps it to an
 * icon and a busy flag, and for folders recomputes Detail from the cached folder sizes.
 * ShowStatusIcon is notified only from UpdateStatus, so setting OfflineStatusIcon alone does not
 * refresh it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Common.Annotations;
using Common.Utilities;
using Field.ModuleFileStore.Caching;
using Field.ModuleFileStore.Utilities;
using Field.Service;
using Xamarin.Forms;

namespace Field.ModuleFileStore.ViewModels
{
	public class FileStoreListItem : INotifyPropertyChanged
	{
		private string _Detail;
		private string _OfflineStatusIcon;
		private bool _OfflineIsBusy;

		public event PropertyChangedEventHandler PropertyChanged;

		public string Icon { get; set; }
		public string Text { get; set; }
		public string Description { get; set; }

		public string Detail
		{
			get => _Detail;
			set
			{
				_Detail = value;
				// HasDetail is computed from Detail, so both names are raised to keep bound views
				// consistent.
				OnPropertyChanged(nameof(Detail));
				OnPropertyChanged(nameof(HasDetail));
			}
		}

		public object Data { get; set; }
		public bool ShowDrawing { get; set; }

		/// <summary>
		/// Only file and folder rows get a drop-down; custom filter rows never do. This is not
		/// notified, so it relies on Data being set before binding.
		/// </summary>
		public bool ShowDropDown => Data is APP_FileStoreFile || Data is APP_FileStoreFolder;

		public string OfflineStatusIcon
		{
			get => _OfflineStatusIcon;
			set
			{
				_OfflineStatusIcon = value;
				OnPropertyChanged(nameof(OfflineStatusIcon));
			}
		}

		public bool OfflineIsBusy
		{
			get => _OfflineIsBusy;
			set
			{
				_OfflineIsBusy = value;
				OnPropertyChanged(nameof(OfflineIsBusy));
			}
		}

		public APP_FileStoreFolderTypeEnum FolderType { get; set; }

		public bool ShowStatusIcon => !string.IsNullOrEmpty(OfflineStatusIcon);

		private bool HasDetail => !string.IsNullOrEmpty(Detail);

		public void UpdateStatus()
		{
			// Data that is neither a file nor a folder, such as a custom filter, keeps None and is
			// still mapped to an icon below.
			var offlineStatus = OfflineStatus.None;

			if (Data is APP_FileStoreFile file)
			{
				offlineStatus = FileOfflineManager.Instance.GetStatus(file);
			}
			else if (Data is APP_FileStoreFolder folder)
			{
				offlineStatus = FileOfflineManager.Instance.GetStatus(folder);
			}

			var offlineIcon = FileOfflineManager.Instance.GetIcon(offlineStatus);
			OfflineStatusIcon = offlineIcon.Image;
			OfflineIsBusy = offlineIcon.IsBusy;
			OnPropertyChanged(nameof(ShowStatusIcon));

			// This overwrites any Detail set by the folder factory, because From calls
			// UpdateStatus right after construction.
			if (Data is APP_FileStoreFolder fo)
			{
				if (Field.Caching.ProjectCache.Instance.GetFileStoreFolderCache(FolderType).SelectedFolderAndSubFolderIDs.Contains(fo.ID))
				{
					// Sums the Size of the folder's subfolders as returned by GetSubFolders(fo.ID,
					// true, true). For example, sizes 1024 and 2048 give 3072, which
					// FormatFileSize then formats; a total below 1 shows an empty Detail.
					var size = Field.Caching.ProjectCache.Instance.GetFileStoreFolderCache(FolderType).GetSubFolders(fo.ID, true, true).Sum(f => f.Size);
					Detail = size < 1 ? "" : FileUtilities.FormatFileSize(size);
				}
				else
				{
					// A folder outside the selected set always shows no size.
					Detail = "";
				}
			}
		}

		/// <summary>
		/// Folders with no files are drawn gray. Their Detail is replaced by UpdateStatus.
		/// </summary>
		public static FileStoreListItem From(APP_FileStoreFolder folder, APP_FileStoreFolderTypeEnum type)
		{
			var item = new FileStoreListItem()
			{
				Text = folder.Name,
				Detail = folder.Detail,
				Icon = FileStoreUtilities.GetIcon(folder),
				Data = folder,
				TextColor = folder.ContainsFiles ? CalbedexColors.Black : CalbedexColors.Gray,
				FolderType = type
			};

			item.UpdateStatus();
			return item;
		}

		/// <summary>
		/// File rows keep file.Detail, since UpdateStatus changes Detail only for folders. The
		/// drawing marker appears only when the file has a DrawingID.
		/// </summary>
		public static FileStoreListItem From(APP_FileStoreFile file, APP_FileStoreFolderTypeEnum type)
		{
			var item = new FileStoreListItem
			{
				Text = file.Filename,
				Description = file.Description,
				Detail = file.Detail,
				Icon = file.GetIcon(),
				Data = file,
				ShowDrawing = file.DrawingID.HasValue,
				FolderType = type
			};

			item.UpdateStatus();
			return item;
		}

		/// <summary>
		/// Filter rows have no offline status, so UpdateStatus gives them the icon for None.
		/// </summary>
		public static FileStoreListItem From(APP_FileStoreCustomFilter filter, APP_FileStoreFolderTypeEnum type)
		{
			var item = new FileStoreListItem
			{
				Text = filter.Name,
				Icon = FileStoreUtilities.GetFilterIcon(),
				IconTintColor = FileStoreUtilities.GetFilterIconTintColor(),
				Data = filter,
				TextColor = CalbedexColors.Black,
				FolderType = type
			};

			item.UpdateStatus();
			return item;
		}

		[NotifyPropertyChangedInvocator]
		protected virtual void OnPropertyChanged([CallerMemberName] string name = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
		}

		/// <summary>
		/// Transparent by default, so only filter rows get a tint.
		/// </summary>
		public Color IconTintColor { get; set; } = Color.Transparent;

		public Color TextColor { get; set; } = CalbedexColors.Black;
	}
}

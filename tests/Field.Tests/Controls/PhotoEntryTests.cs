/*
 * Checks PhotoFormEntry with a manager that allows two photos. Adding three keeps two in the bound
 * collection. Deleting one removes it and passes it to ItemDeleted. The entry works on the
 * ObservableCollection it finds through the Photos property name.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Common.Controls.Form.Entries;
using Common.Models;
using Common.ViewModels;
using Field.Tests.Views;
using Xunit;

namespace Field.Tests.Controls
{
	public class PhotoEntryTests
	{
		class TwoPhotoManager : PhotoManagerBase
		{
			public override int MaxPhotoCount => 2;
		}

		class PhotosViewModel : BindableViewModel
		{
			ObservableCollection<DocumentFile> _Photos = new ObservableCollection<DocumentFile>();
			public ObservableCollection<DocumentFile> Photos { get { return _Photos; } set { _Photos = value; OnPropertyChanged(); } }
		}

		public PhotoEntryTests()
		{
			FormsTestPlatform.Init();
		}

		[Fact]
		public void PhotosAreAddedUpToTheManagersMaximumAndDeletedWithNotice()
		{
			var viewModel = new PhotosViewModel();
			var entry = new PhotoFormEntry(null, new TwoPhotoManager(), viewModel, nameof(PhotosViewModel.Photos));
			var deleted = new List<DocumentFile>();
			entry.ItemDeleted = deleted.Add;
			var first = new DocumentFile();

			// Photos beyond MaxPhotoCount are left out. The first is kept, since it is deleted
			// next.
			entry.AddPhotos(new List<DocumentFile> { first, new DocumentFile(), new DocumentFile() });
			Assert.Equal(2, viewModel.Photos.Count);

			entry.DeletePhoto(first);
			// Deleting removes the photo from the view model's collection itself, not just from
			// the entry.
			Assert.Single(viewModel.Photos);
			Assert.Equal(new[] { first }, deleted);
		}
	}
}

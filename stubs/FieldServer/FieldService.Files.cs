// Stands in for the app's service: the file store (the Files folder tree of a project with its files: listing,
// search, a file's information, the offline manager's log and updates, uploading a file) and the file-store flags of
// the project item. A file's bytes are served at files/<guid>/<file name> (ServerHost), where DownloadURL3 points: the
// app keeps and shares a downloaded file with the extension of its address.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Field.Service;

namespace FieldServer
{
	public partial class FieldService
	{
		partial void SetFileFlags(ProjectItem item)
		{
			var files = project.Modules.Contains(CalbedexFieldModuleEnum.FileStore);
			item.FilesEnabled = files;
			item.CanWriteBoxFiles = files && project.Folders.Any(f => f.CanWrite);
			item.CanUploadBoxFiles = files && project.Folders.Any(f => f.CanWrite);
			item.PlanningEnabled = project.Activities.Count > 0;
		}

		/// <summary>
		/// The project's Files folders (the file store has no other folder types here); none when the caller's log is
		/// the latest, as nothing has changed since.
		/// </summary>
		public ResponseResult FileStoreGetFolders2(APP_FileStoreFolderTypeEnum type, int latestLogID)
		{
			var folders = StoreFolders(type).ToList();
			return new ResponseResult
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_FileStoreFolderResult
				{
					LatestLogID = project.FileLogID,
					Folders = latestLogID != 0 && latestLogID == project.FileLogID ? null : folders.Select(AppFolder).ToList(),
					CustomFilterFolders = new List<APP_FileStoreCustomFilterFolder>(),
				},
			};
		}

		public ResponseListAPP_FileStoreFile FileStoreGetFiles2(APP_FileStoreFolderTypeEnum type, int folderID)
		{
			var folder = StoreFolders(type).FirstOrDefault(f => f.ID == folderID) ?? throw new CommandFailure(InvalidInput, "unknown folder " + folderID);
			return FileList(project.Files.Where(f => f.Folder == folder));
		}

		/// <summary>
		/// Files whose name or caption holds the search (quotes taken off), or, searching in documents, whose text does;
		/// in the container folder alone or in it and every folder under it.
		/// </summary>
		public ResponseAPP_FileStoreSearch FileStoreSearch3(string search, APP_FileStoreFolderTypeEnum type, int containerID, bool onlyThisFolder, bool searchInDocuments)
		{
			var text = (search ?? "").Trim().Trim('"').Trim();
			if (text.Length == 0)
				throw new CommandFailure(InvalidInput, "nothing to search for");
			var container = StoreFolders(type).FirstOrDefault(f => f.ID == containerID) ?? throw new CommandFailure(InvalidInput, "unknown folder " + containerID);
			bool Has(string value) => value?.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
			var found = project.Files.Where(f => (onlyThisFolder ? f.Folder == container : Within(f.Folder, container))
				&& (Has(f.FileName) || Has(f.Caption) || searchInDocuments && f.FileName.EndsWith(".txt", StringComparison.OrdinalIgnoreCase) && Has(Encoding.UTF8.GetString(f.Content.Data))));
			return new ResponseAPP_FileStoreSearch
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_FileStoreSearch { Files = found.Select(AppFile).ToList() },
			};
		}

		/// <summary>
		/// A file by its upload (the file's own ID, as the older app names it).
		/// </summary>
		public ResponseAPP_FileInformation FileStoreGetFileInformation3(int uploadID, APP_FileStoreFolderTypeEnum type, int? listID)
		{
			return FileInformation(project.Files.FirstOrDefault(f => f.ID == uploadID), uploadID);
		}

		public ResponseAPP_FileInformation FileStoreGetFileInformation4(int areaFileRevisionID, APP_FileStoreFolderTypeEnum type, int? listID)
		{
			return FileInformation(project.Files.FirstOrDefault(f => f.RevisionID == areaFileRevisionID), areaFileRevisionID);
		}

		ResponseAPP_FileInformation FileInformation(ServerFile file, int id)
		{
			if (file == null)
				throw new CommandFailure(InvalidInput, "unknown file " + id);
			return new ResponseAPP_FileInformation
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_FileInformation { File = AppFile(file), Properties = new List<PropertyValue>() },
			};
		}

		public ResponseInt FileStoreGetLatestLogID()
		{
			return new ResponseInt { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = project.FileLogID };
		}

		/// <summary>
		/// For the offline manager: the files in the folders and files it keeps offline, those newer than the copies
		/// it has (updated), and the copies it has of files that are gone (removed).
		/// </summary>
		public ResponseAPP_FileStoreUpdatedFiles FileStoreGetUpdatedFiles4(APP_FileStoreUpdatedFilesData data)
		{
			if (data == null)
				throw new CommandFailure(InvalidInput, "no data");
			var offline = data.FilesEnabled
				? project.Files.Where(f => data.FolderIDs?.Contains(f.Folder.ID) == true || data.AreaFileIDs?.Contains(f.ID) == true).ToList()
				: new List<ServerFile>();
			var existing = data.ExistingFiles ?? new List<APP_FileStoreFileReference>();
			return new ResponseAPP_FileStoreUpdatedFiles
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_FileStoreUpdatedFiles
				{
					Files = offline.Select(AppFile).ToList(),
					PublishedFiles = new List<APP_FileStoreFile>(),
					DistributionListFiles = new List<APP_FileStoreFile>(),
					VersionSetFiles = new List<APP_FileStoreFile>(),
					UpdatedFiles = offline.Where(f => !existing.Any(e => e.AreaFileID == f.ID && e.AreaFileRevisionID == f.RevisionID)).Select(AppFile).ToList(),
					RemovedFiles = existing.Where(e => !project.Files.Any(f => f.ID == e.AreaFileID))
						.Select(e => new APP_FileStoreFile { AreaFileID = e.AreaFileID, AreaFileRevisionID = e.AreaFileRevisionID, FolderType = APP_FileStoreFolderTypeEnum.Files }).ToList(),
					RemovedFolders = new List<APP_FileStoreFolder>(),
				},
			};
		}

		/// <summary>
		/// Where a file may go: the folders the user may write in; a drawing's type is suggested for a PDF or DWG.
		/// </summary>
		public ResponseAPP_FileUpload FileStoreGetUploadInfo3(string filename)
		{
			if (string.IsNullOrWhiteSpace(filename))
				throw new CommandFailure(InvalidInput, "no file name");
			var drawing = filename.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) || filename.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase);
			return new ResponseAPP_FileUpload
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_FileUpload
				{
					Folders2 = StoreFolders(APP_FileStoreFolderTypeEnum.Files).Where(f => f.CanWrite).Select(AppFolder).ToList(),
					DefaultType = drawing ? AssetTypeEnum.Drawing : AssetTypeEnum.Document,
					ValidTypes = drawing ? new List<AssetTypeEnum> { AssetTypeEnum.Document, AssetTypeEnum.Drawing } : new List<AssetTypeEnum> { AssetTypeEnum.Document },
					IsEditable = true,
				},
			};
		}

		/// <summary>
		/// Stores an uploaded file in a folder the user may write in; a file of the same name there gets a new
		/// revision. Each upload is a new entry in the file store's log.
		/// </summary>
		public RemoteResponse FileStoreUpload(APP_FileUploadData data)
		{
			if (data?.FileData == null || string.IsNullOrWhiteSpace(data.FileName))
				throw new CommandFailure(InvalidInput, "no file");
			var folder = project.Folders.FirstOrDefault(f => f.ID == data.FolderID) ?? throw new CommandFailure(InvalidInput, "unknown folder " + data.FolderID);
			if (!folder.CanWrite)
				throw new CommandFailure(AccessViolation, "no write access to " + folder.Name);
			var file = project.Files.FirstOrDefault(f => f.Folder == folder && string.Equals(f.FileName, data.FileName, StringComparison.OrdinalIgnoreCase));
			if (file == null)
			{
				file = new ServerFile { ID = Data.NextFileID(), Folder = folder, FileName = data.FileName, Caption = data.FileName, Version = 0 };
				project.Files.Add(file);
			}
			file.RevisionID = Data.NextFileID();
			file.Version++;
			file.Type = data.Type == 0 ? AssetTypeEnum.Document : data.Type;
			file.Author = user;
			file.Uploaded = DateTime.UtcNow;
			file.Properties = data.Properties ?? new List<APP_FileUploadProperty>();
			file.Content = Data.StoreFile(user, data.FileName, data.FileData);
			file.LogID = ++project.FileLogID;
			return new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow };
		}

		public ResponseListAPP_VersionSet FileStoreGetVersionSets()
		{
			return new ResponseListAPP_VersionSet { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = new List<APP_VersionSet>() };
		}

		/// <summary>
		/// The files handed over with the client's sold unit.
		/// </summary>
		public ResponseListAPP_FileStoreFile GetSoldUnitFiles()
		{
			return FileList(project.Files.Where(f => soldUnitID != 0 && f.SoldUnitID == soldUnitID));
		}

		IEnumerable<ServerFolder> StoreFolders(APP_FileStoreFolderTypeEnum type)
		{
			return type == APP_FileStoreFolderTypeEnum.Files && project.Modules.Contains(CalbedexFieldModuleEnum.FileStore) ? project.Folders : Enumerable.Empty<ServerFolder>();
		}

		static bool Within(ServerFolder folder, ServerFolder container)
		{
			for (; folder != null; folder = folder.Parent)
				if (folder == container)
					return true;
			return false;
		}

		ResponseListAPP_FileStoreFile FileList(IEnumerable<ServerFile> files)
		{
			return new ResponseListAPP_FileStoreFile { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = files.OrderBy(f => f.FileName).Select(AppFile).ToList() };
		}

		APP_FileStoreFolder AppFolder(ServerFolder folder)
		{
			var files = project.Files.Where(f => f.Folder == folder).ToList();
			return new APP_FileStoreFolder
			{
				ID = folder.ID,
				Name = folder.Name,
				ParentID = folder.Parent?.ID,
				CanReadFiles = true,
				CanWriteFiles = folder.CanWrite,
				FileCount = files.Count,
				Size = files.Sum(f => (double)f.Content.Data.Length),
				ContainsFiles = project.Files.Any(f => Within(f.Folder, folder)),
				FolderType = APP_FileStoreFolderTypeEnum.Files,
			};
		}

		APP_FileStoreFile AppFile(ServerFile file)
		{
			var path = new List<string>();
			for (var folder = file.Folder; folder != null; folder = folder.Parent)
				path.Insert(0, folder.Name);
			var size = file.Content.Data.Length;
			return new APP_FileStoreFile
			{
				AreaFileID = file.ID,
				AreaFileRevisionID = file.RevisionID,
				Filename = file.FileName,
				Caption = file.Caption,
				Description = file.Description,
				Detail = file.Author?.DisplayName,
				DownloadURL3 = serviceBaseUrl() + ServerHost.FilesPath + file.Content.Guid + "/" + Uri.EscapeDataString(file.FileName),
				SizeString = size < 1024 ? size + " B" : (size / 1024.0).ToString("0.0") + " KB",
				FileSize = size,
				Uploaded = file.Uploaded,
				FolderID = file.Folder.ID,
				Version = file.Version,
				FolderType = APP_FileStoreFolderTypeEnum.Files,
				FolderPath = string.Join("/", path),
				Author = file.Author?.DisplayName,
			};
		}
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Field.ModuleFileStore.ViewModels;
using Field.ModuleFileStore.Views;
using Field.Service;
using RalsaRo.Xml;
using Xunit;
using static Field.Tests.Files.FileStoreTests;

namespace Field.Tests.Files
{
	public class UploadFileTests : IDisposable
	{
		readonly string file = Path.Combine(Directory.CreateTempSubdirectory("field-upload").FullName, "Façade.pdf");
		readonly List<APP_FileUploadData> uploads = new List<APP_FileUploadData>();
		bool uploadFails;

		static APP_FileStoreFolder Folder(int id, string name, int? parent) => new APP_FileStoreFolder { ID = id, Name = name, ParentID = parent };

		string Answer(XElement command)
		{
			switch ((string)command.Attribute("Name"))
			{
				case "FileStoreGetUploadInfo3":
					Assert.Equal("Façade.pdf", Argument(command, "filename"));
					return Reply(new ResponseAPP_FileUpload { Value = new APP_FileUpload
					{
						Folders2 = new List<APP_FileStoreFolder> { Folder(1, "Files", null), Folder(2, "Drawings", 1), Folder(3, "Photos", 1), Folder(4, "Old", 2) },
						DefaultType = AssetTypeEnum.Drawing,
						ValidTypes = new List<AssetTypeEnum> { AssetTypeEnum.Document, AssetTypeEnum.Drawing },
						IsEditable = true,
					} });
				case "FileStoreUpload":
					uploads.Add(new Serializer().Deserialize<APP_FileUploadData>(command.Elements("Argument").Single(a => (string)a.Attribute("Name") == "data")));
					return uploadFails ? "<Response Result=\"Error\" Message=\"Disk full\"/>" : Reply(new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success });
				default:
					return Unknown;
			}
		}

		public void Dispose() => Directory.Delete(Path.GetDirectoryName(file), true);

		UploadFileViewModel Open(int? folderID)
		{
			File.WriteAllBytes(file, new byte[] { 37, 80, 68, 70 });
			var page = new UploadFilePage(file, folderID);
			var upload = (UploadFileViewModel)page.BindingContext;
			WaitFor(() => !upload.IsBusy && upload.Folders != null);
			return upload;
		}

		[Fact]
		public void AFailedUploadGivesTheServersMessageAndOfflineNothingIsRead()
		{
			using var project = new TestProject(Answer);
			var upload = Open(null);
			uploadFails = true;
			Assert.Contains("Disk full", upload.Upload().Result);

			project.Online = false;
			var offline = new UploadFileViewModel(file, null);
			Assert.True(offline.NoData);
			Assert.Equal("No connection", offline.NoDataText);
			Assert.Null(offline.FileBytes);
		}
	}
}

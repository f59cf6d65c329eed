using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching;
using Common.Controls;
using Common.ViewModels;
using Field.Models;
using Field.Service;
using Field.Tests.DailyLogs;
using Field.Views;
using SQLite;
using Xunit;

namespace Field.Tests.Qr
{
	public class LandingPageTests
	{
		/// <summary>
		/// The row the BIM cache keeps the project's site in.
		/// </summary>
		[Table("SiteEntry")]
		class StoredSite
		{
			[PrimaryKey, AutoIncrement]
			public int CacheEntryID { get; set; }
			public string SerializedData { get; set; }
		}

		/// <summary>
		/// The project's BIM data as the phone has it after a download earlier today.
		/// </summary>
		static void StoreBimData(FieldTestApp app)
		{
			var file = Directory.GetFiles(app.Folder, "*_" + FieldTestApp.ProjectID + "_Project.db3").Single();
			using var db = new SQLiteConnection(file);
			db.Insert(new StoredSite { SerializedData = CacheSerializer.Serialize(new BIMProxy.ViewSite { ID = 1, IsMetric = true }) });
			db.InsertOrReplace(new CacheValueEntry { Key = "Field.Caching.BimCache.LastUpdated", Value = CacheSerializer.Serialize<DateTime?>(DateTime.Now) });
		}

		static async Task<ViewModelSearchable<ListItem>.ItemGroup> Group(LandingPage page, string name)
		{
			var deadline = DateTime.UtcNow.AddSeconds(10);
			while (DateTime.UtcNow < deadline)
			{
				var group = page.ViewModel.GroupedItems?.FirstOrDefault(g => g.Name == name);
				if (group != null)
					return group;
				await Task.Delay(50);
			}
			throw new TimeoutException("no group " + name);
		}

		/// <summary>
		/// A scanned zone code opens the zone's landing page, which asks the service about the
		/// zone and lists its registrations.
		/// </summary>
		[Fact]
		public async Task ZoneCodeOpensThePageWithTheZonesRegistrations()
		{
			using var app = new FieldTestApp();
			StoreBimData(app);
			app.Answers["GetZoneLandingData"] = r => new ResponseAPP_LandingData
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new APP_LandingData { TaskCount = 3, ChecklistCount = 2, ChecklistCompletedCount = 1 },
			};

			var qr = GenericQRParser.ParseQR("LandingPage|?42|?Zone|?North wing|?4|?7|?Z-1");
			var page = Assert.IsType<ZoneLandingPage>(GenericQRParser.GetQRLandingPage(qr));

			var registrations = await Group(page, "Registrations");
			Assert.Equal("North wing", FieldTestApp.Argument<string>(app.Sent("GetZoneLandingData").Single(), "zoneName"));
			Assert.Equal(new[] { ("Tasks", "3"), ("Checklists", "1/2") }, registrations.Select(i => (i.Name, i.Detail)));
		}

		/// <summary>
		/// A scanned room code opens the room's page: the service is asked by building and room,
		/// and a page opened from a code also offers the way to the room on its drawing.
		/// </summary>
		[Fact]
		public async Task RoomCodeOpensThePageWithTheRoomsInformationAndLocation()
		{
			using var app = new FieldTestApp();
			StoreBimData(app);
			app.Answers["GetRoomLandingDataQR"] = r => new ResponseAPP_LandingData
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				Value = new APP_LandingData { Location2 = new APP_ViewLocation { BuildingBaseID = 300, RoomName = "Room 101" } },
			};

			var qr = GenericQRParser.ParseQR("LandingPage|?42|?Room|?300|?R-101|?Room 101");
			var page = Assert.IsType<RoomLandingPage>(GenericQRParser.GetQRLandingPage(qr));

			var info = await Group(page, "Room information");
			var request = app.Sent("GetRoomLandingDataQR").Single();
			Assert.Equal((300, "R-101"), (FieldTestApp.Argument<int>(request, "buildingBaseID"), FieldTestApp.Argument<string>(request, "roomExternalID")));
			Assert.Equal(new[] { "Properties", "Location" }, info.Select(i => i.Name));
			Assert.DoesNotContain(page.ViewModel.GroupedItems, g => g.Name == "Registrations");
		}
	}
}

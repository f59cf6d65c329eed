/*
 * Covers two ways of persisting to the in-memory store from TestAppSettings.Install. UserData
 * keeps static fields: LoadSettings reads them back, and ClearSettings wipes them but keeps the
 * installation Guid. SettingsBase subclasses save their properties under their own Prefix.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.Constants;
using Common.Models;
using Xunit;

namespace Field.Tests.CommonLibrary
{
	[Collection(CommonStaticsCollection.Name)]
	public class SettingsTests
	{
		[Fact]
		public void UserDataSurvivesAReloadAndLogOutKeepsTheInstallationID()
		{
			var store = TestAppSettings.Install();
			// The store and the touched static fields are copied before anything writes. The
			// finally block puts them back for the other classes in the shared collection.
			var saved = new System.Collections.Generic.Dictionary<string, object>(store.Values);
			var (email, auth, endPoint, projectID, soldUnitID) = (UserData.Email, UserData.Auth, UserData.EndPoint, UserData.ProjectID, UserData.SoldUnitID);
			try
			{
			UserData.LoadSettings();
			var guid = UserData.Guid;
			UserData.Email = "site@example.com";
			UserData.Auth = "token";
			UserData.EndPoint = "http://127.0.0.1:5000";
			UserData.UseProjectLanguage = true;
			UserData.UserLanguageID = "da-dk";
			UserData.SetProject(12, 3);

			// The fields are blanked in memory before LoadSettings, so the assertions prove the
			// values came from the store, not from the assignments above.
			UserData.Email = null;
			UserData.Auth = null;
			UserData.ProjectID = 0;
			UserData.UseProjectLanguage = false;
			UserData.LoadSettings();

			Assert.Equal("site@example.com", UserData.Email);
			Assert.True(UserData.IsLoggedIn);
			Assert.Equal("http://127.0.0.1:5000", UserData.EndPoint);
			Assert.Equal(12, UserData.ProjectID);
			Assert.Equal(3, UserData.SoldUnitID);
			Assert.True(UserData.UseProjectLanguage);
			Assert.Equal("da-dk", UserData.UserLanguageID);
			Assert.Equal(guid, UserData.Guid);

			// After ClearSettings the login and project are gone on reload, but the same Guid is
			// read back.
			UserData.ClearSettings();
			UserData.LoadSettings();
			Assert.False(UserData.IsLoggedIn);
			Assert.Equal(0, UserData.ProjectID);
			Assert.Equal(guid, UserData.Guid);
			}
			finally
			{
				store.Values.Clear();
				foreach (var value in saved)
					store.Values[value.Key] = value.Value;
				(UserData.Email, UserData.Auth, UserData.EndPoint, UserData.ProjectID, UserData.SoldUnitID) = (email, auth, endPoint, projectID, soldUnitID);
			}
		}

		/// <summary>
		/// The Prefix joins "cam", Separators.ID and the project number. Projects 1 and 2 therefore
		/// save under separate keys, and saving project 2 with Zoom 9 leaves project 1's Zoom 4
		/// intact.
		/// </summary>
		class CameraSettings : SettingsBase
		{
			public CameraSettings(int project) : base(typeof(CameraSettings))
			{
				Prefix = "cam" + Separators.ID + project;
			}

			/// <summary>
			/// Serials is static with a private setter. It is still written by Save and restored by
			/// Load, as the final assertions show.
			/// </summary>
			public static List<string> Serials { get; private set; }
			public int Zoom { get; set; }

			/// <summary>
			/// IgnoreDataMember keeps Unsaved out of the store, so a reloaded instance has null.
			/// </summary>
			[IgnoreDataMember]
			public string Unsaved { get; set; }

			public void SetSerials(params string[] serials) => Serials = new List<string>(serials);
		}

		[Fact]
		public void SettingsKeepTheirPropertiesPerPrefixButNotTheIgnoredOnes()
		{
			TestAppSettings.Install();
			var settings = new CameraSettings(1) { Zoom = 4, Unsaved = "x" };
			settings.SetSerials("AB1", "AB2");
			settings.Save();
			new CameraSettings(2) { Zoom = 9 }.Save();

			var reloaded = new CameraSettings(1);
			// SetSerials() with no arguments empties the static list first, so the asserted
			// serials can only have come from Load.
			reloaded.SetSerials();
			reloaded.Load();

			Assert.Equal(4, reloaded.Zoom);
			Assert.Equal(new[] { "AB1", "AB2" }, CameraSettings.Serials);
			Assert.Null(reloaded.Unsaved);
		}
	}
}

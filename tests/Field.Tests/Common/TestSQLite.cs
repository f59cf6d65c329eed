using System;
using System.IO;
using Common.Caching;
using Common.DependencyServices;

namespace Field.Tests.CommonLibrary
{
	/// <summary>
	/// The databases of a test that opens a project without the app: files in a folder of its own under the temp folder.
	/// </summary>
	public class TestSQLite : ISQLite
	{
		static readonly string s_root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "field-tests-" + Guid.NewGuid())).FullName;

		public ExtendedSQLiteConnection GetConnection(string file) => new ExtendedSQLiteConnection(Path.Combine(GetDatabaseFolderPath(), file + ".db3"), true);

		public string GetDatabaseFolderPath() => s_root;
	}
}

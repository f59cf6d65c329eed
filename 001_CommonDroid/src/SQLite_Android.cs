/*
 * Registered with the Xamarin.Forms dependency service, it builds SQLite connections to database
 * files kept in the personal folder.
 */
using System;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.SQLite_Android))]
namespace Common.Droid
{
	public class SQLite_Android : Common.DependencyServices.ISQLite
	{
		public SQLite_Android()
		{
		}

		public Caching.ExtendedSQLiteConnection GetConnection(string file)
		{
			// For example, "cache" becomes "cache.db3"; each call constructs a new connection.
			var sqliteFilename = file + ".db3";
			// Documents folder

			var path = Path.Combine(GetDatabaseFolderPath(), sqliteFilename);

			// Create the connection
			var conn = new Caching.ExtendedSQLiteConnection(path, true);
			return conn;
		}

		public string GetDatabaseFolderPath()
		{
			// Documents folder
			var documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			return documentsPath;
		}
	}
}

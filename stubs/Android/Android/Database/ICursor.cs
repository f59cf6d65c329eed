// Stands in for Android.Database.ICursor of Mono.Android: the rows a content query gives.
using System;
using Android.Runtime;

namespace Android.Database
{
	[Register ("android/database/Cursor", "", "Android.Database.ICursorInvoker")]
	public interface ICursor : IJavaObject
	{
		int Count { get; }
		bool MoveToFirst ();
		bool MoveToNext ();
		int GetColumnIndex (string columnName);
		int GetInt (int columnIndex);
		string GetString (int columnIndex);
		void Close ();
	}
}

// Stands in for Android.Database.MatrixCursor of Mono.Android: a cursor over rows held in memory.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Database
{
	[Register ("android/database/MatrixCursor", DoNotGenerateAcw = true)]
	public class MatrixCursor : Java.Lang.Object, ICursor
	{
		readonly string [] columns;
		readonly List<object []> rows = new List<object []> ();
		int position = -1;

		public MatrixCursor (string [] columnNames)
		{
			columns = columnNames ?? new string [0];
		}

		/// <summary>
		/// There is no length check here, where Android's addRow throws IllegalArgumentException
		/// when the values don't match the column count.
		/// </summary>
		public void AddRow (object [] columnValues) => rows.Add (columnValues);

		public int Count => rows.Count;

		public bool MoveToFirst () => Move (0);

		public bool MoveToNext () => Move (position + 1);

		bool Move (int to)
		{
			position = Math.Min (to, rows.Count);
			return position < rows.Count;
		}

		public int GetColumnIndex (string columnName) => Array.IndexOf (columns, columnName);

		public int GetInt (int columnIndex) => Convert.ToInt32 (rows [position] [columnIndex]);

		public string GetString (int columnIndex) => rows [position] [columnIndex]?.ToString ();

		public void Close ()
		{
		}
	}
}

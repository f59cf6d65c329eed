// Stands in for the Android host: it does what Android does when the app is launched and no more.
using System;

namespace AndroidHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// The start runs once 006 and 007 are in the build: create FieldApp.Droid.MainActivity,
			// call OnCreate(new Bundle()) and OnResume(), then print Application.Current.MainPage.
			Console.WriteLine("The Android head is not in the build yet.");
			return 1;
		}
	}
}

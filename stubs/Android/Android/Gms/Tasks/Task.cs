// Stands in for Android.Gms.Tasks.Task (Xamarin.GooglePlayServices.Tasks): the result of a Play services call,
// complete with a result or an exception.
using System;
using Android.Runtime;

namespace Android.Gms.Tasks
{
	[Register ("com/google/android/gms/tasks/Task", DoNotGenerateAcw = true)]
	public abstract class Task : Java.Lang.Object
	{
		public abstract bool IsComplete { get; }
		public abstract bool IsSuccessful { get; }
		public abstract Java.Lang.Exception Exception { get; }
		public abstract Java.Lang.Object Result { get; }

		internal static Task Completed (Java.Lang.Object result) => new CompletedTask (result, null);

		internal static Task Failed (Java.Lang.Exception exception) => new CompletedTask (null, exception);

		sealed class CompletedTask : Task
		{
			readonly Java.Lang.Object result;
			readonly Java.Lang.Exception exception;

			public CompletedTask (Java.Lang.Object result, Java.Lang.Exception exception)
			{
				this.result = result;
				this.exception = exception;
			}

			public override bool IsComplete => true;
			public override bool IsSuccessful => exception == null;
			public override Java.Lang.Exception Exception => exception;
			/// <summary>
			/// This throws the task's own exception, where the Play services Task wraps it in
			/// RuntimeExecutionException.
			/// </summary>
			public override Java.Lang.Object Result => exception == null ? result : throw exception;
		}
	}
}

// Stands in for Android.Gms.Extensions.TasksExtensions (Xamarin.GooglePlayServices.Tasks): a Play services task as a
// .NET task.
using System.Threading.Tasks;
using Android.Runtime;

namespace Android.Gms.Extensions
{
	public static class TasksExtensions
	{
		public static Task<TResult> AsAsync<TResult> (this Android.Gms.Tasks.Task task) where TResult : class, IJavaObject
		{
			var source = new TaskCompletionSource<TResult> ();
			if (!task.IsSuccessful)
				source.SetException (task.Exception);
			else
				source.SetResult (task.Result as TResult);
			return source.Task;
		}
	}
}

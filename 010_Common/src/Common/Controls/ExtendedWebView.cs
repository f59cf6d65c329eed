using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A web view that runs JavaScript through its platform view and hands back the result.
	/// </summary>
	public class ExtendedWebView : WebView
	{
		public event EventHandler<string> OnExecuteJavascript;

		TaskCompletionSource<string> PendingResult;

		/// <summary>
		/// Runs the script in the page; the result comes back as the platform reports it.
		/// </summary>
		public Task<string> ExecuteJavascript(string javascript)
		{
			PendingResult?.TrySetResult(null);
			PendingResult = new TaskCompletionSource<string>();
			var result = PendingResult.Task;
			OnExecuteJavascript?.Invoke(this, javascript);
			return result;
		}

		public void OnJavascriptResultReceived(string result)
		{
			PendingResult?.TrySetResult(result);
			PendingResult = null;
		}
	}
}

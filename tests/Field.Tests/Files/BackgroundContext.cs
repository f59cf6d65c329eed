using System;

namespace Field.Tests.Files
{
	/// <summary>
	/// Runs posted work on the thread pool, as no context would, but an exception thrown there
	/// (the end of an async void method) is kept instead of ending the process.
	/// </summary>
	sealed class BackgroundContext : System.Threading.SynchronizationContext
	{
		readonly System.Collections.Concurrent.ConcurrentQueue<Exception> errors;

		public BackgroundContext(System.Collections.Concurrent.ConcurrentQueue<Exception> errors) { this.errors = errors; }

		public override void Post(System.Threading.SendOrPostCallback d, object state) =>
			System.Threading.ThreadPool.UnsafeQueueUserWorkItem(_ => Run(d, state), null);

		public override void Send(System.Threading.SendOrPostCallback d, object state) => Run(d, state);

		public override System.Threading.SynchronizationContext CreateCopy() => this;

		void Run(System.Threading.SendOrPostCallback d, object state)
		{
			var previous = Current;
			SetSynchronizationContext(this);
			try
			{
				d(state);
			}
			catch (Exception e)
			{
				errors.Enqueue(e);
				Console.Error.WriteLine("Background work failed: " + e);
			}
			finally
			{
				SetSynchronizationContext(previous);
			}
		}
	}
}

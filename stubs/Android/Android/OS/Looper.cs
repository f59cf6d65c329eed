// Stands in for Android.OS.Looper of Mono.Android. The main looper is one dispatcher thread of this process: it runs
// the work posted to it in order (delayed work when due), and carries a SynchronizationContext that posts back to it,
// so awaits on it come back to it as on Android's main thread.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Runtime;

namespace Android.OS
{
	[Register ("android/os/Looper", DoNotGenerateAcw = true)]
	public sealed class Looper : Java.Lang.Object
	{
		static readonly Lazy<Looper> s_mainLooper = new Lazy<Looper> (() => new Looper ("main"));

		readonly object gate = new object ();
		readonly SortedList<(long Due, long Seq), Action> queue = new SortedList<(long, long), Action> ();
		readonly System.Threading.Thread thread;
		long seq;

		Looper (string name)
		{
			SynchronizationContext = new LooperSynchronizationContext (this);
			thread = new System.Threading.Thread (Loop) { IsBackground = true, Name = name };
			thread.Start ();
		}

		public static Looper MainLooper => s_mainLooper.Value;

		/// <summary>The looper of the calling thread: the main looper on its thread, else null.</summary>
		public static Looper MyLooper () => s_mainLooper.IsValueCreated && s_mainLooper.Value.IsCurrentThread ? s_mainLooper.Value : null;

		public System.Threading.Thread Thread => thread;

		public bool IsCurrentThread => System.Threading.Thread.CurrentThread == thread;

		internal SynchronizationContext SynchronizationContext { get; }

		internal void Post (Action action, long delayMillis)
		{
			var due = System.Environment.TickCount64 + Math.Max (0, delayMillis);
			lock (gate) {
				queue.Add ((due, seq++), action);
				Monitor.PulseAll (gate);
			}
		}

		internal void Remove (Action action)
		{
			lock (gate) {
				for (int i = queue.Count - 1; i >= 0; i--)
					if (queue.Values [i] == action)
						queue.RemoveAt (i);
			}
		}

		void Loop ()
		{
			SynchronizationContext.SetSynchronizationContext (SynchronizationContext);
			while (true) {
				Action next;
				lock (gate) {
					while (true) {
						if (queue.Count > 0) {
							var wait = queue.Keys [0].Due - System.Environment.TickCount64;
							if (wait <= 0)
								break;
							Monitor.Wait (gate, (int) Math.Min (wait, int.MaxValue));
						} else
							Monitor.Wait (gate);
					}
					next = queue.Values [0];
					queue.RemoveAt (0);
				}
				try {
					next ();
				} catch (Exception e) {
					// An exception on Android's main thread ends the app; here it is reported and the loop goes on.
					Console.Error.WriteLine ("Unhandled exception on the main looper: " + e);
				}
			}
		}

		sealed class LooperSynchronizationContext : SynchronizationContext
		{
			readonly Looper looper;

			public LooperSynchronizationContext (Looper looper)
			{
				this.looper = looper;
			}

			public override void Post (SendOrPostCallback d, object state) => looper.Post (() => d (state), 0);

			public override void Send (SendOrPostCallback d, object state)
			{
				if (looper.IsCurrentThread) {
					d (state);
					return;
				}
				using (var done = new ManualResetEventSlim ()) {
					System.Runtime.ExceptionServices.ExceptionDispatchInfo error = null;
					looper.Post (() => {
						try {
							d (state);
						} catch (Exception e) {
							error = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture (e);
						} finally {
							done.Set ();
						}
					}, 0);
					done.Wait ();
					if (error != null)
						error.Throw ();
				}
			}

			public override SynchronizationContext CreateCopy () => this;
		}
	}
}

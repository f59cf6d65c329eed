// Stands in for Android.App.PendingIntent of Mono.Android: an intent to send later, to an activity or a receiver.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/PendingIntent", DoNotGenerateAcw = true)]
	public sealed class PendingIntent : Java.Lang.Object
	{
		readonly Context context;
		readonly bool broadcast;

		PendingIntent (Context context, int requestCode, Intent intent, PendingIntentFlags flags, bool broadcast)
		{
			this.context = context;
			RequestCode = requestCode;
			Intent = intent;
			Flags = flags;
			this.broadcast = broadcast;
		}

		public int RequestCode { get; }
		public Intent Intent { get; }
		public PendingIntentFlags Flags { get; }

		public static PendingIntent GetActivity (Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent (context, requestCode, intent, flags, false);

		public static PendingIntent GetBroadcast (Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent (context, requestCode, intent, flags, true);

		/// <summary>A broadcast goes to a new receiver of the intent's type; an activity intent is started.</summary>
		public void Send ()
		{
			if (broadcast) {
				if (Intent.ComponentType != null && typeof (BroadcastReceiver).IsAssignableFrom (Intent.ComponentType))
					((BroadcastReceiver) Activator.CreateInstance (Intent.ComponentType)).OnReceive (context, Intent);
			} else
				context.StartActivity (Intent);
		}

		public override bool Equals (object obj) => obj is PendingIntent other && other.RequestCode == RequestCode && other.broadcast == broadcast && other.Intent?.ComponentType == Intent?.ComponentType && other.Intent?.Action == Intent?.Action;

		public override int GetHashCode () => RequestCode;
	}
}

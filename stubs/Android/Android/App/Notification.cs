// Stands in for Android.App.Notification of Mono.Android: a notification as built, kept with its parts.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.App
{
	[Register ("android/app/Notification", DoNotGenerateAcw = true)]
	public class Notification : Java.Lang.Object
	{
		/// <summary>
		/// The large icon, sound, vibration, style and color set on the Builder are dropped here,
		/// whereas Android keeps them on the notification.
		/// </summary>
		Notification (Builder builder)
		{
			ChannelId = builder.channelId;
			Title = builder.title;
			Text = builder.text;
			SmallIcon = builder.smallIcon;
			ContentIntent = builder.contentIntent;
			AutoCancel = builder.autoCancel;
			Priority = builder.priority;
			// Android keeps the build time in When even when it is hidden. This stub stores 0 when
			// showWhen is off.
			When = builder.showWhen ? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds () : 0;
		}

		public string ChannelId { get; }
		public string Title { get; }
		public string Text { get; }
		public int SmallIcon { get; }
		public PendingIntent ContentIntent { get; }
		public bool AutoCancel { get; }
		public int Priority { get; }
		public long When { get; }

		[Register ("android/app/Notification$Builder", DoNotGenerateAcw = true)]
		public class Builder : Java.Lang.Object
		{
			internal string channelId, title, text;
			internal int smallIcon, priority;
			internal PendingIntent contentIntent;
			internal bool autoCancel, showWhen = true;
			internal Bitmap largeIcon;
			internal Android.Net.Uri sound;
			internal long [] vibrate;
			internal Style style;
			internal int color;

			public Builder (Context context)
			{
			}

			public Builder (Context context, string channelId)
			{
				this.channelId = channelId;
			}

			public Builder SetContentTitle (string title) { this.title = title; return this; }
			public Builder SetContentText (string text) { this.text = text; return this; }
			public Builder SetSmallIcon (int icon) { smallIcon = icon; return this; }
			public Builder SetLargeIcon (Bitmap b) { largeIcon = b; return this; }
			public Builder SetContentIntent (PendingIntent intent) { contentIntent = intent; return this; }
			public Builder SetAutoCancel (bool autoCancel) { this.autoCancel = autoCancel; return this; }
			public Builder SetShowWhen (bool show) { showWhen = show; return this; }
			public Builder SetPriority (int pri) { priority = pri; return this; }
			public Builder SetSound (Android.Net.Uri sound) { this.sound = sound; return this; }
			public Builder SetVibrate (long [] pattern) { vibrate = pattern; return this; }
			public Builder SetStyle (Style style) { this.style = style; return this; }
			public Builder SetColor (int argb) { color = argb; return this; }
			public Builder SetChannelId (string channelId) { this.channelId = channelId; return this; }

			public Notification Build () => new Notification (this);
		}

		[Register ("android/app/Notification$Style", DoNotGenerateAcw = true)]
		public abstract class Style : Java.Lang.Object
		{
		}

		[Register ("android/app/Notification$BigTextStyle", DoNotGenerateAcw = true)]
		public class BigTextStyle : Style
		{
			public string Text { get; private set; }

			public BigTextStyle BigText (string cs)
			{
				Text = cs;
				return this;
			}
		}
	}
}

// Stands in for Android.Content.ClipboardManager of Mono.Android: the clipboard of this process.
using Android.Runtime;

namespace Android.Content
{
	[Register ("android/content/ClipboardManager", DoNotGenerateAcw = true)]
	public class ClipboardManager : Java.Lang.Object
	{
		internal ClipboardManager ()
		{
		}

		/// <summary>
		/// The clip is kept in this object only; Android's clipboard is shared across the system.
		/// </summary>
		public ClipData PrimaryClip { get; set; }

		public bool HasPrimaryClip => PrimaryClip != null;

		public string Text {
			get => PrimaryClip == null || PrimaryClip.ItemCount == 0 ? null : PrimaryClip.GetItemAt (0).Text;
			set => PrimaryClip = new ClipData ("text", new [] { "text/plain" }, new ClipData.Item (value));
		}
	}
}

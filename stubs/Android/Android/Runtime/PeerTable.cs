// Part of the Mono.Android stand-in: with no Java VM on this machine, this table plays the JNI reference table.
// A handle names either a managed peer (a Java.Lang.Object) or a plain value handed across (string, array,
// list, map, class name), so what goes in under a handle comes out again under it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.Runtime
{
	internal static class PeerTable
	{
		static long s_next = 0x10000;
		static readonly object s_lock = new object ();
		static readonly Dictionary<IntPtr, WeakReference<Java.Lang.Object>> s_peers = new Dictionary<IntPtr, WeakReference<Java.Lang.Object>> ();
		static readonly Dictionary<IntPtr, object> s_values = new Dictionary<IntPtr, object> ();
		static readonly Dictionary<string, IntPtr> s_named = new Dictionary<string, IntPtr> ();

		public static IntPtr NewHandle ()
		{
			return new IntPtr (Interlocked.Increment (ref s_next));
		}

		/// <summary>One handle for each name (a class, a static field, a method id), the same on every call.</summary>
		public static IntPtr Named (string name)
		{
			lock (s_lock) {
				if (!s_named.TryGetValue (name, out var handle)) {
					handle = NewHandle ();
					s_named [name] = handle;
					s_values [handle] = new JavaName (name);
				}
				return handle;
			}
		}

		/// <summary>
		/// What a call into Java hands back when it returns an object: with no Java VM to run the method, a new,
		/// empty Java object (its peer is made as the caller asks for it), so builder and factory chains go on;
		/// a string, an array or a name that gives no return type hands back null.
		/// </summary>
		public static IntPtr NewResult (string encodedMember)
		{
			var returns = encodedMember == null ? null : encodedMember.Substring (encodedMember.LastIndexOf (')') + 1);
			if (returns == null || !returns.StartsWith ("L") || returns == "Ljava/lang/String;" || returns == "Ljava/lang/CharSequence;")
				return IntPtr.Zero;
			return NewHandle ();
		}

		public static IntPtr AddValue (object value)
		{
			if (value == null)
				return IntPtr.Zero;
			var handle = NewHandle ();
			lock (s_lock)
				s_values [handle] = value;
			return handle;
		}

		public static object GetValue (IntPtr handle)
		{
			lock (s_lock)
				return s_values.TryGetValue (handle, out var value) ? value : null;
		}

		public static void RemoveValue (IntPtr handle)
		{
			lock (s_lock) {
				if (s_values.TryGetValue (handle, out var value) && !(value is JavaName))
					s_values.Remove (handle);
			}
		}

		public static void AddPeer (IntPtr handle, Java.Lang.Object peer)
		{
			lock (s_lock)
				s_peers [handle] = new WeakReference<Java.Lang.Object> (peer);
		}

		public static Java.Lang.Object GetPeer (IntPtr handle)
		{
			lock (s_lock)
				return s_peers.TryGetValue (handle, out var weak) && weak.TryGetTarget (out var peer) ? peer : null;
		}

		public static void RemovePeer (IntPtr handle)
		{
			lock (s_lock)
				s_peers.Remove (handle);
		}

		/// <summary>The Java name a handle was made for (see Named), or null.</summary>
		public static string NameOf (IntPtr handle)
		{
			return (GetValue (handle) as JavaName)?.Name;
		}

		sealed class JavaName
		{
			public JavaName (string name)
			{
				Name = name;
			}

			public string Name { get; }
		}
	}
}

// Stands in for Android.Runtime.JNIEnv of Mono.Android. References are handles of the stand-in's reference table
// (PeerTable): strings and arrays handed across come back unchanged; a call into Java runs nothing (no Java VM
// here) and gives Java's zero value, or a new empty object where it returns one (PeerTable.NewResult).
using System;
using Java.Interop;

namespace Android.Runtime
{
	public static class JNIEnv
	{
		public static IntPtr Handle => IntPtr.Zero;

		public static IntPtr ToLocalJniHandle (IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;

		public static IntPtr NewString (string text) => PeerTable.AddValue (text);

		public static string GetString (IntPtr value, JniHandleOwnership transfer)
		{
			if (value == IntPtr.Zero)
				return null;
			var stored = PeerTable.GetValue (value);
			var text = stored as string ?? (stored != null ? stored.ToString () : PeerTable.GetPeer (value)?.ToString ());
			if (transfer != JniHandleOwnership.DoNotTransfer)
				PeerTable.RemoveValue (value);
			return text;
		}

		public static void DeleteLocalRef (IntPtr handle) => PeerTable.RemoveValue (handle);

		public static IntPtr NewGlobalRef (IntPtr handle) => handle;

		public static void DeleteGlobalRef (IntPtr handle)
		{
		}

		public static IntPtr FindClass (string classname) => PeerTable.Named (classname);

		/// <summary>The class of a peer: the JNI name its managed type is registered under.</summary>
		public static IntPtr GetObjectClass (IntPtr jobject)
		{
			var peer = PeerTable.GetPeer (jobject);
			return PeerTable.Named (peer?.JniPeerMembers.JniPeerTypeName ?? "java/lang/Object");
		}

		public static string GetClassNameFromInstance (IntPtr jobject)
		{
			return PeerTable.NameOf (GetObjectClass (jobject)).Replace ('/', '.');
		}

		/// <summary>
		/// Whether the object is of the class: for a peer, whether its managed type or one of its bases or interfaces
		/// is registered under that JNI name; an object that has no peer here can't be checked and passes.
		/// </summary>
		public static bool IsInstanceOf (IntPtr obj, IntPtr clazz)
		{
			if (obj == IntPtr.Zero)
				return false;
			var name = PeerTable.NameOf (clazz);
			var peer = PeerTable.GetPeer (obj);
			if (peer == null || name == null || name == "java/lang/Object")
				return true;
			for (var type = peer.GetType (); type != null; type = type.BaseType)
				if (RegisteredName (type) == name)
					return true;
			foreach (var iface in peer.GetType ().GetInterfaces ())
				if (RegisteredName (iface) == name)
					return true;
			return false;
		}

		static string RegisteredName (Type type)
		{
			var attributes = type.GetCustomAttributes (typeof (RegisterAttribute), false);
			return attributes.Length == 0 ? null : ((RegisterAttribute) attributes [0]).Name;
		}

		public static IntPtr GetMethodID (IntPtr kls, string name, string signature)
		{
			return PeerTable.Named ((PeerTable.NameOf (kls) ?? "") + "." + name + signature);
		}

		public static IntPtr GetStaticMethodID (IntPtr kls, string name, string signature) => GetMethodID (kls, name, signature);

		public static unsafe void CallVoidMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) { }
		public static unsafe bool CallBooleanMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) => false;
		public static unsafe int CallIntMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) => 0;
		public static unsafe long CallLongMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) => 0;
		public static unsafe float CallFloatMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) => 0;
		public static unsafe IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod, JValue* parms) => PeerTable.NewResult (PeerTable.NameOf (jmethod));
		public static void CallVoidMethod (IntPtr jobject, IntPtr jmethod) { }
		public static bool CallBooleanMethod (IntPtr jobject, IntPtr jmethod) => false;
		public static int CallIntMethod (IntPtr jobject, IntPtr jmethod) => 0;
		public static long CallLongMethod (IntPtr jobject, IntPtr jmethod) => 0;
		public static IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod) => PeerTable.NewResult (PeerTable.NameOf (jmethod));
		public static unsafe void CallVoidMethod (IntPtr jobject, IntPtr jmethod, JValue [] parms) { }
		public static unsafe bool CallBooleanMethod (IntPtr jobject, IntPtr jmethod, JValue [] parms) => false;
		public static unsafe IntPtr CallObjectMethod (IntPtr jobject, IntPtr jmethod, JValue [] parms) => PeerTable.NewResult (PeerTable.NameOf (jmethod));

		public static IntPtr NewArray<T> (T [] array) => array == null ? IntPtr.Zero : PeerTable.AddValue (array.Clone ());

		public static IntPtr NewArray (byte [] array) => array == null ? IntPtr.Zero : PeerTable.AddValue (array.Clone ());

		/// <summary>Copies the array handed across under the handle back into the managed array.</summary>
		public static void CopyArray (IntPtr src, byte [] dest)
		{
			if (PeerTable.GetValue (src) is byte [] source)
				Array.Copy (source, dest, Math.Min (source.Length, dest.Length));
		}

		public static Array GetArray (IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
		{
			var value = PeerTable.GetValue (array_ptr) as Array;
			if (transfer != JniHandleOwnership.DoNotTransfer)
				PeerTable.RemoveValue (array_ptr);
			return value;
		}

		public static T [] GetArray<T> (IntPtr array_ptr) => PeerTable.GetValue (array_ptr) as T [];
	}
}

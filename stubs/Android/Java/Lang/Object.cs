// Stands in for Java.Lang.Object of Mono.Android: the managed peer of a Java object. With no Java VM here, a peer's
// handle is an entry of the stand-in's reference table (Android.Runtime.PeerTable), which GetObject reads back.
using System;
using System.Reflection;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
	[Register ("java/lang/Object", DoNotGenerateAcw = true)]
	public partial class Object : IJavaObject, IJavaPeerable, IDisposable
	{
		static readonly JniPeerMembers _members = new XAPeerMembers ("java/lang/Object", typeof (Object));

		IntPtr handle;

		public Object ()
		{
			SetHandle (PeerTable.NewHandle (), JniHandleOwnership.TransferLocalRef);
		}

		public Object (IntPtr handle, JniHandleOwnership transfer)
		{
			if (handle != IntPtr.Zero)
				SetHandle (handle, transfer);
		}

		public IntPtr Handle => handle;

		public JniObjectReference PeerReference => new JniObjectReference (handle);

		public virtual JniPeerMembers JniPeerMembers => _members;

		protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;

		protected virtual Type ThresholdType => JniPeerMembers.ManagedPeerType;

		/// <summary>
		/// The ownership argument is ignored: no JNI reference is taken or released, only the table
		/// entry moves.
		/// </summary>
		protected void SetHandle (IntPtr value, JniHandleOwnership transfer)
		{
			if (handle != IntPtr.Zero)
				PeerTable.RemovePeer (handle);
			handle = value;
			if (value != IntPtr.Zero)
				PeerTable.AddPeer (value, this);
		}

		public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer)
			where T : class, IJavaObject
		{
			return (T) GetObject (handle, transfer, typeof (T));
		}

		public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer)
			where T : class, IJavaObject
		{
			return GetObject<T> (handle, transfer);
		}

		/// <summary>
		/// The peer of a handle: the managed object registered under it, the value handed across under it, or a new
		/// wrapper of the type asked for (its Invoker for an interface or abstract class), made through the
		/// (IntPtr, JniHandleOwnership) constructor as the runtime does.
		/// </summary>
		public static object GetObject (IntPtr handle, JniHandleOwnership transfer, Type type)
		{
			if (handle == IntPtr.Zero)
				return null;
			var peer = PeerTable.GetPeer (handle);
			if (peer != null) {
				if (type == null || type.IsInstanceOfType (peer))
					return peer;
				throw new InvalidCastException ($"Unable to convert instance of type '{peer.GetType ()}' to type '{type}'.");
			}
			var value = PeerTable.GetValue (handle);
			if (value != null && (type == null || type.IsInstanceOfType (value)))
				return value;
			// With no Java class to look up, an unknown handle is wrapped as the type asked for,
			// not as the object's own Java class as Mono.Android would.
			if (type == null || type == typeof (IJavaObject))
				type = typeof (Object);
			var concrete = type;
			if (type.IsInterface || type.IsAbstract) {
				var name = type.IsNested ? type.DeclaringType.FullName + "+" + type.Name + "Invoker" : type.FullName + "Invoker";
				concrete = type.Assembly.GetType (name);
				if (concrete == null)
					throw new InvalidCastException ($"No Invoker type for '{type}'.");
			}
			var ctor = concrete.GetConstructor (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
				new [] { typeof (IntPtr), typeof (JniHandleOwnership) }, null);
			if (ctor == null)
				throw new NotSupportedException ($"Type '{concrete}' has no (IntPtr, JniHandleOwnership) constructor.");
			return ctor.Invoke (new object [] { handle, transfer });
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing)
		{
			// Removes only the table entry; there is no Java reference to delete.
			if (handle != IntPtr.Zero)
				PeerTable.RemovePeer (handle);
			handle = IntPtr.Zero;
		}

		public override string ToString ()
		{
			// Mono.Android calls Java's toString here; this gives the managed type name and the
			// handle in hex, such as Java.Lang.Object@1f.
			return GetType ().FullName + "@" + handle.ToString ("x");
		}

		public static implicit operator Object (string value) => value == null ? null : new String (value);
		public static implicit operator Object (int value) => new Integer (value);
		public static implicit operator Object (long value) => new Long (value);
		public static implicit operator Object (float value) => new Float (value);
		public static implicit operator Object (double value) => new Double (value);
		public static implicit operator Object (bool value) => new Boolean (value);

		public static explicit operator string (Object value) => value?.ToString ();

		public static explicit operator int (Object value) => value is Integer i ? i.IntValue () : throw new InvalidCastException ($"Unable to convert instance of type '{value?.GetType ()}' to type 'int'.");

		public static explicit operator long (Object value) => value is Long l ? l.LongValue () : value is Integer i ? i.IntValue () : throw new InvalidCastException ($"Unable to convert instance of type '{value?.GetType ()}' to type 'long'.");

		public static explicit operator bool (Object value) => value is Boolean b ? b.BooleanValue () : throw new InvalidCastException ($"Unable to convert instance of type '{value?.GetType ()}' to type 'bool'.");

		public static explicit operator float (Object value) => value is Float f ? f.FloatValue () : throw new InvalidCastException ($"Unable to convert instance of type '{value?.GetType ()}' to type 'float'.");

		public static explicit operator double (Object value) => value is Double d ? d.DoubleValue () : value is Float f ? f.FloatValue () : throw new InvalidCastException ($"Unable to convert instance of type '{value?.GetType ()}' to type 'double'.");
	}
}

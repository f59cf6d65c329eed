/*
 * Turns byte arrays, files and strings into strings by calling static Java helpers. Each wrapper
 * marshals its single argument, calls the Java method found by name and descriptor through
 * _members, and converts the returned Java string. Two overloads share the Java name
 * getMD5Checksum and are told apart only by their descriptors: one takes a java.io.File, the other
 * a java.lang.String. Arguments are released or kept alive in finally blocks, so cleanup happens
 * even when Java throws.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Org.Dalsavex.Sdk.Tools
{
	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Checksum']"
	[global::Android.Runtime.Register ("org/dalsavex/sdk/tools/Checksum", DoNotGenerateAcw=true)]
	public partial class Checksum : global::Java.Lang.Object
	{
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conflicts with Java name")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conflicts with Java name")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE1006:Naming Styles", Justification = "Conflicts with Java name")]
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}

		protected Checksum (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/tools/Checksum", typeof (Checksum));


		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Checksum']/constructor[@name='Checksum' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe Checksum () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a Java instance is already bound, it is kept and no new one is created.
			if (Handle != IntPtr.Zero)
				return;

			try {

				// Start creates, SetHandle binds and takes the local reference, Finish completes
				// construction; Finish depends on the handle already being set.
				var __o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Checksum']/method[@name='getHex' and count(parameter)=1 and parameter[1][@type='byte[]']]"
		[Register ("getHex", "([B)Ljava/lang/String;", "")]
		public unsafe static string GetHex (byte[]? raw)
		{
			// NewArray copies the managed bytes into a new Java byte[] local reference, and Java
			// works on that copy rather than on raw itself.
			IntPtr native_raw = JNIEnv.NewArray (raw);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_raw);
				// The descriptor ([B) means a single byte[] parameter with a java.lang.String
				// return.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("getHex.([B)Ljava/lang/String;", __args);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// For a non-null array, whatever Java left in the copy is written back into raw
				// before the local reference is deleted. A 4-byte raw gets all 4 Java elements
				// copied back, which is why the copy comes before the delete.
				if (raw != null) {
					JNIEnv.CopyArray (native_raw, raw);
					JNIEnv.DeleteLocalRef (native_raw);
				}
				global::System.GC.KeepAlive (raw);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Checksum']/method[@name='getMD5Checksum' and count(parameter)=1 and parameter[1][@type='java.io.File']]"
		[Register ("getMD5Checksum", "(Ljava/io/File;)Ljava/lang/String;", "")]
		public unsafe static string GetMD5Checksum (global::Java.IO.File? file)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null file goes to Java as a null reference. Otherwise the wrapper's own handle
				// is passed directly, so the finally block only keeps the wrapper alive and
				// deletes nothing.
				__args [0] = new JniArgumentValue ((file == null) ? IntPtr.Zero : ((global::Java.Lang.Object) file).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("getMD5Checksum.(Ljava/io/File;)Ljava/lang/String;", __args);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (file);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='Checksum']/method[@name='getMD5Checksum' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getMD5Checksum", "(Ljava/lang/String;)Ljava/lang/String;", "")]
		public unsafe static string GetMD5Checksum (string? @string)
		{
			// Overload for text: the string becomes a Java string local reference, deleted in
			// finally after the call.
			IntPtr native_string = JNIEnv.NewString (@string);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_string);
				// Same Java name as the File overload; only the descriptor selects the String
				// version.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("getMD5Checksum.(Ljava/lang/String;)Ljava/lang/String;", __args);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_string);
			}
		}

	}
}

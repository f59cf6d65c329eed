/*
 * Calls three static Java helper methods from .NET. Each wrapper turns its argument into a JNI
 * value, invokes the Java method through the shared _members table by name and descriptor, and
 * converts the returned Java string back to a .NET string. Whatever the wrapper created is
 * released in a finally block. The class also carries the peer plumbing the other bindings here
 * share: the JNI class handle, the managed peer type and a default constructor that creates a
 * matching Java instance.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.Collections.Generic;

namespace Org.Dalsavex.Sdk.Tools
{
	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='ActivityHelper']"
	[global::Android.Runtime.Register ("org/dalsavex/sdk/tools/ActivityHelper", DoNotGenerateAcw=true)]
	public partial class ActivityHelper : global::Java.Lang.Object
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

		/// <summary>
		/// ThresholdClass and ThresholdType give the Java.Lang.Object base the JNI class and
		/// managed type this binding represents. The base uses them to tell an instance of exactly
		/// this class from a managed subclass when it dispatches calls.
		/// </summary>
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

		protected ActivityHelper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		/// <summary>
		/// Member lookup table keyed on the Java class name. Every call below finds its Java method
		/// by the "name.descriptor" string it passes, so that string must match the Java side
		/// exactly.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/tools/ActivityHelper", typeof (ActivityHelper));


		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='ActivityHelper']/constructor[@name='ActivityHelper' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe ActivityHelper () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a Java instance is already bound to this object, keep it rather than creating a
			// second one.
			if (Handle != IntPtr.Zero)
				return;

			try {

				// StartCreateInstance makes the Java object for the runtime type, and SetHandle
				// binds it and takes over its local reference. FinishCreateInstance then completes
				// construction on that bound handle, so the three steps must stay in this order.
				var __o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='ActivityHelper']/method[@name='breadcrumbsToPath' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("breadcrumbsToPath", "(Ljava/lang/String;)Ljava/lang/String;", "")]
		public unsafe static string BreadcrumbsToPath (string breadcrumbs)
		{
			// The .NET string becomes a Java string local reference, which the finally block
			// deletes whether or not the Java call throws.
			IntPtr native_breadcrumbs = JNIEnv.NewString (breadcrumbs);
			try {
				// One stack slot per Java parameter; the buffer lives only for the duration of
				// this call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_breadcrumbs);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("breadcrumbsToPath.(Ljava/lang/String;)Ljava/lang/String;", __args);
				// GetString reads the returned Java string and, with TransferLocalRef, also frees
				// that local reference.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_breadcrumbs);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='ActivityHelper']/method[@name='getBreadcrumbs' and count(parameter)=1 and parameter[1][@type='android.app.Activity']]"
		[Register ("getBreadcrumbs", "(Landroid/app/Activity;)Ljava/lang/String;", "")]
		public unsafe static string GetBreadcrumbs (global::Android.App.Activity? activity)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null activity is passed as a zero handle, which Java receives as null.
				// Otherwise the wrapper's existing handle is passed, so no reference is created
				// here and none is deleted afterwards.
				__args [0] = new JniArgumentValue ((activity == null) ? IntPtr.Zero : ((global::Java.Lang.Object) activity).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("getBreadcrumbs.(Landroid/app/Activity;)Ljava/lang/String;", __args);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the activity wrapper reachable until the Java call has returned, so its
				// Java reference cannot be released by collection mid-call.
				global::System.GC.KeepAlive (activity);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='ActivityHelper']/method[@name='joinSlash' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;java.lang.String&gt;']]"
		[Register ("joinSlash", "(Ljava/util/List;)Ljava/lang/String;", "")]
		public unsafe static string JoinSlash (IList<string> sequence)
		{
			// Converts the list into a java.util.List local reference. After the call that
			// reference is deleted, and the managed list is kept alive until that point.
			IntPtr native_sequence = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (sequence);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_sequence);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("joinSlash.(Ljava/util/List;)Ljava/lang/String;", __args);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_sequence);
				global::System.GC.KeepAlive (sequence);
			}
		}

	}
}

/*
 * Wraps the Java class org.dalsavex.sdk.extra.DalsavexApplication, an Android Application
 * subclass, as an abstract C# type with no members of its own. A C# application class must derive
 * from it, and the peer-member table and threshold overrides only tie the wrapper to its Java
 * class.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Org.Dalsavex.Sdk.Extra {

	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='DalsavexApplication']"
	[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/DalsavexApplication", DoNotGenerateAcw=true)]
	public abstract partial class DalsavexApplication : global::Android.App.Application {
		/// <summary>
		/// Keyed by the Java class name; DoNotGenerateAcw on the class means the Java class already
		/// exists in the Java library and no Java wrapper is produced for it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/DalsavexApplication", typeof (DalsavexApplication));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used to wrap an existing Java instance; transfer says whether the wrapper takes over the
		/// given reference.
		/// </summary>
		protected DalsavexApplication (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}

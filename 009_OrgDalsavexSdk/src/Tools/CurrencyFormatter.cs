/*
 * Binds a Java class with one static method that formats a boxed java.lang.Integer amount, named
 * cents, as a string. It also carries the peer members and default constructor shared by these
 * bindings; no managed state is kept besides the static _members table.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Org.Dalsavex.Sdk.Tools
{
	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='CurrencyFormatter']"
	[global::Android.Runtime.Register ("org/dalsavex/sdk/tools/CurrencyFormatter", DoNotGenerateAcw=true)]
	public partial class CurrencyFormatter : global::Java.Lang.Object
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

		/// <summary>
		/// Wraps an existing Java handle; transfer says whether this wrapper takes over that
		/// reference or leaves it with the caller.
		/// </summary>
		protected CurrencyFormatter (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/tools/CurrencyFormatter", typeof (CurrencyFormatter));


		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='CurrencyFormatter']/constructor[@name='CurrencyFormatter' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe CurrencyFormatter () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// An already bound Java instance is kept and no second one is created.
			if (Handle != IntPtr.Zero)
				return;

			try {

				// Start creates the Java object, SetHandle binds it and takes its local reference,
				// and Finish completes construction, in that required order.
				var __o = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.tools']/class[@name='CurrencyFormatter']/method[@name='priceString' and count(parameter)=1 and parameter[1][@type='java.lang.Integer']]"
		[Register ("priceString", "(Ljava/lang/Integer;)Ljava/lang/String;", "")]
		public unsafe static string PriceString (global::Java.Lang.Integer? cents)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The parameter is a Java Integer rather than an int, so callers box the value
				// first, for example new Java.Lang.Integer(1999). A null cents is passed as a zero
				// handle, which Java receives as null.
				__args [0] = new JniArgumentValue ((cents == null) ? IntPtr.Zero : ((global::Java.Lang.Object) cents).Handle);
				// Resolved by name and descriptor: one java.lang.Integer parameter,
				// java.lang.String return.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("priceString.(Ljava/lang/Integer;)Ljava/lang/String;", __args);
				// GetString converts the Java result and frees its local reference.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the Integer wrapper alive until Java has returned, since only its handle
				// was passed.
				global::System.GC.KeepAlive (cents);
			}
		}

	}
}

/*
 * Lets managed code call four Java classes nested in org.dalsavex.sdk.extra.TrackHelper, and lets
 * Java call managed overrides of their methods. Each bound Java method has two paths. The public
 * virtual method finds the Java method by name and JNI descriptor through the class's shared
 * JniPeerMembers, converts arguments to JNI handles, invokes it on the Java peer and wraps the
 * result. The static Get...Handler builds and caches a delegate to an n_ method, which Java
 * reaches when it calls the method on an object whose managed type overrides it; the n_ method
 * finds the managed peer, converts the raw arguments, calls the virtual method and converts the
 * result back. ContentImpression and ContentInteraction expose piece and target, which return a
 * wrapper of their own class so calls can be chained, along with with, safelyWith (each overloaded
 * on Tracker and DalsavexApplication) and build, which yields a TrackMe; Dimension and Download
 * carry mainly the peer plumbing.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Org.Dalsavex.Sdk.Extra {

	// Namespace org.dalsavex.sdk.extra
	public partial class TrackHelper : global::Java.Lang.Object {
		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentImpression']"
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$ContentImpression", DoNotGenerateAcw=true)]
		public partial class ContentImpression : global::Java.Lang.Object {
			/// <summary>
			/// One lookup table per class, keyed by the Java class name, that resolves and caches
			/// method IDs for every invoke call below; the managed type passed alongside is what
			/// the runtime compares against when a subclass wraps the same Java class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$ContentImpression", typeof (global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression));

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentImpression']/method[@name='build' and count(parameter)=0]"
			[Register ("build", "()Lorg/dalsavex/sdk/TrackMe;", "GetBuildHandler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe? Build ()
			{
				// The key has the form name.descriptor; "()Lorg/dalsavex/sdk/TrackMe;" means no
				// parameters and a TrackMe return, and must match the Java method exactly or the
				// lookup fails at run time.
				const string __id = "build.()Lorg/dalsavex/sdk/TrackMe;";
				try {
					// A zero-parameter Java method needs no argument block, so null is passed in
					// place of a pointer to JniArgumentValue entries.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// TransferLocalRef hands the returned local reference to the wrapper, which
					// releases it, so nothing here deletes __rm; a null Java result comes back as
					// a null TrackMe.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

#pragma warning disable 0169
			/// <summary>
			/// Java asks for this connector by the name given in the Register attribute on Piece,
			/// and registers the returned delegate as the native side of piece.
			/// </summary>
			static Delegate GetPiece_Ljava_lang_String_Handler ()
			{
				// The delegate is created once and kept in a static field; keeping the reference
				// alive also stops the garbage collector from reclaiming a delegate that native
				// code still points to.
				if (cb_piece_Ljava_lang_String_ == null)
					cb_piece_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Piece_Ljava_lang_String_);
				return cb_piece_Ljava_lang_String_;
			}

			/// <summary>
			/// Entry point when Java invokes piece on a Java object whose managed peer is a
			/// subclass overriding Piece; every argument arrives as a raw JNI pointer.
			/// </summary>
			static IntPtr n_Piece_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_contentPiece)
			{
				// DoNotTransfer because the incoming this reference belongs to the JNI call frame,
				// not to the wrapper; the null-forgiving operator relies on the Java this always
				// having a managed peer.
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Copies the Java string into a managed string without taking ownership of the
				// reference; a null Java string arrives as null.
				string? contentPiece = JNIEnv.GetString (native_contentPiece, JniHandleOwnership.DoNotTransfer);
				// The managed result is turned into a fresh local reference, which Java then owns;
				// if Piece returns null the handle is zero and Java sees null.
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Piece (contentPiece));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentImpression']/method[@name='piece' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("piece", "(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$ContentImpression;", "GetPiece_Ljava_lang_String_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression? Piece (string? contentPiece)
			{
				// Descriptor for one java.lang.String parameter returning
				// TrackHelper$ContentImpression; the same pair appears in the Register attribute
				// above and both must stay in step.
				const string __id = "piece.(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$ContentImpression;";
				// Creates a Java string as a local reference before the try block, so the finally
				// clause always has a handle to release; a null contentPiece becomes a null Java
				// reference.
				IntPtr native_contentPiece = JNIEnv.NewString (contentPiece);
				try {
					// One slot on the stack for the single argument; stack memory disappears on
					// return, so no cleanup is needed for the array itself.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_contentPiece);
					// Calls piece on the Java peer of this instance and returns its result as a
					// JniObjectReference.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					// The returned object is wrapped as ContentImpression and takes over the local
					// reference, so a chained call such as Piece("banner").Target("home") gets a
					// usable wrapper back each time.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Runs even when the Java call throws, so the temporary string reference is
					// never left behind in the local reference table.
					JNIEnv.DeleteLocalRef (native_contentPiece);
				}
			}

#pragma warning disable 0169
			/// <summary>
			/// Connector named in the Register attribute of the DalsavexApplication overload of
			/// SafelyWith; it caches its own delegate, separate from the Tracker overload.
			/// </summary>
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Java-to-managed entry for safelyWith(DalsavexApplication); the JNI boolean result is
			/// returned as a plain bool, with no handle to create.
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// A null Java argument arrives as a null managed reference, and it is passed on
				// unchanged to the overload that takes a DalsavexApplication.
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				// Virtual dispatch sends this to the managed override, which is what makes the
				// native entry useful.
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentImpression']/method[@name='safelyWith' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.DalsavexApplication']]"
			[Register ("safelyWith", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_)
			{
				// The trailing Z in the descriptor marks a boolean return, which is why
				// InvokeVirtualBooleanMethod is used below.
				const string __id = "safelyWith.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null managed argument is passed as IntPtr.Zero, which Java receives as
					// null; otherwise the wrapper's existing handle is borrowed, not copied.
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// Runs safelyWith on the Java peer and reads its boolean result directly.
					bool __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
					return __rm;
				} finally {
					// Keeps the argument's wrapper reachable until the Java call has returned, so
					// it cannot be finalized and its handle released while Java is still using it.
					global::System.GC.KeepAlive (this_);
				}
			}

#pragma warning disable 0169
			/// <summary>
			/// Connector for the Tracker overload of safelyWith; Java tells the two overloads apart
			/// by descriptor, so each needs its own delegate.
			/// </summary>
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_SafelyWith_Lorg_dalsavex_sdk_Tracker_);
				return cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Java-to-managed entry for safelyWith(Tracker): looks up both peers, then forwards to
			/// the managed Tracker overload.
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The Tracker argument is borrowed with DoNotTransfer, as the caller's frame still
				// owns it; a null Java reference yields a null Tracker.
				global::Org.Dalsavex.Sdk.Tracker? this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentImpression']/method[@name='safelyWith' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
			[Register ("safelyWith", "(Lorg/dalsavex/sdk/Tracker;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Tracker? this_)
			{
				// This is separate from the DalsavexApplication overload because both share the Java
				// name safelyWith. Only the descriptor in __id and in Register tells them apart.
				const string __id = "safelyWith.(Lorg/dalsavex/sdk/Tracker;)Z";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Borrowed handle or IntPtr.Zero, using the same convention as the
					// DalsavexApplication overload.
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					bool __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
					return __rm;
				} finally {
					// Without this, the Tracker wrapper could be collected once its Handle was
					// read, even though Java is still running with that handle.
					global::System.GC.KeepAlive (this_);
				}
			}

#pragma warning disable 0169
			/// <summary>
			/// Connector returned to Java for target, referenced by name from the Register
			/// attribute on Target.
			/// </summary>
			static Delegate GetTarget_Ljava_lang_String_Handler ()
			{
				if (cb_target_Ljava_lang_String_ == null)
					cb_target_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Target_Ljava_lang_String_);
				return cb_target_Ljava_lang_String_;
			}

			/// <summary>
			/// Java-to-managed entry for target; it mirrors n_Piece_Ljava_lang_String_, with
			/// contentTarget in place of contentPiece.
			/// </summary>
			static IntPtr n_Target_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_contentTarget)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Reads the Java string into managed memory without taking ownership of the
				// reference.
				string? contentTarget = JNIEnv.GetString (native_contentTarget, JniHandleOwnership.DoNotTransfer);
				// Returns a new local reference to the object that the managed Target returns, or
				// zero when it returns null.
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Target (contentTarget));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentImpression']/method[@name='target' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("target", "(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$ContentImpression;", "GetTarget_Ljava_lang_String_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression? Target (string? contentTarget)
			{
				// Descriptor for target(String) returning ContentImpression; it differs from piece
				// only in the method name.
				const string __id = "target.(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$ContentImpression;";
				// Local reference created outside the try block so that the finally clause can
				// always release it.
				IntPtr native_contentTarget = JNIEnv.NewString (contentTarget);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_contentTarget);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					// Wraps the Java result and takes over its local reference, giving the next
					// chained call a ContentImpression.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Releases the temporary string reference on both normal and exceptional exit.
					JNIEnv.DeleteLocalRef (native_contentTarget);
				}
			}

#pragma warning disable 0169
			/// <summary>
			/// Connector for with(DalsavexApplication); the _JniMarshal_PPL_V signature means two
			/// pointers plus one object argument and no return value.
			/// </summary>
			static Delegate GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Java-to-managed entry for with(DalsavexApplication); nothing is returned to Java.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				// Forwards to the managed overload; any exception thrown there surfaces inside
				// this native callback.
				__this.With (this_);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentImpression']/method[@name='with' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.DalsavexApplication']]"
			[Register ("with", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", "GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_)
			{
				// A V return in the descriptor selects InvokeVirtualVoidMethod below.
				const string __id = "with.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// IntPtr.Zero for null, otherwise the wrapper's borrowed handle.
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// Calls with on the Java peer; there is no result to convert.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps the DalsavexApplication wrapper alive across the Java call.
					global::System.GC.KeepAlive (this_);
				}
			}

#pragma warning disable 0169
			/// <summary>
			/// Connector for with(Tracker), cached separately from the DalsavexApplication
			/// overload.
			/// </summary>
			static Delegate GetWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_with_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_With_Lorg_dalsavex_sdk_Tracker_);
				return cb_with_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Java-to-managed entry for with(Tracker).
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Tracker? this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				// Virtual call, so a managed subclass override of With(Tracker) runs here.
				__this.With (this_);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentImpression']/method[@name='with' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
			[Register ("with", "(Lorg/dalsavex/sdk/Tracker;)V", "GetWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Tracker? this_)
			{
				// Descriptor selecting the Tracker overload of with on the Java side.
				const string __id = "with.(Lorg/dalsavex/sdk/Tracker;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// Invokes with(Tracker) on the Java peer; nothing is returned.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Holds the Tracker wrapper until the Java call has finished.
					global::System.GC.KeepAlive (this_);
				}
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentInteraction']"
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$ContentInteraction", DoNotGenerateAcw=true)]
		public class ContentInteraction : global::Java.Lang.Object {
			/// <summary>
			/// Hides the base class's class_ref and returns the JNI class reference for
			/// TrackHelper$ContentInteraction held by _members.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// The runtime calls this constructor to wrap an existing Java object; transfer says
			/// whether the new wrapper takes ownership of javaReference.
			/// </summary>
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("CodeQuality", "IDE0060:Remove unused parameter", Justification = "This parameter is required to avoid a TypeLoadException")]
			protected ContentInteraction (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Lets the base Java.Lang.Object reach this class's method table instead of its own.
			/// </summary>
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get {
					return _members;
				}
			}

			/// <summary>
			/// Java class handle the base type uses when it decides how to dispatch calls for
			/// instances of this class.
			/// </summary>
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// The managed type bound to the Java class; an instance whose runtime type differs
			/// from it is a managed subclass.
			/// </summary>
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Per-class table used by every invoke below and by class_ref, JniPeerMembers and
			/// ThresholdClass.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$ContentInteraction", typeof (ContentInteraction));
			/// <summary>
			/// Cached delegate for build, filled on first use by GetBuildHandler.
			/// </summary>
			static Delegate? cb_build;
#pragma warning disable 0169
			/// <summary>
			/// Connector named in the Register attribute on Build.
			/// </summary>
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Build);
				return cb_build;
			}

			/// <summary>
			/// Java-to-managed entry for build: finds the managed peer and returns the TrackMe
			/// produced by the managed Build.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// A null TrackMe becomes a zero handle; otherwise Java receives a new local
				// reference it owns.
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentInteraction']/method[@name='build' and count(parameter)=0]"
			[Register ("build", "()Lorg/dalsavex/sdk/TrackMe;", "GetBuildHandler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe? Build ()
			{
				// No parameters and a TrackMe return, matching the Register attribute.
				const string __id = "build.()Lorg/dalsavex/sdk/TrackMe;";
				try {
					// No arguments, so no argument block is passed.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// TransferLocalRef makes the TrackMe wrapper responsible for releasing the
					// returned reference.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			/// <summary>
			/// Cached delegate for piece; the same field is reused on every request.
			/// </summary>
			static Delegate? cb_piece_Ljava_lang_String_;
#pragma warning disable 0169
			/// <summary>
			/// Built on first request and then returned from the cache.
			/// </summary>
			static Delegate GetPiece_Ljava_lang_String_Handler ()
			{
				if (cb_piece_Ljava_lang_String_ == null)
					cb_piece_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Piece_Ljava_lang_String_);
				return cb_piece_Ljava_lang_String_;
			}

			/// <summary>
			/// Java-to-managed entry for piece on ContentInteraction.
			/// </summary>
			static IntPtr n_Piece_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_contentPiece)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				string? contentPiece = JNIEnv.GetString (native_contentPiece, JniHandleOwnership.DoNotTransfer);
				// Converts the managed result to a local reference owned by the Java caller.
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Piece (contentPiece));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentInteraction']/method[@name='piece' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("piece", "(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$ContentInteraction;", "GetPiece_Ljava_lang_String_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction? Piece (string? contentPiece)
			{
				// Return type is TrackHelper$ContentInteraction here, not ContentImpression, so
				// the descriptor differs from the piece method in the other class.
				const string __id = "piece.(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$ContentInteraction;";
				// The temporary string reference created here is released in the finally clause.
				IntPtr native_contentPiece = JNIEnv.NewString (contentPiece);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_contentPiece);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					// Wraps the result as ContentInteraction, taking over its local reference.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Deleting the string reference in finally keeps it from piling up in the
					// local reference table.
					JNIEnv.DeleteLocalRef (native_contentPiece);
				}
			}

			/// <summary>
			/// Cached delegate for the DalsavexApplication overload of safelyWith.
			/// </summary>
			static Delegate? cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
#pragma warning disable 0169
			/// <summary>
			/// Lazily creates the delegate for
			/// n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_.
			/// </summary>
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Java-to-managed entry for safelyWith(DalsavexApplication) on ContentInteraction.
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				// Dispatches virtually to the managed overload and returns its boolean straight to
				// Java.
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentInteraction']/method[@name='safelyWith' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.DalsavexApplication']]"
			[Register ("safelyWith", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_)
			{
				// Key selecting the DalsavexApplication overload; the Z suffix means a boolean
				// return.
				const string __id = "safelyWith.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Tracker and DalsavexApplication arguments both travel as raw handles, not as
					// owned references. Ownership stays with the managed wrapper for the whole
					// call.
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// Runs the Java method and reads its boolean result.
					bool __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
					return __rm;
				} finally {
					// Keeps the argument's wrapper, and so its handle, valid until the call has
					// returned.
					global::System.GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Cached delegate for the Tracker overload of safelyWith.
			/// </summary>
			static Delegate? cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
#pragma warning disable 0169
			/// <summary>
			/// Created on first request, like every other connector in this class.
			/// </summary>
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_SafelyWith_Lorg_dalsavex_sdk_Tracker_);
				return cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Java-to-managed entry for safelyWith(Tracker).
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Borrowed Tracker reference; a null Java argument becomes a null Tracker.
				global::Org.Dalsavex.Sdk.Tracker? this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentInteraction']/method[@name='safelyWith' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
			[Register ("safelyWith", "(Lorg/dalsavex/sdk/Tracker;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Tracker? this_)
			{
				// Key selecting the Tracker overload, whose Java name is shared with the
				// DalsavexApplication overload.
				const string __id = "safelyWith.(Lorg/dalsavex/sdk/Tracker;)Z";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// IntPtr.Zero for a null Tracker, otherwise the borrowed handle.
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					bool __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
					return __rm;
				} finally {
					// Stops collection of the Tracker wrapper while Java still holds its handle.
					global::System.GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Cached delegate for target.
			/// </summary>
			static Delegate? cb_target_Ljava_lang_String_;
#pragma warning disable 0169
			/// <summary>
			/// Connector named in the Register attribute on Target.
			/// </summary>
			static Delegate GetTarget_Ljava_lang_String_Handler ()
			{
				if (cb_target_Ljava_lang_String_ == null)
					cb_target_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Target_Ljava_lang_String_);
				return cb_target_Ljava_lang_String_;
			}

			/// <summary>
			/// Java-to-managed entry for target on ContentInteraction.
			/// </summary>
			static IntPtr n_Target_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_contentTarget)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Copies the Java string without taking ownership.
				string? contentTarget = JNIEnv.GetString (native_contentTarget, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Target (contentTarget));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentInteraction']/method[@name='target' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("target", "(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$ContentInteraction;", "GetTarget_Ljava_lang_String_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction? Target (string? contentTarget)
			{
				// Key for target(String) returning ContentInteraction.
				const string __id = "target.(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$ContentInteraction;";
				// Temporary Java string; the finally clause releases it.
				IntPtr native_contentTarget = JNIEnv.NewString (contentTarget);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_contentTarget);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					// Wraps the result as ContentInteraction so that calls can be chained.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Runs on both success and exception.
					JNIEnv.DeleteLocalRef (native_contentTarget);
				}
			}

			/// <summary>
			/// Cached for the DalsavexApplication overload of with. The Tracker overload has its own
			/// field, because the two descriptors register as two separate native methods.
			/// </summary>
			static Delegate? cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
#pragma warning disable 0169
			/// <summary>
			/// Connector for with(DalsavexApplication), backed by the field described above.
			/// </summary>
			static Delegate GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Java-to-managed entry for with(DalsavexApplication) on ContentInteraction.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Borrowed reference; null stays null.
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				__this.With (this_);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentInteraction']/method[@name='with' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.DalsavexApplication']]"
			[Register ("with", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", "GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_)
			{
				// Void descriptor, so the call below uses InvokeVirtualVoidMethod.
				const string __id = "with.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// Calls with on the Java peer.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Keeps the DalsavexApplication wrapper alive until the Java call returns.
					global::System.GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Cached delegate for the Tracker overload of with.
			/// </summary>
			static Delegate? cb_with_Lorg_dalsavex_sdk_Tracker_;
#pragma warning disable 0169
			/// <summary>
			/// Lazily builds the delegate for n_With_Lorg_dalsavex_sdk_Tracker_.
			/// </summary>
			static Delegate GetWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_with_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_With_Lorg_dalsavex_sdk_Tracker_);
				return cb_with_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Java-to-managed entry for with(Tracker) on ContentInteraction.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Tracker? this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				// Virtual call into any managed override of With(Tracker).
				__this.With (this_);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$ContentInteraction']/method[@name='with' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
			[Register ("with", "(Lorg/dalsavex/sdk/Tracker;)V", "GetWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Tracker? this_)
			{
				// Key selecting the Tracker overload of with.
				const string __id = "with.(Lorg/dalsavex/sdk/Tracker;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// Invokes the Java method; nothing is returned.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Holds the Tracker wrapper until Java is done with its handle.
					global::System.GC.KeepAlive (this_);
				}
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$Dimension']"
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$Dimension", DoNotGenerateAcw=true)]
		public class Dimension : global::Org.Dalsavex.Sdk.Extra.TrackHelper {
			/// <summary>
			/// Hides TrackHelper's class_ref so that code in this type gets the
			/// TrackHelper$Dimension class rather than the outer class.
			/// </summary>
			internal new static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Derives from TrackHelper rather than Java.Lang.Object; this constructor lets the
			/// runtime wrap an existing Java Dimension.
			/// </summary>
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("CodeQuality", "IDE0060:Remove unused parameter", Justification = "This parameter is required to avoid a TypeLoadException")]
			protected Dimension (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Returns Dimension's own table, not the one inherited from TrackHelper, so lookups
			/// resolve against TrackHelper$Dimension.
			/// </summary>
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get {
					return _members;
				}
			}

			/// <summary>
			/// Java class handle for TrackHelper$Dimension, used by the base type for dispatch
			/// decisions.
			/// </summary>
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// Reports Dimension as the managed type bound to this Java class.
			/// </summary>
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Per-class table keyed by the nested Java class name.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$Dimension", typeof (Dimension));
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper$Download']"
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$Download", DoNotGenerateAcw=true)]
		public partial class Download : global::Java.Lang.Object {
			/// <summary>
			/// JNI class reference for TrackHelper$Download, read from _members.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Exposes Download's own method table to the base wrapper.
			/// </summary>
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get {
					return _members;
				}
			}

			/// <summary>
			/// Java class handle for TrackHelper$Download.
			/// </summary>
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// Managed type bound to TrackHelper$Download.
			/// </summary>
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Used by the runtime to wrap an existing Java Download; transfer decides ownership of
			/// javaReference.
			/// </summary>
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("CodeQuality", "IDE0060:Remove unused parameter", Justification = "This parameter is required to avoid a TypeLoadException")]
			protected Download (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Cached delegate for force, created on the first request.
			/// </summary>
			static Delegate? cb_force;
#pragma warning disable 0169
			/// <summary>
			/// Returns the cached delegate for n_Force, creating it on first use.
			/// </summary>
			static Delegate GetForceHandler ()
			{
				if (cb_force == null)
					cb_force = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Force);
				return cb_force;
			}

			/// <summary>
			/// Java-to-managed entry for force: finds the managed Download peer without taking its
			/// reference and calls the managed Force.
			/// </summary>
			static IntPtr n_Force (IntPtr jnienv, IntPtr native__this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The managed result becomes a fresh local reference for the Java caller, or zero
				// when it is null.
				return JNIEnv.ToLocalJniHandle (__this.Force ());
			}
#pragma warning restore 0169

			static Delegate? cb_identifier_Lorg_dalsavex_sdk_extra_DownloadTracker_Extra_;
			static Delegate? cb_version_Ljava_lang_String_;
			static Delegate? cb_with_Lorg_dalsavex_sdk_Tracker_;

		}
	}
}

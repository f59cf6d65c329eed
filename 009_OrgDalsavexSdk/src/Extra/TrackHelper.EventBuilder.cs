/*
 * Lets managed code drive three Java classes nested in TrackHelper (Download, EventBuilder and
 * Exception), and lets Java call back into managed overrides of the same methods. A managed call
 * packs its arguments into JNI values, calls the Java method named by a name-plus-signature string
 * through the class's JniPeerMembers, and wraps the returned Java reference in a managed peer. In
 * the other direction, Java reaches a static n_ method through a cached delegate; that method
 * finds the managed peers for its JNI handles, calls the public virtual method and turns the
 * result back into a JNI local reference. Every builder-style method returns a wrapper for the
 * Java object Java returned, so calls can be chained and then ended with Build, which yields a
 * TrackMe.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Org.Dalsavex.Sdk.Extra
{
	public partial class TrackHelper : global::Java.Lang.Object
	{

		public partial class Download : global::Java.Lang.Object
		{
			/// <summary>
			/// Ties Download to the Java class TrackHelper$Download; each InvokeVirtual call in
			/// Download looks up its Java method ID through this object, using the string in that
			/// method's __id.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$Download", typeof (Download));

			/// <summary>
			/// The three Register arguments are the Java method name, its JNI signature and the
			/// name of the static method that supplies the Java-to-managed callback delegate.
			/// </summary>
			[Register ("force", "()Lorg/dalsavex/sdk/extra/TrackHelper$Download;", "GetForceHandler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download Force ()
			{
				// The key is the Java name, a dot, then the JNI signature, and it must match the
				// Java method exactly; otherwise the method ID lookup fails when the call is made.
				const string __id = "force.()Lorg/dalsavex/sdk/extra/TrackHelper$Download;";
				try {
					// Passes null for the argument pointer because force takes no parameters.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// TransferLocalRef hands the local reference returned by Java to the wrapper,
					// which then releases it, so no DeleteLocalRef follows; a zero handle (a Java
					// null) gives a null result.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

#pragma warning disable 0169
			/// <summary>
			/// Creates the callback delegate on first request and caches it in a static field, so
			/// later requests return the same delegate instead of wrapping the method again.
			/// </summary>
			static Delegate GetIdentifier_Lorg_dalsavex_sdk_extra_DownloadTracker_Extra_Handler ()
			{
				// The delegate type must match n_Identifier exactly: JNIEnv pointer, this handle
				// and one object handle in, one object handle out.
				if (cb_identifier_Lorg_dalsavex_sdk_extra_DownloadTracker_Extra_ == null)
					cb_identifier_Lorg_dalsavex_sdk_extra_DownloadTracker_Extra_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Identifier_Lorg_dalsavex_sdk_extra_DownloadTracker_Extra_);
				return cb_identifier_Lorg_dalsavex_sdk_extra_DownloadTracker_Extra_;
			}

			/// <summary>
			/// Entry point for Java calls to identifier: it maps the Java receiver and argument to
			/// their managed peers and runs the virtual Identifier, so a managed override is what
			/// actually executes.
			/// </summary>
			static IntPtr n_Identifier_Lorg_dalsavex_sdk_extra_DownloadTracker_Extra_ (IntPtr jnienv, IntPtr native__this, IntPtr native_identifier)
			{
				// DoNotTransfer is used because the calling Java frame still owns these handles;
				// the managed peer must not release them.
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Extra.DownloadTracker.IExtra p0 = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DownloadTracker.IExtra> (native_identifier, JniHandleOwnership.DoNotTransfer);
				// ToLocalJniHandle creates a new local reference for the returned object, which
				// the Java caller then owns; a null result becomes a zero handle.
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Identifier (p0));
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// The name of the callback getter here must match the static method above, or Java
			/// cannot bind its identifier call to managed code.
			/// </summary>
			[Register ("identifier", "(Lorg/dalsavex/sdk/extra/DownloadTracker$Extra;)Lorg/dalsavex/sdk/extra/TrackHelper$Download;", "GetIdentifier_Lorg_dalsavex_sdk_extra_DownloadTracker_Extra_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download Identifier (global::Org.Dalsavex.Sdk.Extra.DownloadTracker.IExtra identifier)
			{
				// Key for the Java method identifier, which takes a DownloadTracker$Extra and
				// returns the Download, so calls can be chained.
				const string __id = "identifier.(Lorg/dalsavex/sdk/extra/DownloadTracker$Extra;)Lorg/dalsavex/sdk/extra/TrackHelper$Download;";
				try {
					// A one-slot argument array on the stack avoids a heap allocation, and it
					// lives only until this method returns, which outlasts the Java call.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// IExtra is an interface, so the argument is cast to Java.Lang.Object to reach
					// its handle; an implementation that is not a Java.Lang.Object makes the cast
					// throw, and null is sent to Java as null.
					__args [0] = new JniArgumentValue ((identifier == null) ? IntPtr.Zero : ((global::Java.Lang.Object) identifier).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the managed wrapper alive until the Java call has finished, so
					// collection cannot release the handle that Java is still using.
					GC.KeepAlive (identifier);
				}
			}

#pragma warning disable 0169
			/// <summary>
			/// Caches the delegate that Java uses to reach the managed Version method.
			/// </summary>
			static Delegate GetVersion_Ljava_lang_String_Handler ()
			{
				if (cb_version_Ljava_lang_String_ == null)
					cb_version_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Version_Ljava_lang_String_);
				return cb_version_Ljava_lang_String_;
			}

			/// <summary>
			/// Converts the Java string argument to a managed string and calls the virtual Version,
			/// then returns its result to Java as a new local reference.
			/// </summary>
			static IntPtr n_Version_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_version)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// GetString copies the Java characters into a managed string; DoNotTransfer leaves
				// the Java reference with the caller.
				string p0 = JNIEnv.GetString (native_version, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Version (p0));
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Binds version(String), which returns the Download for chaining.
			/// </summary>
			[Register ("version", "(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Download;", "GetVersion_Ljava_lang_String_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download Version (string version)
			{
				const string __id = "version.(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Download;";
				// NewString creates a JNI local reference to a Java copy of the string; it has to
				// be deleted once the call is over.
				IntPtr native_version = JNIEnv.NewString (version);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_version);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Deleting the reference in finally frees it even when the Java call throws,
					// so repeated calls do not use up local reference slots.
					JNIEnv.DeleteLocalRef (native_version);
				}
			}

#pragma warning disable 0169
			/// <summary>
			/// Caches a delegate of Action type because the Java with method returns void.
			/// </summary>
			static Delegate GetWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_with_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_With_Lorg_dalsavex_sdk_Tracker_);
				return cb_with_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Java-to-managed entry for with(Tracker); since it returns nothing, no local
			/// reference is made for Java.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_tracker)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Tracker p0 = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_tracker, JniHandleOwnership.DoNotTransfer);
				__this.With (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Binds the void with(Tracker) on Download; unlike the other Download methods it
			/// returns nothing and cannot be chained.
			/// </summary>
			[Register ("with", "(Lorg/dalsavex/sdk/Tracker;)V", "GetWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Tracker tracker)
			{
				const string __id = "with.(Lorg/dalsavex/sdk/Tracker;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Tracker is passed by its handle without a cast; null becomes a Java null
					// argument.
					__args [0] = new JniArgumentValue ((tracker == null) ? IntPtr.Zero : tracker.Handle);
					// InvokeVirtualVoidMethod is used because the signature ends in V, so there is
					// no result to wrap.
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Holds the Tracker wrapper alive until the Java call has returned.
					GC.KeepAlive (tracker);
				}
			}

		}


		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.EventBuilder']"
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$EventBuilder", DoNotGenerateAcw=true)]
		public class EventBuilder : global::Java.Lang.Object
		{
			/// <summary>
			/// Per-class JNI metadata for TrackHelper$EventBuilder; the overrides below and each
			/// call key in this class resolve through it.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$EventBuilder", typeof (EventBuilder));

			/// <summary>
			/// Exposes the JNI class handle of TrackHelper$EventBuilder to other code in the
			/// assembly.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Returning this class's own members makes the base Java.Lang.Object resolve methods
			/// against TrackHelper$EventBuilder rather than against java.lang.Object.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// The Java class handle the base type compares against when deciding how to dispatch
			/// calls for this instance.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// With ThresholdClass, marks EventBuilder as the type whose Java methods this wrapper
			/// binds; the peer members use it to tell a plain EventBuilder from a managed subclass,
			/// so that a subclass override calling base does not loop back into itself.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Used by the runtime to wrap an existing Java EventBuilder; transfer says whether the
			/// new peer takes ownership of javaReference.
			/// </summary>
			protected EventBuilder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Cache for the build callback delegate, filled on first request by GetBuildHandler.
			/// </summary>
			static Delegate cb_build;
#pragma warning disable 0169
			/// <summary>
			/// Lazily builds and caches the delegate Java uses to call the managed Build.
			/// </summary>
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Build);
				return cb_build;
			}

			/// <summary>
			/// Java-to-managed entry for build: finds the managed peer for the Java receiver and
			/// returns the TrackMe that Build gives as a fresh local reference.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			/// <summary>
			/// Ends a chain: build takes no arguments and returns a TrackMe, not the builder.
			/// </summary>
			[Register ("build", "()Lorg/dalsavex/sdk/TrackMe;", "GetBuildHandler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe Build ()
			{
				const string __id = "build.()Lorg/dalsavex/sdk/TrackMe;";
				try {
					// Passes null as the argument pointer because build has no parameters.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// The wrapper takes over the returned local reference; a Java null gives a
					// null TrackMe.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			/// <summary>
			/// Cache for the delegate Java uses to reach the managed Name method.
			/// </summary>
			static Delegate cb_name_Ljava_lang_String_;
#pragma warning disable 0169
			static Delegate GetName_Ljava_lang_String_Handler ()
			{
				if (cb_name_Ljava_lang_String_ == null)
					cb_name_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Name_Ljava_lang_String_);
				return cb_name_Ljava_lang_String_;
			}

			/// <summary>
			/// Converts the Java string to managed form before calling the virtual Name, then hands
			/// its result back to Java as a new local reference.
			/// </summary>
			static IntPtr n_Name_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				string p0 = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Name (p0));
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Binds name(String), which returns an EventBuilder so calls like Name, Path and Value
			/// can be chained before Build.
			/// </summary>
			[Register ("name", "(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$EventBuilder;", "GetName_Ljava_lang_String_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder Name (string name)
			{
				const string __id = "name.(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$EventBuilder;";
				// The Java copy of name is a local reference that must be freed in the finally
				// block below.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					// If Java returns the same builder, GetObject on the next line resolves it to
					// the existing managed peer rather than a new object.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Frees the Java string even if the call throws.
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			/// <summary>
			/// Cache for the path callback delegate, filled on first request.
			/// </summary>
			static Delegate cb_path_Ljava_lang_String_;
#pragma warning disable 0169
			static Delegate GetPath_Ljava_lang_String_Handler ()
			{
				if (cb_path_Ljava_lang_String_ == null)
					cb_path_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Path_Ljava_lang_String_);
				return cb_path_Ljava_lang_String_;
			}

			/// <summary>
			/// Java-to-managed entry for path, shaped like the one for name: copy the string, call
			/// the virtual Path, return a new local reference.
			/// </summary>
			static IntPtr n_Path_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_path)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				string p0 = JNIEnv.GetString (native_path, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Path (p0));
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Binds path(String), which returns the builder for chaining.
			/// </summary>
			[Register ("path", "(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$EventBuilder;", "GetPath_Ljava_lang_String_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder Path (string path)
			{
				const string __id = "path.(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$EventBuilder;";
				// Local reference to a Java copy of path, released in finally.
				IntPtr native_path = JNIEnv.NewString (path);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_path);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Releases the Java string whether or not the call succeeded.
					JNIEnv.DeleteLocalRef (native_path);
				}
			}

			/// <summary>
			/// Cache for the safelyWith(DalsavexApplication) callback; the Tracker overload has its
			/// own field so the two Java overloads stay distinct.
			/// </summary>
			static Delegate cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
#pragma warning disable 0169
			/// <summary>
			/// The Func's last type argument is bool because the Java signature ends in Z.
			/// </summary>
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Java-to-managed entry for safelyWith(DalsavexApplication); it returns the managed
			/// bool directly with no reference conversion.
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Resolves the Java argument to a DalsavexApplication peer without taking
				// ownership of the handle.
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication p0 = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				bool __ret = __this.SafelyWith (p0);
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Cache for the safelyWith(Tracker) callback, kept apart from the DalsavexApplication
			/// one above.
			/// </summary>
			static Delegate cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
#pragma warning disable 0169
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_SafelyWith_Lorg_dalsavex_sdk_Tracker_);
				return cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Java-to-managed entry for safelyWith(Tracker); it differs from the previous one only
			/// in the peer type of the argument.
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Tracker p0 = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				bool __ret = __this.SafelyWith (p0);
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Binds the DalsavexApplication overload of safelyWith; the JNI signature, not the C#
			/// name, picks which Java method is called.
			/// </summary>
			[Register ("safelyWith", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_)
			{
				const string __id = "safelyWith.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The argument is cast to Java.Lang.Object to reach its handle; null reaches
					// Java as null.
					__args [0] = new JniArgumentValue ((this_ == null) ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// InvokeVirtualBooleanMethod returns a managed bool directly, so there is no
					// reference to wrap or release.
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
					return __rm;
				} finally {
					// Keeps the DalsavexApplication wrapper alive until the Java call has
					// returned.
					GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Calling SafelyWith(null) or With(null) with an untyped null does not compile,
			/// because both overloads accept it. Callers must cast the null to Tracker or
			/// DalsavexApplication, and that choice picks which Java method runs.
			/// </summary>
			[Register ("safelyWith", "(Lorg/dalsavex/sdk/Tracker;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Tracker this_)
			{
				// Same Java name as the overload above but a different signature, so it resolves
				// to a separate Java method.
				const string __id = "safelyWith.(Lorg/dalsavex/sdk/Tracker;)Z";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A Tracker handle can be read without a cast; null becomes a Java null.
					__args [0] = new JniArgumentValue ((this_ == null) ? IntPtr.Zero : this_.Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
					return __rm;
				} finally {
					GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Cache for the value callback delegate, filled on first request.
			/// </summary>
			static Delegate cb_value_Ljava_lang_Float_;
#pragma warning disable 0169
			static Delegate GetValue_Ljava_lang_Float_Handler ()
			{
				if (cb_value_Ljava_lang_Float_ == null)
					cb_value_Ljava_lang_Float_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Value_Ljava_lang_Float_);
				return cb_value_Ljava_lang_Float_;
			}

			/// <summary>
			/// Java-to-managed entry for value: the boxed Java Float is mapped to a Java.Lang.Float
			/// peer, not unboxed to a float.
			/// </summary>
			static IntPtr n_Value_Ljava_lang_Float_ (IntPtr jnienv, IntPtr native__this, IntPtr native_value)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// A Java null argument gives a null Float peer, which the managed Value receives
				// as is.
				global::Java.Lang.Float p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Float> (native_value, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Value (p0));
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Binds value(Float); the parameter is the boxed Java type, so null can be passed, and
			/// the builder is returned for chaining.
			/// </summary>
			[Register ("value", "(Ljava/lang/Float;)Lorg/dalsavex/sdk/extra/TrackHelper$EventBuilder;", "GetValue_Ljava_lang_Float_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder Value (global::Java.Lang.Float value)
			{
				const string __id = "value.(Ljava/lang/Float;)Lorg/dalsavex/sdk/extra/TrackHelper$EventBuilder;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// The Float is cast to Java.Lang.Object to reach its handle; for example, new
					// Java.Lang.Float(2.5f) is sent as a Java Float object, not as a primitive.
					__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					GC.KeepAlive (value);
				}
			}

			/// <summary>
			/// Cache for the with(DalsavexApplication) callback delegate.
			/// </summary>
			static Delegate cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
#pragma warning disable 0169
			static Delegate GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Java-to-managed entry for the void with(DalsavexApplication); it returns nothing to
			/// Java.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication p0 = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				__this.With (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Cache for the with(Tracker) callback delegate, separate from the DalsavexApplication
			/// one.
			/// </summary>
			static Delegate cb_with_Lorg_dalsavex_sdk_Tracker_;
#pragma warning disable 0169
			static Delegate GetWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_with_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_With_Lorg_dalsavex_sdk_Tracker_);
				return cb_with_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Java-to-managed entry for the void with(Tracker).
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Tracker p0 = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				__this.With (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// Binds with(DalsavexApplication); it returns void, so it cannot be chained and is
			/// called after the builder has been set up.
			/// </summary>
			[Register ("with", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", "GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_)
			{
				// The signature ends in V, so the call below goes through InvokeVirtualVoidMethod.
				const string __id = "with.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((this_ == null) ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Binds the Tracker overload of with; as with SafelyWith, callers passing null must
			/// cast it to pick an overload.
			/// </summary>
			[Register ("with", "(Lorg/dalsavex/sdk/Tracker;)V", "GetWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Tracker this_)
			{
				// Key for with(Tracker); it shares the name with the overload above and is told
				// apart only by its signature.
				const string __id = "with.(Lorg/dalsavex/sdk/Tracker;)V";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((this_ == null) ? IntPtr.Zero : this_.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					GC.KeepAlive (this_);
				}
			}

		}


		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Exception']"
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$Exception", DoNotGenerateAcw=true)]
		public partial class Exception : global::Java.Lang.Object
		{
			/// <summary>
			/// Callback caches declared up front for this class; each is filled lazily by its
			/// Get...Handler method.
			/// </summary>
			static Delegate cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			static Delegate cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			static Delegate cb_with_Lorg_dalsavex_sdk_Tracker_;

			/// <summary>
			/// Exposes the JNI class handle of TrackHelper$Exception to other code in the assembly.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Points the base Java.Lang.Object at this class's own peer members, so member lookups
			/// target TrackHelper$Exception.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// The Java class handle used to decide how calls on this instance are dispatched.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// The managed type that counts as the bound Exception class when telling it apart from
			/// managed subclasses.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java TrackHelper$Exception; transfer decides whether the peer owns
			/// javaReference.
			/// </summary>
			protected Exception (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Cache for the build callback of this class, separate from the EventBuilder one of
			/// the same name.
			/// </summary>
			static Delegate cb_build;
#pragma warning disable 0169
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Build);
				return cb_build;
			}

			/// <summary>
			/// Java-to-managed entry for Exception.build; it returns the TrackMe as a new local
			/// reference.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			/// <summary>
			/// Ends an Exception chain by building a TrackMe.
			/// </summary>
			[Register ("build", "()Lorg/dalsavex/sdk/TrackMe;", "GetBuildHandler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe Build ()
			{
				const string __id = "build.()Lorg/dalsavex/sdk/TrackMe;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			/// <summary>
			/// Cache for the description callback delegate.
			/// </summary>
			static Delegate cb_description_Ljava_lang_String_;
#pragma warning disable 0169
			static Delegate GetDescription_Ljava_lang_String_Handler ()
			{
				if (cb_description_Ljava_lang_String_ == null)
					cb_description_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Description_Ljava_lang_String_);
				return cb_description_Ljava_lang_String_;
			}

			/// <summary>
			/// Copies the Java description string to managed form, calls the virtual Description
			/// and returns its result as a new local reference.
			/// </summary>
			static IntPtr n_Description_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_description)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				string p0 = JNIEnv.GetString (native_description, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Description (p0));
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Binds description(String), which returns the Exception builder for chaining.
			/// </summary>
			[Register ("description", "(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Exception;", "GetDescription_Ljava_lang_String_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception Description (string description)
			{
				const string __id = "description.(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Exception;";
				// Local reference to the Java copy of description, released in finally.
				IntPtr native_description = JNIEnv.NewString (description);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_description);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_description);
				}
			}

			/// <summary>
			/// Cache for the fatal callback; the Z suffix reflects its single boolean parameter.
			/// </summary>
			static Delegate cb_fatal_Z;
#pragma warning disable 0169
			/// <summary>
			/// The delegate takes a bool in place of a handle because Java passes the primitive
			/// boolean by value.
			/// </summary>
			static Delegate GetFatal_ZHandler ()
			{
				if (cb_fatal_Z == null)
					cb_fatal_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool, IntPtr>) n_Fatal_Z);
				return cb_fatal_Z;
			}

			/// <summary>
			/// The bool arrives by value, so there is no peer lookup for the argument, only for the
			/// receiver.
			/// </summary>
			static IntPtr n_Fatal_Z (IntPtr jnienv, IntPtr native__this, bool isFatal)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Fatal (isFatal));
			}
#pragma warning restore 0169

			/// <summary>
			/// Binds fatal(boolean), which returns the Exception builder for chaining.
			/// </summary>
			[Register ("fatal", "(Z)Lorg/dalsavex/sdk/extra/TrackHelper$Exception;", "GetFatal_ZHandler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception Fatal (bool isFatal)
			{
				const string __id = "fatal.(Z)Lorg/dalsavex/sdk/extra/TrackHelper$Exception;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A primitive bool is passed by value; as there is no wrapper whose handle
					// Java could still be using, the finally block has nothing to release or keep
					// alive.
					__args [0] = new JniArgumentValue (isFatal);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			/// <summary>
			/// Cache for this class's safelyWith(DalsavexApplication) callback.
			/// </summary>
			static Delegate cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
#pragma warning disable 0169
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Java-to-managed entry for safelyWith(DalsavexApplication) on Exception; it resolves
			/// both peers without taking ownership and returns the bool from the virtual
			/// SafelyWith.
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication p0 = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				bool __ret = __this.SafelyWith (p0);
				return __ret;
			}
#pragma warning restore 0169
		}
	}
}

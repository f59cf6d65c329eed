/*
 * Wraps a Java builder so managed code can create it, read its API URL, site id, tracker name and
 * application base URL, change the tracker name and base URL, and turn it into a Tracker for a
 * given Dalsavex instance. Each managed member packs its arguments into JNI values and calls the
 * Java method through the shared static _members table, keyed by method name plus signature. It
 * then turns the returned local reference into a managed peer or string. For the virtual members,
 * a lazily cached delegate and an n_ callback let Java calls reach a managed override. String
 * arguments become JNI local references that are freed in finally blocks after each call.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Org.Dalsavex.Sdk {
	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackerBuilder']"
	[global::Android.Runtime.Register ("org/dalsavex/sdk/TrackerBuilder", DoNotGenerateAcw=true)]
	public class TrackerBuilder : global::Java.Lang.Object {

		/// <summary>
		/// The runtime uses this constructor to wrap a Java object that already exists, so no Java
		/// constructor runs; transfer says whether this peer takes over the given reference.
		/// </summary>
		protected TrackerBuilder (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackerBuilder']/constructor[@name='TrackerBuilder' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String']]"
		[Register (".ctor", "(Ljava/lang/String;ILjava/lang/String;)V", "")]
		public unsafe TrackerBuilder (string apiUrl, int siteId, string trackerName)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle means the Java object already exists and this peer is being
			// attached to it, so making a second Java object is skipped.
			if (Handle != IntPtr.Zero)
				return;

			// Each string becomes a JNI local reference, and the finally block below deletes both
			// whether or not construction throws.
			IntPtr native_apiUrl = JNIEnv.NewString (apiUrl);
			IntPtr native_trackerName = JNIEnv.NewString (trackerName);
			try {
				// The three slots follow the constructor signature in order: String, int, String.
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (native_apiUrl);
				__args [1] = new JniArgumentValue (siteId);
				__args [2] = new JniArgumentValue (native_trackerName);
				// Passing GetType() instead of the fixed type lets a managed subclass be created
				// as its own Java class instead of as a plain TrackerBuilder.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;ILjava/lang/String;)V", this.GetType (), __args);
				// The handle is attached before FinishCreateInstance runs, so the peer is already
				// linked to its Java object during that step; TransferLocalRef hands the local
				// reference over to the peer.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;ILjava/lang/String;)V", this, __args);
			} finally {
				// The string references are only needed for the duration of the constructor call.
				JNIEnv.DeleteLocalRef (native_apiUrl);
				JNIEnv.DeleteLocalRef (native_trackerName);
			}
		}

		/// <summary>
		/// Holds the Java-to-managed callback delegate; it is built on first request and reused
		/// afterwards.
		/// </summary>
		static Delegate cb_getApiUrl;
#pragma warning disable 0169
		/// <summary>
		/// The getter's Register attribute names this method, and the runtime calls it when a
		/// managed subclass overriding ApiUrl is registered with Java.
		/// </summary>
		static Delegate GetGetApiUrlHandler ()
		{
			if (cb_getApiUrl == null)
				cb_getApiUrl = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetApiUrl);
			return cb_getApiUrl;
		}

		/// <summary>
		/// Runs when Java calls getApiUrl on an object with a managed peer. It looks up that peer
		/// without taking ownership of the reference, reads ApiUrl, and returns a fresh local
		/// string reference to Java.
		/// </summary>
		static IntPtr n_GetApiUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.TrackerBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.ApiUrl);
		}
#pragma warning restore 0169

		public virtual unsafe string ApiUrl {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackerBuilder']/method[@name='getApiUrl' and count(parameter)=0]"
			[Register ("getApiUrl", "()Ljava/lang/String;", "GetGetApiUrlHandler")]
			get {
				// _members resolves the Java method from this name-plus-signature key and caches
				// the method id.
				const string __id = "getApiUrl.()Ljava/lang/String;";
				try {

					// Java.Interop makes a virtual call when this object is exactly a
					// TrackerBuilder and a non-virtual one for managed subclasses. That way an
					// override calling base does not loop back into itself.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// The returned reference is released once its text is copied into a managed
					// string.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached callback delegate for getApplicationBaseUrl, following the same pattern as
		/// cb_getApiUrl.
		/// </summary>
		static Delegate cb_getApplicationBaseUrl;
#pragma warning disable 0169
		/// <summary>
		/// Handler named in the ApplicationBaseUrl Register attribute; it builds the delegate once.
		/// </summary>
		static Delegate GetGetApplicationBaseUrlHandler ()
		{
			if (cb_getApplicationBaseUrl == null)
				cb_getApplicationBaseUrl = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetApplicationBaseUrl);
			return cb_getApplicationBaseUrl;
		}

		/// <summary>
		/// Maps the Java this to its managed peer and returns ApplicationBaseUrl as a new local
		/// string reference.
		/// </summary>
		static IntPtr n_GetApplicationBaseUrl (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.TrackerBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.ApplicationBaseUrl);
		}
#pragma warning restore 0169

		public virtual unsafe string ApplicationBaseUrl {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackerBuilder']/method[@name='getApplicationBaseUrl' and count(parameter)=0]"
			[Register ("getApplicationBaseUrl", "()Ljava/lang/String;", "GetGetApplicationBaseUrlHandler")]
			get {
				// Cache key for getApplicationBaseUrl; it takes no arguments, so null is passed in
				// place of an argument array.
				const string __id = "getApplicationBaseUrl.()Ljava/lang/String;";
				try {

					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached callback for getSiteId, which uses the int-returning delegate shape instead of
		/// the object-returning one.
		/// </summary>
		static Delegate cb_getSiteId;
#pragma warning disable 0169
		static Delegate GetGetSiteIdHandler ()
		{
			if (cb_getSiteId == null)
				cb_getSiteId = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetSiteId);
			return cb_getSiteId;
		}

		/// <summary>
		/// An int goes back to Java directly, so unlike the string getters there is no reference to
		/// create.
		/// </summary>
		static int n_GetSiteId (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.TrackerBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.SiteId;
		}
#pragma warning restore 0169

		public virtual unsafe int SiteId {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackerBuilder']/method[@name='getSiteId' and count(parameter)=0]"
			[Register ("getSiteId", "()I", "GetGetSiteIdHandler")]
			get {
				const string __id = "getSiteId.()I";
				try {

					// The result is a primitive, so there is no handle to convert or release.
					var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached callback delegate for getTrackerName.
		/// </summary>
		static Delegate cb_getTrackerName;
#pragma warning disable 0169
		static Delegate GetGetTrackerNameHandler ()
		{
			if (cb_getTrackerName == null)
				cb_getTrackerName = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetTrackerName);
			return cb_getTrackerName;
		}

		/// <summary>
		/// Maps the Java this to its managed peer and hands TrackerName back as a new local string
		/// reference.
		/// </summary>
		static IntPtr n_GetTrackerName (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.TrackerBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.TrackerName);
		}
#pragma warning restore 0169

		public virtual unsafe string TrackerName {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackerBuilder']/method[@name='getTrackerName' and count(parameter)=0]"
			[Register ("getTrackerName", "()Ljava/lang/String;", "GetGetTrackerNameHandler")]
			get {
				// Cache key for getTrackerName; the call and the release of the result match
				// ApiUrl.
				const string __id = "getTrackerName.()Ljava/lang/String;";
				try {

					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached callback delegate for build, whose shape takes one object argument and returns an
		/// object.
		/// </summary>
		static Delegate cb_build_Lorg_dalsavex_sdk_Dalsavex_;
#pragma warning disable 0169
		static Delegate GetBuild_Lorg_dalsavex_sdk_Dalsavex_Handler ()
		{
			if (cb_build_Lorg_dalsavex_sdk_Dalsavex_ == null)
				cb_build_Lorg_dalsavex_sdk_Dalsavex_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Build_Lorg_dalsavex_sdk_Dalsavex_);
			return cb_build_Lorg_dalsavex_sdk_Dalsavex_;
		}

		/// <summary>
		/// Neither the this reference nor the argument is owned here, because both belong to the
		/// Java caller. The Tracker returned by the managed Build goes back to Java as a new local
		/// reference.
		/// </summary>
		static IntPtr n_Build_Lorg_dalsavex_sdk_Dalsavex_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dalsavex)
		{
			global::Org.Dalsavex.Sdk.TrackerBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Org.Dalsavex.Sdk.Dalsavex p0 = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Dalsavex> (native_dalsavex, JniHandleOwnership.DoNotTransfer)!;
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Build (p0));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackerBuilder']/method[@name='build' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Dalsavex']]"
		[Register ("build", "(Lorg/dalsavex/sdk/Dalsavex;)Lorg/dalsavex/sdk/Tracker;", "GetBuild_Lorg_dalsavex_sdk_Dalsavex_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Tracker? Build (global::Org.Dalsavex.Sdk.Dalsavex? dalsavex)
		{
			// The signature ties this call to the Java build overload that takes a Dalsavex and
			// returns a Tracker.
			const string __id = "build.(Lorg/dalsavex/sdk/Dalsavex;)Lorg/dalsavex/sdk/Tracker;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null dalsavex is passed to Java as a null reference.
				__args [0] = new JniArgumentValue ((dalsavex == null) ? IntPtr.Zero : ((global::Java.Lang.Object) dalsavex).Handle);
				// The call passes only the raw handle, which is why the finally block must keep
				// the dalsavex peer alive.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// GetObject returns the managed peer for the returned Java Tracker and releases
				// the local reference.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the dalsavex peer from being collected while its handle is still in use by
				// the Java call.
				GC.KeepAlive (dalsavex);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackerBuilder']/method[@name='createDefault' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[Register ("createDefault", "(Ljava/lang/String;I)Lorg/dalsavex/sdk/TrackerBuilder;", "")]
		public static unsafe global::Org.Dalsavex.Sdk.TrackerBuilder? CreateDefault (string? apiUrl, int siteId)
		{
			// Static factory, so it has no instance handle and no callback; the apiUrl local
			// reference is freed in the finally block.
			IntPtr native_apiUrl = JNIEnv.NewString ((string?) apiUrl);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_apiUrl);
				__args [1] = new JniArgumentValue (siteId);
				// A static call has no virtual dispatch, so managed subclasses cannot override
				// createDefault.
				var __rm = _members.StaticMethods.InvokeObjectMethod ("createDefault.(Ljava/lang/String;I)Lorg/dalsavex/sdk/TrackerBuilder;", __args);
				// The builder Java returns is wrapped as a peer that owns the local reference.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackerBuilder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_apiUrl);
			}
		}

		/// <summary>
		/// Cached callback delegate for setApplicationBaseUrl.
		/// </summary>
		static Delegate cb_setApplicationBaseUrl_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetApplicationBaseUrl_Ljava_lang_String_Handler ()
		{
			if (cb_setApplicationBaseUrl_Ljava_lang_String_ == null)
				cb_setApplicationBaseUrl_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetApplicationBaseUrl_Ljava_lang_String_);
			return cb_setApplicationBaseUrl_Ljava_lang_String_;
		}

		/// <summary>
		/// The domain string is read without taking ownership because its reference belongs to the
		/// Java caller. The builder the managed method returns goes back to Java as a new local
		/// reference.
		/// </summary>
		static IntPtr n_SetApplicationBaseUrl_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_domain)
		{
			global::Org.Dalsavex.Sdk.TrackerBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? p0 = JNIEnv.GetString (native_domain, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.SetApplicationBaseUrl (p0));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackerBuilder']/method[@name='setApplicationBaseUrl' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setApplicationBaseUrl", "(Ljava/lang/String;)Lorg/dalsavex/sdk/TrackerBuilder;", "GetSetApplicationBaseUrl_Ljava_lang_String_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackerBuilder? SetApplicationBaseUrl (string? domain)
		{
			// The domain becomes a local reference that lives only for the duration of the Java
			// call.
			IntPtr native_domain = JNIEnv.NewString ((string?) domain);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_domain);
				const string __id = "setApplicationBaseUrl.(Ljava/lang/String;)Lorg/dalsavex/sdk/TrackerBuilder;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// The setter returns a builder, so calls can be chained; the result is wrapped as
				// a managed peer.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackerBuilder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_domain);
			}
		}

		/// <summary>
		/// Cached callback delegate for setTrackerName.
		/// </summary>
		static Delegate cb_setTrackerName_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetTrackerName_Ljava_lang_String_Handler ()
		{
			if (cb_setTrackerName_Ljava_lang_String_ == null)
				cb_setTrackerName_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_SetTrackerName_Ljava_lang_String_);
			return cb_setTrackerName_Ljava_lang_String_;
		}

		/// <summary>
		/// Same flow as the setApplicationBaseUrl callback, but it forwards the name to
		/// SetTrackerName.
		/// </summary>
		static IntPtr n_SetTrackerName_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			global::Org.Dalsavex.Sdk.TrackerBuilder __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? p0 = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.SetTrackerName (p0));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackerBuilder']/method[@name='setTrackerName' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setTrackerName", "(Ljava/lang/String;)Lorg/dalsavex/sdk/TrackerBuilder;", "GetSetTrackerName_Ljava_lang_String_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackerBuilder? SetTrackerName (string? name)
		{
			// The name becomes a local reference, which the finally block deletes after the call.
			IntPtr native_name = JNIEnv.NewString ((string?) name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				const string __id = "setTrackerName.(Ljava/lang/String;)Lorg/dalsavex/sdk/TrackerBuilder;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// The builder Java returns is wrapped for chaining, just as in
				// SetApplicationBaseUrl.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackerBuilder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// One table per class, shared by every instance and by CreateDefault. It holds the Java
		/// class reference and caches method ids by name and signature.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/TrackerBuilder", typeof (TrackerBuilder));

		/// <summary>
		/// Hides the inherited class_ref so that code in this assembly gets the Java class of
		/// TrackerBuilder.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// Gives the runtime this class's table, so inherited code resolves methods on
			// TrackerBuilder.
			get {
				return _members;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			// The runtime checks the Java class and managed type at 299 and 307 to tell an exact
			// TrackerBuilder from a managed subclass when choosing between virtual and non-virtual
			// calls.
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			// Managed counterpart of ThresholdClass, taken from the same table.
			get {
				return _members.ManagedPeerType;
			}
		}

	}
}

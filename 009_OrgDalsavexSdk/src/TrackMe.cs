/*
 * Exposes the Java class org.dalsavex.sdk.TrackMe to C# as a peer object. Each public member packs
 * its managed arguments into JNI argument values and calls the matching Java method, found by name
 * and JNI signature through the shared _members table; it then wraps the returned reference as a
 * string, bool, dictionary or TrackMe. The opposite direction runs through the static n_ methods,
 * which Java reaches through the lazily cached delegates named in each Register attribute. They
 * unwrap the JNI handles and call the virtual C# member, so overrides in managed subclasses are
 * what Java sees. Every Set, TrySet and PutAll overload returns a TrackMe, and most key-based
 * members take a QueryParams object rather than a plain string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Runtime;

namespace Org.Dalsavex.Sdk {
	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']"
	[global::Android.Runtime.Register ("org/dalsavex/sdk/TrackMe", DoNotGenerateAcw=true)]
	public class TrackMe : global::Java.Lang.Object {
		/// <summary>
		/// Holds the JNI class name and the managed type, and every constructor and instance call
		/// below resolves its Java method ID through it by the __id string. The class name must
		/// match the Register attribute on the type, and each __id must name a real Java member and
		/// signature, or the lookup fails when that member is first called.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/TrackMe", typeof (TrackMe));

		/// <summary>
		/// Raw JNI handle of the Java class, resolved through _members; it is internal, so other
		/// code in the assembly can reach the class without a member table of its own.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Gives the base Java.Lang.Object this class's member table instead of the base one; the
		/// two attributes only hide this plumbing from the debugger and from code completion.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the base class which Java class and which managed
		/// type this binding stands for, so it can tell a plain TrackMe apart from a managed
		/// subclass of it.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Returns the managed type recorded in _members, which is TrackMe itself, not the runtime
		/// type of a subclass instance.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists. transfer says whether this wrapper takes over
		/// the reference it is given or leaves it with the caller. The runtime uses this path when
		/// a Java TrackMe reaches managed code and no wrapper exists for it yet.
		/// </summary>
		protected TrackMe (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/constructor[@name='TrackMe' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe TrackMe () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// JNI descriptor of the Java constructor with no parameters; ()V means an empty
			// parameter list and a void return.
			const string __id = "()V";

			// The base call passes IntPtr.Zero, so Handle is normally zero here. It is already set
			// when the Java side created the object first and the runtime is running this
			// constructor for it, and then no second Java object may be made.
			if (Handle != IntPtr.Zero)
				return;

			// Creates the Java object for GetType(), which may be a managed subclass with its own
			// Java class, and returns a local reference to it.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
			// Binds this wrapper to the new object; TransferLocalRef means the wrapper takes over
			// the local reference, so the caller must not delete it.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			// Completes construction with the same signature. Splitting creation into two steps
			// registers the wrapper before the Java constructor body runs, so callbacks made from
			// that constructor into overridden members find this instance.
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/constructor[@name='TrackMe' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.TrackMe']]"
		[Register (".ctor", "(Lorg/dalsavex/sdk/TrackMe;)V", "")]
		public unsafe TrackMe (global::Org.Dalsavex.Sdk.TrackMe trackMe) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Descriptor of the Java constructor that takes another TrackMe; the L...; form names
			// an object parameter by its Java class.
			const string __id = "(Lorg/dalsavex/sdk/TrackMe;)V";

			// Same guard as the parameterless constructor: an existing handle means the Java
			// object already exists.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// One argument slot on the stack. It lives only until this method returns, which
				// covers the whole Java call.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// A null trackMe becomes a null JNI reference for the Java constructor to receive.
				// Otherwise the handle of its wrapper is passed, so Java gets a reference to the
				// same object.
				__args [0] = new global::Java.Interop.JniArgumentValue ((trackMe == null) ? IntPtr.Zero : trackMe.Handle);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Keeps trackMe reachable until the Java call has returned. Its handle sits only
				// in __args, where the garbage collector cannot see it, so without this its
				// wrapper could be finalized while Java still uses the handle.
				global::System.GC.KeepAlive (trackMe);
			}
		}

		/// <summary>
		/// Caches the delegate that lets Java call a managed override of IsEmpty; it is built on
		/// first request and reused after that.
		/// </summary>
		static Delegate cb_isEmpty;
		/// <summary>
		/// Named as the connector in the Register attribute on IsEmpty; the runtime asks for it
		/// when it binds native methods for a managed subclass that overrides the property.
		/// </summary>
		static Delegate GetIsEmptyHandler ()
		{
			// CreateDelegate wraps n_IsEmpty so that a managed exception thrown inside it is
			// handled before control goes back to Java.
			if (cb_isEmpty == null)
				cb_isEmpty = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_Z (n_IsEmpty));
			return cb_isEmpty;
		}

		/// <summary>
		/// Entry point from Java. native__this is the Java object the call was made on, and jnienv
		/// is the calling thread's JNI environment.
		/// </summary>
		static bool n_IsEmpty (IntPtr jnienv, IntPtr native__this)
		{
			// Finds or creates the managed wrapper. DoNotTransfer leaves the reference with the
			// JNI caller, so it is not deleted here.
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Reads the virtual property, so an override in a managed subclass decides what Java
			// receives.
			return __this.IsEmpty;
		}

		/// <summary>
		/// Asks the Java object through a virtual call, so an override in a Java subclass answers
		/// as well; Z is the JNI code for boolean.
		/// </summary>
		public virtual unsafe bool IsEmpty {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='isEmpty' and count(parameter)=0]"
			[Register ("isEmpty", "()Z", "GetIsEmptyHandler")]
			get {
				const string __id = "isEmpty.()Z";
				// The method takes no arguments, so null stands in for the argument array.
				return _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
			}
		}

		/// <summary>
		/// Connector cache for Get(string). The descriptor built into the field name keeps it apart
		/// from Get(QueryParams), which shares the Java name get.
		/// </summary>
		static Delegate cb_get_Ljava_lang_String_;
		static Delegate GetGet_Ljava_lang_String_Handler ()
		{
			if (cb_get_Ljava_lang_String_ == null)
				cb_get_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_L (n_Get_Ljava_lang_String_));
			return cb_get_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path for get(String): it converts the Java string to a managed one,
		/// calls the virtual Get, and returns the result as a new Java string reference.
		/// </summary>
		static IntPtr n_Get_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_queryParams)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// DoNotTransfer copies the characters but leaves the argument reference to the JNI
			// caller.
			var queryParams = JNIEnv.GetString (native_queryParams, JniHandleOwnership.DoNotTransfer);
			// NewString makes a fresh local reference, which is handed back to Java as the
			// method's return value.
			IntPtr __ret = JNIEnv.NewString (__this.Get (queryParams));
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='get' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("get", "(Ljava/lang/String;)Ljava/lang/String;", "GetGet_Ljava_lang_String_Handler")]
		public virtual unsafe string Get (string queryParams)
		{
			// Descriptor of get with one String parameter and a String result.
			const string __id = "get.(Ljava/lang/String;)Ljava/lang/String;";
			// Copies the managed string into a new Java string. Its local reference is deleted in
			// the finally block even if the Java call throws, so repeated calls do not fill the
			// JNI local reference table.
			IntPtr native_queryParams = JNIEnv.NewString (queryParams);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (native_queryParams);
				// Virtual invocation, so a Java subclass's get is the one that runs.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// TransferLocalRef lets GetString release the returned reference once its
				// characters have been copied into the managed string.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_queryParams);
			}
		}

		/// <summary>
		/// Connector cache for Get(QueryParams); the object parameter is marshalled by handle
		/// rather than by copying text.
		/// </summary>
		static Delegate cb_get_Lorg_dalsavex_sdk_QueryParams_;
		static Delegate GetGet_Lorg_dalsavex_sdk_QueryParams_Handler ()
		{
			if (cb_get_Lorg_dalsavex_sdk_QueryParams_ == null)
				cb_get_Lorg_dalsavex_sdk_QueryParams_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_L (n_Get_Lorg_dalsavex_sdk_QueryParams_));
			return cb_get_Lorg_dalsavex_sdk_QueryParams_;
		}

		/// <summary>
		/// Java-to-managed path for get(QueryParams): it wraps both objects and returns the
		/// override's string as a new Java string.
		/// </summary>
		static IntPtr n_Get_Lorg_dalsavex_sdk_QueryParams_ (IntPtr jnienv, IntPtr native__this, IntPtr native_queryParams)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Turns the QueryParams handle into its managed wrapper type; the reference stays
			// owned by the JNI caller.
			var queryParams = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (native_queryParams, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.NewString (__this.Get (queryParams));
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='get' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.QueryParams']]"
		[Register ("get", "(Lorg/dalsavex/sdk/QueryParams;)Ljava/lang/String;", "GetGet_Lorg_dalsavex_sdk_QueryParams_Handler")]
		public virtual unsafe string Get (global::Org.Dalsavex.Sdk.QueryParams queryParams)
		{
			// Descriptor of get taking a QueryParams and returning a String.
			const string __id = "get.(Lorg/dalsavex/sdk/QueryParams;)Ljava/lang/String;";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// The cast to Java.Lang.Object reaches the Handle of the QueryParams value; a null
				// queryParams becomes a null JNI reference.
				__args [0] = new global::Java.Interop.JniArgumentValue ((queryParams == null) ? IntPtr.Zero : ((global::Java.Lang.Object) queryParams).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps queryParams alive until the call returns, because only its raw handle is
				// in __args.
				global::System.GC.KeepAlive (queryParams);
			}
		}

		/// <summary>
		/// Connector cache for Has(QueryParams); its marshaller returns a JNI boolean rather than a
		/// reference.
		/// </summary>
		static Delegate cb_has_Lorg_dalsavex_sdk_QueryParams_;
		static Delegate GetHas_Lorg_dalsavex_sdk_QueryParams_Handler ()
		{
			if (cb_has_Lorg_dalsavex_sdk_QueryParams_ == null)
				cb_has_Lorg_dalsavex_sdk_QueryParams_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_Z (n_Has_Lorg_dalsavex_sdk_QueryParams_));
			return cb_has_Lorg_dalsavex_sdk_QueryParams_;
		}

		/// <summary>
		/// Java-to-managed path for has: it wraps the receiver and the argument, then returns the
		/// virtual Has result as a bool.
		/// </summary>
		static bool n_Has_Lorg_dalsavex_sdk_QueryParams_ (IntPtr jnienv, IntPtr native__this, IntPtr native_queryParams)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var queryParams = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (native_queryParams, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.Has (queryParams);
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='has' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.QueryParams']]"
		[Register ("has", "(Lorg/dalsavex/sdk/QueryParams;)Z", "GetHas_Lorg_dalsavex_sdk_QueryParams_Handler")]
		public virtual unsafe bool Has (global::Org.Dalsavex.Sdk.QueryParams queryParams)
		{
			// Descriptor of has taking a QueryParams and returning boolean.
			const string __id = "has.(Lorg/dalsavex/sdk/QueryParams;)Z";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue ((queryParams == null) ? IntPtr.Zero : ((global::Java.Lang.Object) queryParams).Handle);
				// InvokeVirtualBooleanMethod yields a managed bool directly, so no returned
				// reference needs releasing.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				global::System.GC.KeepAlive (queryParams);
			}
		}

		/// <summary>
		/// Connector cache for PutAll; both its argument and its result are TrackMe references.
		/// </summary>
		static Delegate cb_putAll_Lorg_dalsavex_sdk_TrackMe_;
		static Delegate GetPutAll_Lorg_dalsavex_sdk_TrackMe_Handler ()
		{
			if (cb_putAll_Lorg_dalsavex_sdk_TrackMe_ == null)
				cb_putAll_Lorg_dalsavex_sdk_TrackMe_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPL_L (n_PutAll_Lorg_dalsavex_sdk_TrackMe_));
			return cb_putAll_Lorg_dalsavex_sdk_TrackMe_;
		}

		/// <summary>
		/// Java-to-managed path for putAll: it wraps the receiver and the argument TrackMe, calls
		/// the virtual PutAll, and returns its result to Java.
		/// </summary>
		static IntPtr n_PutAll_Lorg_dalsavex_sdk_TrackMe_ (IntPtr jnienv, IntPtr native__this, IntPtr native_trackMe)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var trackMe = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (native_trackMe, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle gives Java a new local reference to the TrackMe returned by the
			// override.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.PutAll (trackMe));
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='putAll' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.TrackMe']]"
		[Register ("putAll", "(Lorg/dalsavex/sdk/TrackMe;)Lorg/dalsavex/sdk/TrackMe;", "GetPutAll_Lorg_dalsavex_sdk_TrackMe_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe PutAll (global::Org.Dalsavex.Sdk.TrackMe trackMe)
		{
			// Descriptor of putAll taking a TrackMe and returning a TrackMe.
			const string __id = "putAll.(Lorg/dalsavex/sdk/TrackMe;)Lorg/dalsavex/sdk/TrackMe;";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				// Passes the other TrackMe by handle; a null trackMe becomes a null JNI reference.
				__args [0] = new global::Java.Interop.JniArgumentValue ((trackMe == null) ? IntPtr.Zero : trackMe.Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Takes over the returned local reference and yields its managed wrapper. That
				// wrapper is this same instance when the Java method returns its receiver and this
				// wrapper is registered for it.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (trackMe);
			}
		}

		/// <summary>
		/// Connector cache for Set(string, string), the only Set overload whose key is a plain
		/// string.
		/// </summary>
		static Delegate cb_set_Ljava_lang_String_Ljava_lang_String_;
		static Delegate GetSet_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_set_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_set_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLL_L (n_Set_Ljava_lang_String_Ljava_lang_String_));
			return cb_set_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path for set(String, String): it copies both Java strings to managed
		/// ones, calls the virtual Set, and returns its TrackMe to Java.
		/// </summary>
		static IntPtr n_Set_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, IntPtr native_value)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer);
			var value = JNIEnv.GetString (native_value, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Set (key, value));
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='set' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("set", "(Ljava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/TrackMe;", "GetSet_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe Set (string key, string value)
		{
			// Descriptor of set with two String parameters and a TrackMe result.
			const string __id = "set.(Ljava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/TrackMe;";
			// Both strings are copied into Java strings before the try, and the finally block
			// deletes both local references after the call.
			IntPtr native_key = JNIEnv.NewString (key);
			IntPtr native_value = JNIEnv.NewString (value);
			try {
				// Two slots, filled in Java parameter order: key first, then value.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue (native_key);
				__args [1] = new global::Java.Interop.JniArgumentValue (native_value);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// The returned TrackMe reference is taken over and wrapped, as in PutAll.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_key);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Connector cache for Set(QueryParams, float); the F in the name is the JNI code for
		/// float.
		/// </summary>
		static Delegate cb_set_Lorg_dalsavex_sdk_QueryParams_F;
		static Delegate GetSet_Lorg_dalsavex_sdk_QueryParams_FHandler ()
		{
			if (cb_set_Lorg_dalsavex_sdk_QueryParams_F == null)
				cb_set_Lorg_dalsavex_sdk_QueryParams_F = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLF_L (n_Set_Lorg_dalsavex_sdk_QueryParams_F));
			return cb_set_Lorg_dalsavex_sdk_QueryParams_F;
		}

		/// <summary>
		/// The float arrives as a plain value, so only the key handle needs unwrapping.
		/// </summary>
		static IntPtr n_Set_Lorg_dalsavex_sdk_QueryParams_F (IntPtr jnienv, IntPtr native__this, IntPtr native_key, float value)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var key = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (native_key, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Set (key, value));
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='set' and count(parameter)=2 and parameter[1][@type='org.dalsavex.sdk.QueryParams'] and parameter[2][@type='float']]"
		[Register ("set", "(Lorg/dalsavex/sdk/QueryParams;F)Lorg/dalsavex/sdk/TrackMe;", "GetSet_Lorg_dalsavex_sdk_QueryParams_FHandler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe Set (global::Org.Dalsavex.Sdk.QueryParams key, float value)
		{
			// F, I, J and the String form in the descriptors pick float, int, long and string
			// values; that parameter type is all that tells the four Set(QueryParams, ...)
			// overloads apart on the Java side.
			const string __id = "set.(Lorg/dalsavex/sdk/QueryParams;F)Lorg/dalsavex/sdk/TrackMe;";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				// The key goes in by handle; a null key becomes a null JNI reference.
				__args [0] = new global::Java.Interop.JniArgumentValue ((key == null) ? IntPtr.Zero : ((global::Java.Lang.Object) key).Handle);
				// Primitive values need no conversion or release; they go into the slot as they
				// are.
				__args [1] = new global::Java.Interop.JniArgumentValue (value);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Only the key needs to be kept alive, because the float value is copied into the
				// slot.
				global::System.GC.KeepAlive (key);
			}
		}

		static Delegate cb_set_Lorg_dalsavex_sdk_QueryParams_I;
		static Delegate GetSet_Lorg_dalsavex_sdk_QueryParams_IHandler ()
		{
			if (cb_set_Lorg_dalsavex_sdk_QueryParams_I == null)
				cb_set_Lorg_dalsavex_sdk_QueryParams_I = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLI_L (n_Set_Lorg_dalsavex_sdk_QueryParams_I));
			return cb_set_Lorg_dalsavex_sdk_QueryParams_I;
		}

		/// <summary>
		/// Same unwrapping as the float overload, with an int value.
		/// </summary>
		static IntPtr n_Set_Lorg_dalsavex_sdk_QueryParams_I (IntPtr jnienv, IntPtr native__this, IntPtr native_key, int value)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var key = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (native_key, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Set (key, value));
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='set' and count(parameter)=2 and parameter[1][@type='org.dalsavex.sdk.QueryParams'] and parameter[2][@type='int']]"
		[Register ("set", "(Lorg/dalsavex/sdk/QueryParams;I)Lorg/dalsavex/sdk/TrackMe;", "GetSet_Lorg_dalsavex_sdk_QueryParams_IHandler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe Set (global::Org.Dalsavex.Sdk.QueryParams key, int value)
		{
			// Descriptor of set taking a QueryParams and an int.
			const string __id = "set.(Lorg/dalsavex/sdk/QueryParams;I)Lorg/dalsavex/sdk/TrackMe;";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue ((key == null) ? IntPtr.Zero : ((global::Java.Lang.Object) key).Handle);
				// The int is placed in the slot as it is, with no boxing or reference.
				__args [1] = new global::Java.Interop.JniArgumentValue (value);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (key);
			}
		}

		/// <summary>
		/// Connector cache for Set(QueryParams, string); its marshaller takes two references, key
		/// and value.
		/// </summary>
		static Delegate cb_set_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_;
		static Delegate GetSet_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_Handler ()
		{
			if (cb_set_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_ == null)
				cb_set_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLL_L (n_Set_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_));
			return cb_set_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path: the key is wrapped by handle and the value is copied into a
		/// managed string before the virtual Set runs.
		/// </summary>
		static IntPtr n_Set_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, IntPtr native_value)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var key = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (native_key, JniHandleOwnership.DoNotTransfer);
			var value = JNIEnv.GetString (native_value, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Set (key, value));
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='set' and count(parameter)=2 and parameter[1][@type='org.dalsavex.sdk.QueryParams'] and parameter[2][@type='java.lang.String']]"
		[Register ("set", "(Lorg/dalsavex/sdk/QueryParams;Ljava/lang/String;)Lorg/dalsavex/sdk/TrackMe;", "GetSet_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe Set (global::Org.Dalsavex.Sdk.QueryParams key, string value)
		{
			// Descriptor of set taking a QueryParams and a String.
			const string __id = "set.(Lorg/dalsavex/sdk/QueryParams;Ljava/lang/String;)Lorg/dalsavex/sdk/TrackMe;";
			// Only the string needs a Java copy. The key's own handle is passed, so the finally
			// deletes native_value and merely keeps key alive.
			IntPtr native_value = JNIEnv.NewString (value);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue ((key == null) ? IntPtr.Zero : ((global::Java.Lang.Object) key).Handle);
				__args [1] = new global::Java.Interop.JniArgumentValue (native_value);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_value);
				global::System.GC.KeepAlive (key);
			}
		}

		/// <summary>
		/// Connector cache for Set(QueryParams, long); J is the JNI code for long.
		/// </summary>
		static Delegate cb_set_Lorg_dalsavex_sdk_QueryParams_J;
		static Delegate GetSet_Lorg_dalsavex_sdk_QueryParams_JHandler ()
		{
			if (cb_set_Lorg_dalsavex_sdk_QueryParams_J == null)
				cb_set_Lorg_dalsavex_sdk_QueryParams_J = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLJ_L (n_Set_Lorg_dalsavex_sdk_QueryParams_J));
			return cb_set_Lorg_dalsavex_sdk_QueryParams_J;
		}

		/// <summary>
		/// C# long and Java long are both 64-bit, so the value passes through without range loss.
		/// </summary>
		static IntPtr n_Set_Lorg_dalsavex_sdk_QueryParams_J (IntPtr jnienv, IntPtr native__this, IntPtr native_key, long value)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var key = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (native_key, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Set (key, value));
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='set' and count(parameter)=2 and parameter[1][@type='org.dalsavex.sdk.QueryParams'] and parameter[2][@type='long']]"
		[Register ("set", "(Lorg/dalsavex/sdk/QueryParams;J)Lorg/dalsavex/sdk/TrackMe;", "GetSet_Lorg_dalsavex_sdk_QueryParams_JHandler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe Set (global::Org.Dalsavex.Sdk.QueryParams key, long value)
		{
			// Descriptor of set taking a QueryParams and a long.
			const string __id = "set.(Lorg/dalsavex/sdk/QueryParams;J)Lorg/dalsavex/sdk/TrackMe;";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue ((key == null) ? IntPtr.Zero : ((global::Java.Lang.Object) key).Handle);
				__args [1] = new global::Java.Interop.JniArgumentValue (value);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (key);
			}
		}

		/// <summary>
		/// Connector cache for ToMap, which takes no arguments and returns a reference.
		/// </summary>
		static Delegate cb_toMap;
		static Delegate GetToMapHandler ()
		{
			if (cb_toMap == null)
				cb_toMap = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_ToMap));
			return cb_toMap;
		}

		/// <summary>
		/// Java-to-managed path for toMap: it calls the virtual ToMap and hands Java a reference to
		/// a Map built from the returned dictionary.
		/// </summary>
		static IntPtr n_ToMap (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// JavaDictionary.ToLocalJniHandle turns the override's IDictionary into a
			// java.util.Map reference for the caller.
			return global::Android.Runtime.JavaDictionary<string, string>.ToLocalJniHandle (__this.ToMap ());
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='toMap' and count(parameter)=0]"
		[Register ("toMap", "()Ljava/util/Map;", "GetToMapHandler")]
		public virtual unsafe global::System.Collections.Generic.IDictionary<string, string> ToMap ()
		{
			// Descriptor of toMap, which returns java.util.Map; the string key and value types
			// come from this binding's declared return type.
			const string __id = "toMap.()Ljava/util/Map;";
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			// FromJniHandle takes over the returned local reference and wraps it as an
			// IDictionary<string, string> backed by that Java map.
			return global::Android.Runtime.JavaDictionary<string, string>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Connector cache for TrySet(QueryParams, float). The TrySet overloads mirror the
		/// QueryParams Set overloads in how they pass arguments and handle references, but call the
		/// Java method trySet.
		/// </summary>
		static Delegate cb_trySet_Lorg_dalsavex_sdk_QueryParams_F;
		static Delegate GetTrySet_Lorg_dalsavex_sdk_QueryParams_FHandler ()
		{
			if (cb_trySet_Lorg_dalsavex_sdk_QueryParams_F == null)
				cb_trySet_Lorg_dalsavex_sdk_QueryParams_F = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLF_L (n_TrySet_Lorg_dalsavex_sdk_QueryParams_F));
			return cb_trySet_Lorg_dalsavex_sdk_QueryParams_F;
		}

		/// <summary>
		/// Java-to-managed path for trySet with a float: it unwraps the key, calls the virtual
		/// TrySet, and returns its TrackMe to Java.
		/// </summary>
		static IntPtr n_TrySet_Lorg_dalsavex_sdk_QueryParams_F (IntPtr jnienv, IntPtr native__this, IntPtr native_key, float value)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var key = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (native_key, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.TrySet (key, value));
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='trySet' and count(parameter)=2 and parameter[1][@type='org.dalsavex.sdk.QueryParams'] and parameter[2][@type='float']]"
		[Register ("trySet", "(Lorg/dalsavex/sdk/QueryParams;F)Lorg/dalsavex/sdk/TrackMe;", "GetTrySet_Lorg_dalsavex_sdk_QueryParams_FHandler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe TrySet (global::Org.Dalsavex.Sdk.QueryParams key, float value)
		{
			// Descriptor of trySet taking a QueryParams and a float.
			const string __id = "trySet.(Lorg/dalsavex/sdk/QueryParams;F)Lorg/dalsavex/sdk/TrackMe;";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue ((key == null) ? IntPtr.Zero : ((global::Java.Lang.Object) key).Handle);
				__args [1] = new global::Java.Interop.JniArgumentValue (value);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				// Takes over the returned reference and wraps it as a TrackMe.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (key);
			}
		}

		/// <summary>
		/// Connector cache for TrySet(QueryParams, int).
		/// </summary>
		static Delegate cb_trySet_Lorg_dalsavex_sdk_QueryParams_I;
		static Delegate GetTrySet_Lorg_dalsavex_sdk_QueryParams_IHandler ()
		{
			if (cb_trySet_Lorg_dalsavex_sdk_QueryParams_I == null)
				cb_trySet_Lorg_dalsavex_sdk_QueryParams_I = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLI_L (n_TrySet_Lorg_dalsavex_sdk_QueryParams_I));
			return cb_trySet_Lorg_dalsavex_sdk_QueryParams_I;
		}

		/// <summary>
		/// Same unwrapping as the float form, with an int value.
		/// </summary>
		static IntPtr n_TrySet_Lorg_dalsavex_sdk_QueryParams_I (IntPtr jnienv, IntPtr native__this, IntPtr native_key, int value)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var key = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (native_key, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.TrySet (key, value));
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='trySet' and count(parameter)=2 and parameter[1][@type='org.dalsavex.sdk.QueryParams'] and parameter[2][@type='int']]"
		[Register ("trySet", "(Lorg/dalsavex/sdk/QueryParams;I)Lorg/dalsavex/sdk/TrackMe;", "GetTrySet_Lorg_dalsavex_sdk_QueryParams_IHandler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe TrySet (global::Org.Dalsavex.Sdk.QueryParams key, int value)
		{
			// Descriptor of trySet taking a QueryParams and an int.
			const string __id = "trySet.(Lorg/dalsavex/sdk/QueryParams;I)Lorg/dalsavex/sdk/TrackMe;";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue ((key == null) ? IntPtr.Zero : ((global::Java.Lang.Object) key).Handle);
				__args [1] = new global::Java.Interop.JniArgumentValue (value);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps key reachable until the Java call has returned.
				global::System.GC.KeepAlive (key);
			}
		}

		/// <summary>
		/// Connector cache for TrySet(QueryParams, string).
		/// </summary>
		static Delegate cb_trySet_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_;
		static Delegate GetTrySet_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_Handler ()
		{
			if (cb_trySet_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_ == null)
				cb_trySet_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLL_L (n_TrySet_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_));
			return cb_trySet_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_;
		}

		/// <summary>
		/// Java-to-managed path: the key is wrapped, the Java string is copied to a managed one,
		/// and the virtual TrySet runs.
		/// </summary>
		static IntPtr n_TrySet_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, IntPtr native_value)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var key = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (native_key, JniHandleOwnership.DoNotTransfer);
			var value = JNIEnv.GetString (native_value, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.TrySet (key, value));
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='trySet' and count(parameter)=2 and parameter[1][@type='org.dalsavex.sdk.QueryParams'] and parameter[2][@type='java.lang.String']]"
		[Register ("trySet", "(Lorg/dalsavex/sdk/QueryParams;Ljava/lang/String;)Lorg/dalsavex/sdk/TrackMe;", "GetTrySet_Lorg_dalsavex_sdk_QueryParams_Ljava_lang_String_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe TrySet (global::Org.Dalsavex.Sdk.QueryParams key, string value)
		{
			// Descriptor of trySet taking a QueryParams and a String.
			const string __id = "trySet.(Lorg/dalsavex/sdk/QueryParams;Ljava/lang/String;)Lorg/dalsavex/sdk/TrackMe;";
			// The value string gets a Java copy whose local reference is deleted in the finally
			// block, while key is only kept alive.
			IntPtr native_value = JNIEnv.NewString (value);
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue ((key == null) ? IntPtr.Zero : ((global::Java.Lang.Object) key).Handle);
				__args [1] = new global::Java.Interop.JniArgumentValue (native_value);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_value);
				global::System.GC.KeepAlive (key);
			}
		}

		/// <summary>
		/// Connector cache for TrySet(QueryParams, long).
		/// </summary>
		static Delegate cb_trySet_Lorg_dalsavex_sdk_QueryParams_J;
		static Delegate GetTrySet_Lorg_dalsavex_sdk_QueryParams_JHandler ()
		{
			if (cb_trySet_Lorg_dalsavex_sdk_QueryParams_J == null)
				cb_trySet_Lorg_dalsavex_sdk_QueryParams_J = JNINativeWrapper.CreateDelegate (new _JniMarshal_PPLJ_L (n_TrySet_Lorg_dalsavex_sdk_QueryParams_J));
			return cb_trySet_Lorg_dalsavex_sdk_QueryParams_J;
		}

		/// <summary>
		/// Java-to-managed path for trySet with a long value; only the key needs unwrapping.
		/// </summary>
		static IntPtr n_TrySet_Lorg_dalsavex_sdk_QueryParams_J (IntPtr jnienv, IntPtr native__this, IntPtr native_key, long value)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var key = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.QueryParams> (native_key, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.TrySet (key, value));
			return __ret;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk']/class[@name='TrackMe']/method[@name='trySet' and count(parameter)=2 and parameter[1][@type='org.dalsavex.sdk.QueryParams'] and parameter[2][@type='long']]"
		[Register ("trySet", "(Lorg/dalsavex/sdk/QueryParams;J)Lorg/dalsavex/sdk/TrackMe;", "GetTrySet_Lorg_dalsavex_sdk_QueryParams_JHandler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe TrySet (global::Org.Dalsavex.Sdk.QueryParams key, long value)
		{
			// Descriptor of trySet taking a QueryParams and a long.
			const string __id = "trySet.(Lorg/dalsavex/sdk/QueryParams;J)Lorg/dalsavex/sdk/TrackMe;";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [2];
				__args [0] = new global::Java.Interop.JniArgumentValue ((key == null) ? IntPtr.Zero : ((global::Java.Lang.Object) key).Handle);
				__args [1] = new global::Java.Interop.JniArgumentValue (value);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps key reachable until the call has returned, because only its handle was
				// passed to Java.
				global::System.GC.KeepAlive (key);
			}
		}
	}
}

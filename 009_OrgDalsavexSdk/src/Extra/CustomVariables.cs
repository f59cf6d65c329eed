/*
 * Wraps the Java class org/dalsavex/sdk/extra/CustomVariables so managed code can create
 * instances, add entries by slot or by key, merge another instance, read the size and turn the
 * contents into a TrackMe object or inject them into one. Each public method packs its arguments
 * into a stack-allocated JNI argument array and calls the Java method through the shared _members
 * cache, looked up by a "name.signature" string. Any returned reference is wrapped as a managed
 * object that takes ownership of the local reference. Calls also run the other way: for each
 * virtual method, a static n_ function turns Java handles back into managed objects and calls the
 * managed virtual method, so subclass overrides run. That function is reached through a lazily
 * cached delegate named in the Register attribute.
 */
using Android.Runtime;
using Java.Interop;
using System;
using System.ComponentModel;

namespace Org.Dalsavex.Sdk.Extra {
	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='CustomVariables']"
	[Register ("org/dalsavex/sdk/extra/CustomVariables", DoNotGenerateAcw=true)]
	public partial class CustomVariables : Java.Lang.Object {


		[Register (".ctor", "()V", "")]
		public unsafe CustomVariables () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle here means this peer is already bound to a Java object, so
			// creating another one would leave two Java objects behind one wrapper.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Passing GetType() instead of the fixed class lets a managed subclass create an
				// instance of its own Java type rather than the base class.
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("()V", this.GetType (), null);
				// The handle is bound before FinishCreateInstance runs the Java constructor
				// against this peer; TransferLocalRef makes the wrapper own the local reference
				// that StartCreateInstance returned.
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

		[Register (".ctor", "(Ljava/lang/String;)V", "")]
		public unsafe CustomVariables (string? json) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// The JSON text becomes a temporary Java string local reference that exists only for
			// the length of this constructor call.
			IntPtr native_json = JNIEnv.NewString (json);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_json);
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;)V", this.GetType (), __args);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;)V", this, __args);
			} finally {
				// Runs whether construction succeeds or throws, so the temporary string reference
				// is always freed.
				JNIEnv.DeleteLocalRef (native_json);
			}
		}

		[Register (".ctor", "(Lorg/dalsavex/sdk/extra/CustomVariables;)V", "")]
		public unsafe CustomVariables (global::Org.Dalsavex.Sdk.Extra.CustomVariables? variables) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null argument is passed to Java as a null reference rather than failing on the
				// managed side.
				__args [0] = new JniArgumentValue ((variables == null) ? IntPtr.Zero : ((global::Java.Lang.Object) variables).Handle);
				JniObjectReference o = _members.InstanceMethods.StartCreateInstance ("(Lorg/dalsavex/sdk/extra/CustomVariables;)V", this.GetType (), __args);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lorg/dalsavex/sdk/extra/CustomVariables;)V", this, __args);
			} finally {
				// Keeps the managed wrapper reachable until the Java constructor returns, so the
				// handle read from it stays valid throughout the call.
				GC.KeepAlive (variables);
			}
		}

		/// <summary>
		/// Holds the marshaling delegate for injectVisitVariables once it has been created, so that
		/// later lookups reuse the same instance.
		/// </summary>
		static Delegate? cb_injectVisitVariables_Lorg_dalsavex_sdk_TrackMe_;
#pragma warning disable 0169
		/// <summary>
		/// The Register attribute on InjectVisitVariables names this method; it builds the delegate
		/// on first use and returns the cached one after that.
		/// </summary>
		static Delegate GetInjectVisitVariables_Lorg_dalsavex_sdk_TrackMe_Handler ()
		{
			if (cb_injectVisitVariables_Lorg_dalsavex_sdk_TrackMe_ == null)
				cb_injectVisitVariables_Lorg_dalsavex_sdk_TrackMe_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_InjectVisitVariables_Lorg_dalsavex_sdk_TrackMe_);
			return cb_injectVisitVariables_Lorg_dalsavex_sdk_TrackMe_;
		}

		/// <summary>
		/// Runs when Java calls injectVisitVariables on an object backed by a managed subclass;
		/// both handles are looked up with DoNotTransfer because the references still belong to the
		/// Java caller.
		/// </summary>
		static IntPtr n_InjectVisitVariables_Lorg_dalsavex_sdk_TrackMe_ (IntPtr jnienv, IntPtr native__this, IntPtr native_trackMe)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.CustomVariables> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var trackMe = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (native_trackMe, JniHandleOwnership.DoNotTransfer);
			// The managed result is converted to a fresh local reference, which becomes Java's to
			// manage once this callback returns.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.InjectVisitVariables (trackMe));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='CustomVariables']/method[@name='injectVisitVariables' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.TrackMe']]"
		[Register ("injectVisitVariables", "(Lorg/dalsavex/sdk/TrackMe;)Lorg/dalsavex/sdk/TrackMe;", "GetInjectVisitVariables_Lorg_dalsavex_sdk_TrackMe_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe? InjectVisitVariables (global::Org.Dalsavex.Sdk.TrackMe? trackMe)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((trackMe == null) ? IntPtr.Zero : ((global::Java.Lang.Object) trackMe).Handle);
				// The lookup string must match the JNI signature in the Register attribute
				// exactly, or the method ID cannot be resolved.
				JniObjectReference __result = _members.InstanceMethods.InvokeVirtualObjectMethod ("injectVisitVariables.(Lorg/dalsavex/sdk/TrackMe;)Lorg/dalsavex/sdk/TrackMe;", this, __args);
				// TransferLocalRef hands the returned local reference to the wrapper, so no
				// separate delete is needed here.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps trackMe alive until the Java call has finished, since only its raw handle
				// was placed in the argument array.
				GC.KeepAlive (trackMe);
			}
		}

		static Delegate? cb_put_ILjava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetPut_ILjava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_put_ILjava_lang_String_Ljava_lang_String_ == null)
				cb_put_ILjava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPILL_L) n_Put_ILjava_lang_String_Ljava_lang_String_);
			return cb_put_ILjava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Java strings are copied into managed strings before the virtual Put runs, so an override
		/// receives plain C# values.
		/// </summary>
		static IntPtr n_Put_ILjava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, int index, IntPtr native_name, IntPtr native_value)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.CustomVariables> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? name = Android.Runtime.JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			string? value = Android.Runtime.JNIEnv.GetString (native_value, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Put (index, name, value));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='CustomVariables']/method[@name='put' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
		[Register ("put", "(ILjava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/extra/CustomVariables;", "GetPut_ILjava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.CustomVariables? Put (int index, string? name, string? value)
		{
			// Both strings are converted up front, and either may be null; each gets its own local
			// reference that the finally block releases.
			IntPtr native_name = JNIEnv.NewString (name);
			IntPtr native_value = JNIEnv.NewString (value);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (index);
				__args [1] = new JniArgumentValue (native_name);
				__args [2] = new JniArgumentValue (native_value);
				// The index travels as a plain int with no conversion; any range check on it
				// happens on the Java side.
				JniObjectReference __result = _members.InstanceMethods.InvokeVirtualObjectMethod ("put.(ILjava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/extra/CustomVariables;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.CustomVariables> (__result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Both deletes run even if the Java call throws, so neither temporary string
				// reference outlives this method.
				JNIEnv.DeleteLocalRef (native_name);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		static Delegate? cb_put_Ljava_lang_String_Lorg_json_JSONArray_;
#pragma warning disable 0169
		static Delegate GetPut_Ljava_lang_String_Lorg_json_JSONArray_Handler ()
		{
			if (cb_put_Ljava_lang_String_Lorg_json_JSONArray_ == null)
				cb_put_Ljava_lang_String_Lorg_json_JSONArray_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_Put_Ljava_lang_String_Lorg_json_JSONArray_);
			return cb_put_Ljava_lang_String_Lorg_json_JSONArray_;
		}

		static IntPtr n_Put_Ljava_lang_String_Lorg_json_JSONArray_ (IntPtr jnienv, IntPtr native__this, IntPtr native_index, IntPtr native_values)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.CustomVariables> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// In this overload the key, called index, arrives as a string, unlike the int index of
			// the three-argument Put.
			string? index = Android.Runtime.JNIEnv.GetString (native_index, JniHandleOwnership.DoNotTransfer);
			var values = global::Java.Lang.Object.GetObject<global::Org.Json.JSONArray> (native_values, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Put (index, values));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='CustomVariables']/method[@name='put' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='org.json.JSONArray']]"
		[Register ("put", "(Ljava/lang/String;Lorg/json/JSONArray;)Lorg/dalsavex/sdk/extra/CustomVariables;", "GetPut_Ljava_lang_String_Lorg_json_JSONArray_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.CustomVariables? Put (string? index, global::Org.Json.JSONArray? values)
		{
			// Only the key needs a temporary Java string; the JSONArray is already a Java object
			// and is passed by its existing handle.
			IntPtr native_index = JNIEnv.NewString (index);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_index);
				__args [1] = new JniArgumentValue ((values == null) ? IntPtr.Zero : ((global::Java.Lang.Object) values).Handle);
				JniObjectReference __result = _members.InstanceMethods.InvokeVirtualObjectMethod ("put.(Ljava/lang/String;Lorg/json/JSONArray;)Lorg/dalsavex/sdk/extra/CustomVariables;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.CustomVariables> (__result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_index);
				// The key's temporary reference is released and the array wrapper is kept alive
				// until the Java call has returned.
				GC.KeepAlive (values);
			}
		}

		static Delegate? cb_putAll_Lorg_dalsavex_sdk_extra_CustomVariables_;
#pragma warning disable 0169
		static Delegate GetPutAll_Lorg_dalsavex_sdk_extra_CustomVariables_Handler ()
		{
			if (cb_putAll_Lorg_dalsavex_sdk_extra_CustomVariables_ == null)
				cb_putAll_Lorg_dalsavex_sdk_extra_CustomVariables_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_PutAll_Lorg_dalsavex_sdk_extra_CustomVariables_);
			return cb_putAll_Lorg_dalsavex_sdk_extra_CustomVariables_;
		}

		static IntPtr n_PutAll_Lorg_dalsavex_sdk_extra_CustomVariables_ (IntPtr jnienv, IntPtr native__this, IntPtr native_customVariables)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.CustomVariables> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var customVariables = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.CustomVariables> (native_customVariables, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.PutAll (customVariables));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='CustomVariables']/method[@name='putAll' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.CustomVariables']]"
		[Register ("putAll", "(Lorg/dalsavex/sdk/extra/CustomVariables;)Lorg/dalsavex/sdk/extra/CustomVariables;", "GetPutAll_Lorg_dalsavex_sdk_extra_CustomVariables_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.CustomVariables? PutAll (global::Org.Dalsavex.Sdk.Extra.CustomVariables? customVariables)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((customVariables == null) ? IntPtr.Zero : ((global::Java.Lang.Object) customVariables).Handle);
				JniObjectReference __result = _members.InstanceMethods.InvokeVirtualObjectMethod ("putAll.(Lorg/dalsavex/sdk/extra/CustomVariables;)Lorg/dalsavex/sdk/extra/CustomVariables;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.CustomVariables> (__result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (customVariables);
			}
		}

		static Delegate? cb_size;
#pragma warning disable 0169
		static Delegate GetSizeHandler ()
		{
			if (cb_size == null)
				cb_size = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_Size);
			return cb_size;
		}

		/// <summary>
		/// Returns the count as a primitive int, so unlike the object-returning callbacks there is
		/// no handle to create.
		/// </summary>
		static int n_Size (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Extra.CustomVariables __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.CustomVariables> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Size ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='CustomVariables']/method[@name='size' and count(parameter)=0]"
		[Register ("size", "()I", "GetSizeHandler")]
		public virtual unsafe int Size ()
		{
			try {
				int __result;
				// With no arguments, null is passed in place of an argument array.
				__result = _members.InstanceMethods.InvokeVirtualInt32Method ("size.()I", this, null);
				return __result;
			} finally {
			}
		}

		static Delegate? cb_toVisitVariables;
#pragma warning disable 0169
		static Delegate GetToVisitVariablesHandler ()
		{
			if (cb_toVisitVariables == null)
				cb_toVisitVariables = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_ToVisitVariables);
			return cb_toVisitVariables;
		}

		/// <summary>
		/// Lets a managed override of ToVisitVariables answer Java callers; its TrackMe result is
		/// handed back as a new local reference.
		/// </summary>
		static IntPtr n_ToVisitVariables (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Extra.CustomVariables __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.CustomVariables> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.ToVisitVariables ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='CustomVariables']/method[@name='toVisitVariables' and count(parameter)=0]"
		[Register ("toVisitVariables", "()Lorg/dalsavex/sdk/TrackMe;", "GetToVisitVariablesHandler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe? ToVisitVariables ()
		{
			try {
				JniObjectReference __result;
				// The result may be a null reference, which GetObject maps to a null TrackMe.
				__result = _members.InstanceMethods.InvokeVirtualObjectMethod ("toVisitVariables.()Lorg/dalsavex/sdk/TrackMe;", this, null);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__result.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Shared by every method, constructor and property here; it resolves the Java class by
		/// name and caches the method IDs looked up through it.
		/// </summary>
		static new readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/CustomVariables", typeof (CustomVariables));

		/// <summary>
		/// Wraps a Java object that already exists, such as one returned from a call, instead of
		/// creating a new one; transfer says whether the wrapper takes over the given reference.
		/// </summary>
		protected CustomVariables (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='CustomVariables']/field[@name='MAX_LENGTH']"
		[Register ("MAX_LENGTH")]
		protected const int MaxLength = 200;

		/// <summary>
		/// Exposes the Java class reference to other code in the assembly without creating an
		/// instance.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			// The base Java.Lang.Object reaches this class's member cache through this property
			// instead of its own.
			get { return _members; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			// Together with ThresholdType, this tells the runtime which Java class and managed
			// type this wrapper is bound to, so it can tell this class apart from a managed
			// subclass.
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
	}
}

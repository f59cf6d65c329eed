/*
 * Lets managed code drive the Java classes nested in TrackHelper (Screen, Search,
 * UncaughtExceptions and VisitVariables), and lets Java reach managed overrides of their methods.
 * Each public method turns its arguments into JNI values and calls the Java virtual method through
 * its class's static member table, using a "name.signature" string. It then wraps any returned
 * reference as a managed peer. Each static n_ method runs the other way: it maps the raw handles
 * Java passes to managed peers, calls the managed virtual method, and turns its result back into a
 * local JNI handle. Each Get...Handler method builds the delegate for one n_ method on first
 * request and caches it, and the Register attribute on the public method names that handler.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Org.Dalsavex.Sdk.Extra {

	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']"
	public partial class TrackHelper : global::Java.Lang.Object {
		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Screen']"
		public partial class Screen : global::Java.Lang.Object {

			/// <summary>
			/// Member table bound to the Java class name, with $ marking the nested class. Every
			/// InvokeVirtual call in Screen finds its Java method through this table by the
			/// name-and-signature string, so each string must match the Java declaration exactly.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$Screen", typeof (Screen));

			/// <summary>
			/// The Register attribute on Title names this method, so the runtime asks it for the
			/// callback when binding the Java method to a managed override. The cast to
			/// _JniMarshal_PPL_L fixes the native shape: environment pointer, this pointer, one
			/// reference argument and a reference return.
			/// </summary>
			static Delegate GetTitle_Ljava_lang_String_Handler ()
			{
				// The delegate is created only on the first request; later requests return the
				// cached one.
				if (cb_title_Ljava_lang_String_ == null) {
					cb_title_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Title_Ljava_lang_String_);
				}
				return cb_title_Ljava_lang_String_;
			}

			/// <summary>
			/// Java calls this when a Java-side call to title reaches a managed override.
			/// DoNotTransfer is used because the incoming references still belong to the Java
			/// caller, so wrapping them must neither take nor delete them.
			/// </summary>
			static IntPtr n_Title_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_title)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				string? title = global::Android.Runtime.JNIEnv.GetString (native_title, JniHandleOwnership.DoNotTransfer);
				// ToLocalJniHandle makes a fresh local reference from the returned peer, because
				// the native return value has to be a handle that Java owns.
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Title (title));
				return __ret;
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Screen']/method[@name='title' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[global::Android.Runtime.Register ("title", "(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Screen;", "GetTitle_Ljava_lang_String_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen? Title (string? title)
			{
				// NewString creates a local JNI reference that this method owns. It is released in
				// the finally block, because local references accumulate until the native frame
				// returns.
				IntPtr native_title = JNIEnv.NewString (title);
				try {
					// The argument array is allocated on the stack. It lives only for this call,
					// which is enough because the Java call below completes before the method
					// returns.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_title);
					// A virtual invoke, so an override in a Java subclass runs. The return type in
					// the signature is the Screen class, so the call can be chained with further
					// builder calls.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("title.(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Screen;", this, __args);
					// TransferLocalRef hands the returned local reference to the peer, which takes
					// care of releasing it. That is why no DeleteLocalRef appears here for the
					// result.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Runs even if the Java call throws, so the string reference never remains
					// after the method ends.
					JNIEnv.DeleteLocalRef (native_title);
				}
			}

			/// <summary>
			/// The handler and the marshaller carry Obsolete to match the deprecated variable
			/// method, so any use of them warns at compile time but still works.
			/// </summary>
			[global::System.Obsolete]
			static Delegate GetVariable_ILjava_lang_String_Ljava_lang_String_Handler ()
			{
				if (cb_variable_ILjava_lang_String_Ljava_lang_String_ == null) {
					// _JniMarshal_PPILL_L adds a primitive int ahead of the two references: the
					// index travels by value, and the name and value travel as string handles.
					cb_variable_ILjava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPILL_L) n_Variable_ILjava_lang_String_Ljava_lang_String_);
				}
				return cb_variable_ILjava_lang_String_Ljava_lang_String_;
			}

			/// <summary>
			/// Reverse entry for variable. Both strings are converted from handles the Java caller
			/// owns, and the result of the managed override goes back to Java as a new local
			/// handle.
			/// </summary>
			[global::System.Obsolete]
			static IntPtr n_Variable_ILjava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, int index, IntPtr native_name, IntPtr native_value)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				string? name = global::Android.Runtime.JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
				string? value = global::Android.Runtime.JNIEnv.GetString (native_value, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Variable (index, name, value));
				return __ret;
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Screen']/method[@name='variable' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String']]"
			[global::System.Obsolete ("deprecated")]
			[global::Android.Runtime.Register ("variable", "(ILjava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Screen;", "GetVariable_ILjava_lang_String_Ljava_lang_String_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen? Variable (int index, string? name, string? value)
			{
				// Each string gets its own local reference, and both are deleted together in the
				// finally block.
				IntPtr native_name = JNIEnv.NewString (name);
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [3];
					// The index goes straight into the JNI int slot, with no reference to free.
					// For example, Variable(3, "a", "b") passes [int 3, ref "a", ref "b"], in the
					// order given by (ILjava/lang/String;Ljava/lang/String;).
					__args [0] = new JniArgumentValue (index);
					__args [1] = new JniArgumentValue (native_name);
					__args [2] = new JniArgumentValue (native_value);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("variable.(ILjava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Screen;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_name);
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			/// <summary>
			/// Handler for with(DalsavexApplication). _JniMarshal_PPL_V takes one reference and
			/// returns void, which is why the n_ method below returns nothing.
			/// </summary>
			static Delegate GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null) {
					cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				}
				return cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			static void n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication @this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer)!;
				__this.With (@this);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Screen']/method[@name='with' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.DalsavexApplication']]"
			[global::Android.Runtime.Register ("with", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", "GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_)
			{
				// No local reference is created here. The finally block only keeps the argument
				// alive.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null argument is sent as IntPtr.Zero, which Java receives as null.
					// Otherwise the peer's handle is passed and no new reference is made.
					__args [0] = new JniArgumentValue ((this_ == null) ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", this, __args);
				} finally {
					// Keeps this_ reachable until the Java call has returned. Without it, the peer
					// could be collected and its handle released while Java is still using it.
					GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// A separate cached delegate for with(Tracker). The two with overloads have different
			/// JNI signatures, and each has its own Register entry.
			/// </summary>
			static Delegate GetWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_Tracker_ == null) {
					cb_with_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_With_Lorg_dalsavex_sdk_Tracker_);
				}
				return cb_with_Lorg_dalsavex_sdk_Tracker_;
			}

			static void n_With_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Tracker @this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer)!;
				__this.With (@this);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Screen']/method[@name='with' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
			[global::Android.Runtime.Register ("with", "(Lorg/dalsavex/sdk/Tracker;)V", "GetWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Tracker? this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((this_ == null) ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// The parameter type in the signature string is what tells the runtime to call
					// this overload and not with(DalsavexApplication).
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/Tracker;)V", this, __args);
				} finally {
					GC.KeepAlive (this_);
				}
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Search']"
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$Search", DoNotGenerateAcw=true)]
		public class Search : global::Java.Lang.Object {

			/// <summary>
			/// Handle of the Java class reference held by Search's member table.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java object. The transfer value says whether this peer takes
			/// ownership of javaReference.
			/// </summary>
			protected Search (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Member table for TrackHelper$Search. Every call in Search looks up its Java method
			/// through it.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$Search", typeof (Search));

			/// <summary>
			/// Cached callback for build, filled on the first call to GetBuildHandler.
			/// </summary>
			static Delegate? cb_build;
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Build);
				return cb_build;
			}

			/// <summary>
			/// build takes no arguments beyond this, so the marshaller is _JniMarshal_PP_L:
			/// environment, this and a reference return.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}

			/// <summary>
			/// Ends the Search chain. It returns a TrackMe in place of the Search, so it is usually
			/// the last call after the configuring methods.
			/// </summary>
			[global::Android.Runtime.Register ("build", "()Lorg/dalsavex/sdk/TrackMe;", "GetBuildHandler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe? Build ()
			{
				try {
					// A null argument pointer is passed because the Java method takes no
					// parameters.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("build.()Lorg/dalsavex/sdk/TrackMe;", this, null);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			/// <summary>
			/// Cached callback for category(String).
			/// </summary>
			static Delegate? cb_category_Ljava_lang_String_;
			static Delegate GetCategory_Ljava_lang_String_Handler ()
			{
				if (cb_category_Ljava_lang_String_ == null)
					cb_category_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Category_Ljava_lang_String_);
				return cb_category_Ljava_lang_String_;
			}

			/// <summary>
			/// Java calls this when category reaches a managed override. The incoming string is
			/// read without taking ownership, and the override's result is returned as a new local
			/// handle.
			/// </summary>
			static IntPtr n_Category_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_category)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				string? category = global::Android.Runtime.JNIEnv.GetString (native_category, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Category (category));
				return __ret;
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Search']/method[@name='category' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[global::Android.Runtime.Register ("category", "(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Search;", "GetCategory_Ljava_lang_String_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search? Category (string? category)
			{
				// The local string reference is freed in the finally block below, whether or not
				// the call succeeds.
				IntPtr native_category = JNIEnv.NewString (category);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_category);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("category.(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Search;", this, __args);
					// Returns a Search peer for the object Java returns, which lets callers chain
					// Count or Build next.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_category);
				}
			}

			/// <summary>
			/// Cached callback for count(Integer).
			/// </summary>
			static Delegate? cb_count_Ljava_lang_Integer_;
			static Delegate GetCount_Ljava_lang_Integer_Handler ()
			{
				if (cb_count_Ljava_lang_Integer_ == null)
					cb_count_Ljava_lang_Integer_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Count_Ljava_lang_Integer_);
				return cb_count_Ljava_lang_Integer_;
			}

			static IntPtr n_Count_Ljava_lang_Integer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_count)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The count arrives as a boxed java.lang.Integer object, not an int, so it is
				// wrapped as a Java.Lang.Integer peer.
				global::Java.Lang.Integer? count = global::Java.Lang.Object.GetObject<global::Java.Lang.Integer> (native_count, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Count (count));
				return __ret;
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Search']/method[@name='count' and count(parameter)=1 and parameter[1][@type='java.lang.Integer']]"
			[global::Android.Runtime.Register ("count", "(Ljava/lang/Integer;)Lorg/dalsavex/sdk/extra/TrackHelper$Search;", "GetCount_Ljava_lang_Integer_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search? Count (global::Java.Lang.Integer? count)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null count is sent as IntPtr.Zero. Otherwise the Integer peer's existing
					// handle is passed, and no reference needs to be freed.
					__args [0] = new JniArgumentValue ((count == null) ? IntPtr.Zero : ((global::Java.Lang.Object) count).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("count.(Ljava/lang/Integer;)Lorg/dalsavex/sdk/extra/TrackHelper$Search;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					GC.KeepAlive (count);
				}
			}

			/// <summary>
			/// Cached callback for safelyWith(DalsavexApplication). _JniMarshal_PPL_Z returns a JNI
			/// boolean.
			/// </summary>
			static Delegate? cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			static bool n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication @this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer)!;
				// The managed bool goes back to Java as the boolean result, with no handle
				// conversion needed.
				bool __ret = __this.SafelyWith (@this);
				return __ret;
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Search']/method[@name='safelyWith' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.DalsavexApplication']]"
			[global::Android.Runtime.Register ("safelyWith", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((this_ == null) ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// A boolean invoke returns the value directly, so there is no returned
					// reference to wrap or release.
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", this, __args);
					return __rm;
				} finally {
					GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Cached callback for the Tracker overload of safelyWith. It is separate from the
			/// DalsavexApplication one because the JNI signatures differ.
			/// </summary>
			static Delegate? cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_SafelyWith_Lorg_dalsavex_sdk_Tracker_);
				return cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			}

			static bool n_SafelyWith_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Tracker @this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer)!;
				// The Tracker-typed argument makes overload resolution call SafelyWith(Tracker).
				bool __ret = __this.SafelyWith (@this);
				return __ret;
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Search']/method[@name='safelyWith' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
			[global::Android.Runtime.Register ("safelyWith", "(Lorg/dalsavex/sdk/Tracker;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Tracker? this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((this_ == null) ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// The signature ends in Z, so the Java result is read as a boolean.
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/Tracker;)Z", this, __args);
					return __rm;
				} finally {
					GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Cached callback for Search's with(DalsavexApplication). It is a different field from
			/// Screen's, because each nested class keeps its own static members.
			/// </summary>
			static Delegate? cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			static Delegate GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Java calls this for a managed override of with(DalsavexApplication). Both handles
			/// are wrapped without taking ownership, and nothing is returned.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication @this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer)!;
				__this.With (@this);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Search']/method[@name='with' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.DalsavexApplication']]"
			[global::Android.Runtime.Register ("with", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", "GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((this_ == null) ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// A void invoke: Java returns no value, so this with cannot be chained the way
					// Category and Count can.
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", this, __args);
				} finally {
					GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Cached callback for Search's with(Tracker).
			/// </summary>
			static Delegate? cb_with_Lorg_dalsavex_sdk_Tracker_;
			static Delegate GetWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_with_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_With_Lorg_dalsavex_sdk_Tracker_);
				return cb_with_Lorg_dalsavex_sdk_Tracker_;
			}

			static void n_With_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Tracker @this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer)!;
				// The Tracker type of @this sends the call to With(Tracker).
				__this.With (@this);
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Search']/method[@name='with' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
			[global::Android.Runtime.Register ("with", "(Lorg/dalsavex/sdk/Tracker;)V", "GetWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Tracker? this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null tracker is sent as IntPtr.Zero. Otherwise the tracker's own handle is
					// passed.
					__args [0] = new JniArgumentValue ((this_ == null) ? IntPtr.Zero : this_.Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/Tracker;)V", this, __args);
				} finally {
					GC.KeepAlive (this_);
				}
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.UncaughtExceptions']"
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$UncaughtExceptions", DoNotGenerateAcw=true)]
		public class UncaughtExceptions : global::Java.Lang.Object {

			/// <summary>
			/// Handle of the Java class reference for TrackHelper$UncaughtExceptions.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				// Points the base Java.Lang.Object members at this class's member table.
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override IntPtr ThresholdClass {
				// The Java class that this binding level of UncaughtExceptions stands for.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
				// The managed type that pairs with ThresholdClass for UncaughtExceptions.
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java UncaughtExceptions object, taking ownership or not as
			/// transfer says.
			/// </summary>
			protected UncaughtExceptions (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Member table for TrackHelper$UncaughtExceptions.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$UncaughtExceptions", typeof (UncaughtExceptions));

			/// <summary>
			/// Cached callback for with(Tracker). Unlike Search's with, it uses _JniMarshal_PPL_L
			/// because this method returns a reference.
			/// </summary>
			static Delegate? cb_with_Lorg_dalsavex_sdk_Tracker_;
			static Delegate GetWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_with_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_With_Lorg_dalsavex_sdk_Tracker_);
				return cb_with_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Java calls this for a managed override. The Thread.IUncaughtExceptionHandler the
			/// override returns goes back to Java as a new local handle.
			/// </summary>
			static IntPtr n_With_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_tracker)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.UncaughtExceptions __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.UncaughtExceptions> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Tracker tracker = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_tracker, JniHandleOwnership.DoNotTransfer)!;
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.With (tracker));
				return __ret;
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.UncaughtExceptions']/method[@name='with' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
			[global::Android.Runtime.Register ("with", "(Lorg/dalsavex/sdk/Tracker;)Ljava/lang/Thread$UncaughtExceptionHandler;", "GetWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe global::Java.Lang.Thread.IUncaughtExceptionHandler? With (global::Org.Dalsavex.Sdk.Tracker? tracker)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue ((tracker == null) ? IntPtr.Zero : tracker.Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("with.(Lorg/dalsavex/sdk/Tracker;)Ljava/lang/Thread$UncaughtExceptionHandler;", this, __args);
					// The returned local reference is wrapped through the interface type, and
					// TransferLocalRef gives the wrapper ownership of it.
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Thread.IUncaughtExceptionHandler> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					GC.KeepAlive (tracker);
				}
			}

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.VisitVariables']"
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$VisitVariables", DoNotGenerateAcw=true)]
		public class VisitVariables : global::Org.Dalsavex.Sdk.Extra.TrackHelper {

			/// <summary>
			/// Silences the trimming warning for this constructor, on the grounds that the types
			/// are kept by their Register attributes.
			/// </summary>
			[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:RequiresUnreferencedCode", Justification = "Types preserved by [Register]")]
			// Metadata.xml XPath constructor reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.VisitVariables']/constructor[@name='TrackHelper.VisitVariables' and count(parameter)=2 and parameter[1][@type='org.dalsavex.sdk.extra.TrackHelper'] and parameter[2][@type='org.dalsavex.sdk.extra.CustomVariables']]"
			[global::Android.Runtime.Register (".ctor", "(Lorg/dalsavex/sdk/extra/TrackHelper;Lorg/dalsavex/sdk/extra/CustomVariables;)V", "")]
			public unsafe VisitVariables (global::Org.Dalsavex.Sdk.Extra.TrackHelper? baseBuilder, global::Org.Dalsavex.Sdk.Extra.CustomVariables? customVariables) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A handle that is already set means a Java object is attached to this peer. In
				// that case the constructor returns, so that no second Java instance is created.
				if (Handle != IntPtr.Zero)
					return;

				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// A null argument is sent as IntPtr.Zero. The peers' own handles are passed,
					// so no references need freeing, only KeepAlive.
					__args [0] = new JniArgumentValue ((baseBuilder == null) ? IntPtr.Zero : baseBuilder.Handle);
					__args [1] = new JniArgumentValue ((customVariables == null) ? IntPtr.Zero : customVariables.Handle);
					// StartCreateInstance uses the runtime type of this, so a managed subclass
					// gets its own Java type created, not plain VisitVariables.
					var __r = _members.InstanceMethods.StartCreateInstance ("(Lorg/dalsavex/sdk/extra/TrackHelper;Lorg/dalsavex/sdk/extra/CustomVariables;)V", ((object) this).GetType (), __args);
					// The peer is bound to the new Java object before FinishCreateInstance runs
					// the Java constructor. As a result, any call from that constructor into a
					// managed override finds this peer.
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Lorg/dalsavex/sdk/extra/TrackHelper;Lorg/dalsavex/sdk/extra/CustomVariables;)V", this, __args);
				} finally {
					// Keeps both arguments alive until the Java constructor has finished with
					// their handles.
					GC.KeepAlive (baseBuilder);
					GC.KeepAlive (customVariables);
				}
			}

			/// <summary>
			/// Handle of the Java class reference for TrackHelper$VisitVariables.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				// Overrides the TrackHelper table with VisitVariables' own table, so lookups
				// resolve against the nested Java class.
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override IntPtr ThresholdClass {
				// The Java class that this binding level of VisitVariables stands for.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsableAttribute (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
				// The managed type that pairs with ThresholdClass for VisitVariables.
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java VisitVariables object and passes the handle and its ownership
			/// up to TrackHelper.
			/// </summary>
			protected VisitVariables (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Member table for TrackHelper$VisitVariables. The constructor above starts and
			/// finishes its Java instance through it.
			/// </summary>
			static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$VisitVariables", typeof (VisitVariables));
		}
	}
}

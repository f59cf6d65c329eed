/*
 * Exposes the Java nested classes TrackHelper$Exception, TrackHelper$Goal and TrackHelper$Order to
 * managed code by mapping each Java method onto a managed virtual method. Calls flow in two
 * directions. A managed call packs its argument handles into a JNI argument array and invokes the
 * Java method through the class's static JniPeerMembers, by name and signature string. A Java call
 * on an object whose managed type overrides the method enters through a static n_ callback, which
 * looks up the managed instance and calls the virtual method. The Register attribute on each
 * managed method names the connector that lazily builds and caches that callback's delegate in a
 * static field, and Goal.Revenue, Order.Discount and Order.Items return a Goal or Order so calls
 * can be chained before Build produces a TrackMe.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Org.Dalsavex.Sdk.Extra {
	public partial class TrackHelper : global::Java.Lang.Object {
		public partial class Exception : global::Java.Lang.Object {
			/// <summary>
			/// Binds to the Java class by its JNI name; each InvokeVirtual call in Exception
			/// resolves its method ID through this object, using the "name.(signature)" string it
			/// is given.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$Exception", typeof (Exception));

#pragma warning disable 0169
			/// <summary>
			/// Connector named by a Register attribute; the null check means the callback delegate
			/// is built on first request and the cached one is handed out afterwards.
			/// </summary>
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				// JNINativeWrapper.CreateDelegate wraps the static callback so a managed exception
				// is caught at the JNI boundary rather than unwinding through Java frames; the
				// _JniMarshal_PPL_Z cast fixes the shape as env, receiver, one object argument and
				// a boolean result.
				if (cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_SafelyWith_Lorg_dalsavex_sdk_Tracker_);
				return cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Runs when Java calls safelyWith(Tracker) on an object with a managed peer;
			/// native__this is the Java receiver and native_this is the argument, despite its name,
			/// and the bool goes straight back to Java.
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				// DoNotTransfer because these references belong to the JNI call frame and must not
				// be deleted by the wrapper; GetObject returns the existing peer for the receiver,
				// which is what makes a managed override reachable.
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// A null Java argument yields a null Tracker here, so the managed method sees null
				// rather than an empty wrapper.
				global::Org.Dalsavex.Sdk.Tracker this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				// Virtual dispatch: a subclass override of SafelyWith runs here; without one, the
				// base method below calls back into Java.
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Same lazy caching as the connector above, for with(DalsavexApplication);
			/// _JniMarshal_PPL_V means env, receiver, one object argument and no return value.
			/// </summary>
			static Delegate GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Java-to-managed entry for with(DalsavexApplication); being void, nothing is
			/// marshalled back to Java.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				__this.With (this_);
			}
#pragma warning restore 0169

#pragma warning disable 0169
			/// <summary>
			/// Connector for with(Tracker); only the parameter-type suffix in the name keeps this
			/// overload's callback apart from the DalsavexApplication one.
			/// </summary>
			static Delegate GetWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_with_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_With_Lorg_dalsavex_sdk_Tracker_);
				return cb_with_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Called from Java for with(Tracker); both handles are looked up as peers without
			/// taking ownership and handed to the managed With(Tracker) overload.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Tracker this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				__this.With (this_);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Exception']/method[@name='safelyWith' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.DalsavexApplication']]"
			[Register ("safelyWith", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_)
			{
				// The try/finally makes GC.KeepAlive run even when the Java call throws.
				try {
					// One slot per Java parameter; stackalloc keeps the array on the stack, which
					// is why the method is marked unsafe.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null argument becomes IntPtr.Zero, which Java receives as a null
					// reference; otherwise the existing peer's raw handle is passed without
					// creating a new reference.
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// The "name.(signature)" key keeps this overload apart from the Tracker one.
					// InvokeVirtual makes a normal virtual call when this is exactly the bound
					// type, and a nonvirtual call when it is a managed subclass, so an override
					// that calls base does not loop back into itself.
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", this, __args);
					return __rm;
				} finally {
					// Keeps this_ reachable until Java returns; without it the wrapper could be
					// collected after its Handle was read, and its Java reference released while
					// still in use.
					global::System.GC.KeepAlive (this_);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Exception']/method[@name='safelyWith' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
			[Register ("safelyWith", "(Lorg/dalsavex/sdk/Tracker;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Tracker this_)
			{
				// Same marshalling as the DalsavexApplication overload; the signature string must
				// match the Java declaration exactly or the method lookup fails at run time.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/Tracker;)Z", this, __args);
					return __rm;
				} finally {
					global::System.GC.KeepAlive (this_);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Exception']/method[@name='with' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.DalsavexApplication']]"
			[Register ("with", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", "GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_)
			{
				// Void counterpart of SafelyWith: the argument is packed the same way, but no
				// value comes back.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// A Java exception raised by the call is rethrown here as a managed exception,
					// and the finally block still runs.
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", this, __args);
				} finally {
					global::System.GC.KeepAlive (this_);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Exception']/method[@name='with' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
			[Register ("with", "(Lorg/dalsavex/sdk/Tracker;)V", "GetWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Tracker this_)
			{
				// Differs from the overload above only in the argument type and the signature
				// string used for lookup.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/Tracker;)V", this, __args);
				} finally {
					global::System.GC.KeepAlive (this_);
				}
			}

		}
		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Goal']"
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$Goal", DoNotGenerateAcw=true)]
		public class Goal : global::Java.Lang.Object {
			/// <summary>
			/// Class binding for TrackHelper$Goal; class_ref, ThresholdClass and ThresholdType
			/// below all read from it, so they refer to the same Java class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$Goal", typeof (Goal));
			/// <summary>
			/// `new` hides the base class_ref; it returns the class reference held by _members, so
			/// callers must not delete it.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Overriding JniPeerMembers lets the base Java.Lang.Object helpers use Goal's method
			/// cache; the attributes only hide the property from the debugger and basic
			/// IntelliSense listings.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Reports Goal's JNI class to the base type; together with ThresholdType it marks
			/// which Java class this binding's own methods belong to.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// The managed type bound to the Java class; an instance whose runtime type equals it
			/// is a plain Goal, anything else is a managed subclass.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java Goal; transfer tells the base whether to take over, copy or
			/// leave the reference. Goal declares no other constructor, so every instance,
			/// including a subclass instance, is built over an existing Java reference.
			/// </summary>
			protected Goal (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Cached callback delegate for build(); stays null until GetBuildHandler first runs.
			/// </summary>
			static Delegate cb_build;
#pragma warning disable 0169
			/// <summary>
			/// Connector for build(); _JniMarshal_PP_L describes a call carrying only env and
			/// receiver that returns an object handle.
			/// </summary>
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Build);
				return cb_build;
			}

			/// <summary>
			/// Java-to-managed path for build(); the TrackMe result becomes a new local reference
			/// because Java's caller owns what a native method returns, and a null result becomes a
			/// null handle.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Goal']/method[@name='build' and count(parameter)=0]"
			[Register ("build", "()Lorg/dalsavex/sdk/TrackMe;", "GetBuildHandler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe Build ()
			{
				try {
					// Null for the argument array because build() takes none; __rm is a local
					// reference owned here until the next line hands it over.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("build.()Lorg/dalsavex/sdk/TrackMe;", this, null);
					// TransferLocalRef passes the local reference to GetObject, which frees it
					// once a wrapper exists or an existing peer is reused, so no local reference
					// is left behind per call; a null Java result gives null.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			/// <summary>
			/// Cached delegate for revenue(Float), built on first use by the connector below.
			/// </summary>
			static Delegate cb_revenue_Ljava_lang_Float_;
#pragma warning disable 0169
			static Delegate GetRevenue_Ljava_lang_Float_Handler ()
			{
				if (cb_revenue_Ljava_lang_Float_ == null)
					cb_revenue_Ljava_lang_Float_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Revenue_Ljava_lang_Float_);
				return cb_revenue_Ljava_lang_Float_;
			}

			/// <summary>
			/// Callback for Java calls to revenue(Float); the managed Revenue result goes back to
			/// Java as a new local reference.
			/// </summary>
			static IntPtr n_Revenue_Ljava_lang_Float_ (IntPtr jnienv, IntPtr native__this, IntPtr native_revenue)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Float is the boxed Java type, so a Java null reaches the managed method as null
				// rather than 0.
				global::Java.Lang.Float revenue = global::Java.Lang.Object.GetObject<global::Java.Lang.Float> (native_revenue, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Revenue (revenue));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Goal']/method[@name='revenue' and count(parameter)=1 and parameter[1][@type='java.lang.Float']]"
			[Register ("revenue", "(Ljava/lang/Float;)Lorg/dalsavex/sdk/extra/TrackHelper$Goal;", "GetRevenue_Ljava_lang_Float_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal Revenue (global::Java.Lang.Float revenue)
			{
				// The try/finally keeps revenue alive through the call even if Java throws.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Example: Revenue(null) stores IntPtr.Zero here, so Java's parameter is null.
					// A Float built from 9.99f passes that Float's handle instead.
					__args [0] = new JniArgumentValue (revenue == null ? IntPtr.Zero : ((global::Java.Lang.Object) revenue).Handle);
					// The signature's return type is TrackHelper$Goal, so the result is a Goal and
					// calls can be chained, e.g. goal.Revenue(x).Build().
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("revenue.(Ljava/lang/Float;)Lorg/dalsavex/sdk/extra/TrackHelper$Goal;", this, __args);
					// Ownership of the returned local reference passes to GetObject; if the Java
					// object already has a managed peer, that peer is returned instead of a new
					// wrapper.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the Float wrapper alive until Java has finished with its handle.
					global::System.GC.KeepAlive (revenue);
				}
			}

			/// <summary>
			/// Goal's cached delegate for the safelyWith(DalsavexApplication) callback; each class
			/// keeps its own slot because each registers its own methods.
			/// </summary>
			static Delegate cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
#pragma warning disable 0169
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Goal's callback for safelyWith(DalsavexApplication): looks up receiver and argument
			/// without owning their references and returns the managed method's bool to Java.
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Goal's cached delegate for safelyWith(Tracker).
			/// </summary>
			static Delegate cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
#pragma warning disable 0169
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_SafelyWith_Lorg_dalsavex_sdk_Tracker_);
				return cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Same steps as the DalsavexApplication callback above, with a Tracker argument.
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Tracker this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Goal's cached delegate for with(DalsavexApplication), created on first use by the
			/// connector below.
			/// </summary>
			static Delegate cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
#pragma warning disable 0169
			static Delegate GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Goal's entry for Java calls to with(DalsavexApplication); nothing is returned to
			/// Java.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				__this.With (this_);
			}
#pragma warning restore 0169

			/// <summary>
			/// Goal's cached delegate for with(Tracker).
			/// </summary>
			static Delegate cb_with_Lorg_dalsavex_sdk_Tracker_;
#pragma warning disable 0169
			static Delegate GetWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_with_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_With_Lorg_dalsavex_sdk_Tracker_);
				return cb_with_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Entry for Java calls to with(Tracker) on a Goal, passing the borrowed argument to
			/// the managed overload.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Tracker this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				__this.With (this_);
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Goal']/method[@name='safelyWith' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.DalsavexApplication']]"
			[Register ("safelyWith", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_)
			{
				// Goal's managed wrapper for safelyWith; it uses Goal's _members, so the method ID
				// is resolved against TrackHelper$Goal rather than Exception or Order.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// The boolean comes back directly as a JNI value, with no handle to release.
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", this, __args);
					return __rm;
				} finally {
					global::System.GC.KeepAlive (this_);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Goal']/method[@name='safelyWith' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
			[Register ("safelyWith", "(Lorg/dalsavex/sdk/Tracker;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Tracker this_)
			{
				// Tracker overload; a null tracker becomes a null Java argument as in the other
				// wrappers.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/Tracker;)Z", this, __args);
					return __rm;
				} finally {
					global::System.GC.KeepAlive (this_);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Goal']/method[@name='with' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.DalsavexApplication']]"
			[Register ("with", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", "GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_)
			{
				// Void with(DalsavexApplication) on Goal; no value comes back, and a Java
				// exception from the call surfaces as a managed exception.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", this, __args);
				} finally {
					global::System.GC.KeepAlive (this_);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Goal']/method[@name='with' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
			[Register ("with", "(Lorg/dalsavex/sdk/Tracker;)V", "GetWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Tracker this_)
			{
				// Same shape as the overload above except for the argument type and the signature
				// string.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/Tracker;)V", this, __args);
				} finally {
					global::System.GC.KeepAlive (this_);
				}
			}

		}
		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Order']"
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$Order", DoNotGenerateAcw=true)]
		public partial class Order : global::Java.Lang.Object {
			/// <summary>
			/// Static slots for Order's callback delegates; a slot is assigned only when a
			/// connector builds its delegate.
			/// </summary>
			static Delegate cb_subTotal_Ljava_lang_Integer_;
			static Delegate cb_tax_Ljava_lang_Integer_;
			static Delegate cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			static Delegate cb_with_Lorg_dalsavex_sdk_Tracker_;

			/// <summary>
			/// Class handle of TrackHelper$Order taken from Order's _members; `new` hides the base
			/// member of the same name.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Lets the base Java.Lang.Object code reach Order's method cache.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// With ThresholdType, tells the base type which Java class and managed type this
			/// binding stands for.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java Order reference; GetObject uses it when it needs a new
			/// wrapper for a returned handle.
			/// </summary>
			protected Order (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Order's cached build() delegate, separate from Goal's field of the same name.
			/// </summary>
			static Delegate cb_build;
#pragma warning disable 0169
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Build);
				return cb_build;
			}

			/// <summary>
			/// Entry for Java calls to build() on an Order; a null TrackMe from the managed method
			/// goes back as a null handle.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Order']/method[@name='build' and count(parameter)=0]"
			[Register ("build", "()Lorg/dalsavex/sdk/TrackMe;", "GetBuildHandler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe Build ()
			{
				try {
					// Resolved through Order's _members, so it reaches TrackHelper$Order's build()
					// and not Goal's.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("build.()Lorg/dalsavex/sdk/TrackMe;", this, null);
					// Takes over the returned local reference as Goal.Build does; a null Java
					// result gives null.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			/// <summary>
			/// Cached delegate for discount(Integer).
			/// </summary>
			static Delegate cb_discount_Ljava_lang_Integer_;
#pragma warning disable 0169
			static Delegate GetDiscount_Ljava_lang_Integer_Handler ()
			{
				if (cb_discount_Ljava_lang_Integer_ == null)
					cb_discount_Ljava_lang_Integer_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Discount_Ljava_lang_Integer_);
				return cb_discount_Ljava_lang_Integer_;
			}

			/// <summary>
			/// Callback for Java calls to discount(Integer); the result returns as a new local
			/// reference owned by the Java caller.
			/// </summary>
			static IntPtr n_Discount_Ljava_lang_Integer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_discount)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// Integer is boxed, so a Java null arrives as null rather than 0.
				global::Java.Lang.Integer discount = global::Java.Lang.Object.GetObject<global::Java.Lang.Integer> (native_discount, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Discount (discount));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Order']/method[@name='discount' and count(parameter)=1 and parameter[1][@type='java.lang.Integer']]"
			[Register ("discount", "(Ljava/lang/Integer;)Lorg/dalsavex/sdk/extra/TrackHelper$Order;", "GetDiscount_Ljava_lang_Integer_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order Discount (global::Java.Lang.Integer discount)
			{
				// The try/finally keeps discount alive for the whole call.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// Example: Discount(null) passes IntPtr.Zero, so Java sees a null Integer.
					// Discount(new Java.Lang.Integer(5)) passes that Integer's handle.
					__args [0] = new JniArgumentValue (discount == null ? IntPtr.Zero : ((global::Java.Lang.Object) discount).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("discount.(Ljava/lang/Integer;)Lorg/dalsavex/sdk/extra/TrackHelper$Order;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Runs only after Java returns, so the handle read above stays valid for the
					// whole call.
					global::System.GC.KeepAlive (discount);
				}
			}

			/// <summary>
			/// Cached delegate for items(EcommerceItems).
			/// </summary>
			static Delegate cb_items_Lorg_dalsavex_sdk_extra_EcommerceItems_;
#pragma warning disable 0169
			static Delegate GetItems_Lorg_dalsavex_sdk_extra_EcommerceItems_Handler ()
			{
				if (cb_items_Lorg_dalsavex_sdk_extra_EcommerceItems_ == null)
					cb_items_Lorg_dalsavex_sdk_extra_EcommerceItems_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Items_Lorg_dalsavex_sdk_extra_EcommerceItems_);
				return cb_items_Lorg_dalsavex_sdk_extra_EcommerceItems_;
			}

			/// <summary>
			/// Java-to-managed path for items; the EcommerceItems argument is wrapped without
			/// taking ownership of its reference.
			/// </summary>
			static IntPtr n_Items_Lorg_dalsavex_sdk_extra_EcommerceItems_ (IntPtr jnienv, IntPtr native__this, IntPtr native_items)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Extra.EcommerceItems items = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.EcommerceItems> (native_items, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Items (items));
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Order']/method[@name='items' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.EcommerceItems']]"
			[Register ("items", "(Lorg/dalsavex/sdk/extra/EcommerceItems;)Lorg/dalsavex/sdk/extra/TrackHelper$Order;", "GetItems_Lorg_dalsavex_sdk_extra_EcommerceItems_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order Items (global::Org.Dalsavex.Sdk.Extra.EcommerceItems items)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null items becomes a null Java argument; otherwise the handle is borrowed,
					// not duplicated.
					__args [0] = new JniArgumentValue (items == null ? IntPtr.Zero : ((global::Java.Lang.Object) items).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("items.(Lorg/dalsavex/sdk/extra/EcommerceItems;)Lorg/dalsavex/sdk/extra/TrackHelper$Order;", this, __args);
					// Returns an Order, so Items can be chained with Discount and Build.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					global::System.GC.KeepAlive (items);
				}
			}

			/// <summary>
			/// Order's cached delegate for safelyWith(DalsavexApplication).
			/// </summary>
			static Delegate cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
#pragma warning disable 0169
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Order's callback for safelyWith(DalsavexApplication), returning the managed method's
			/// bool to Java.
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}
#pragma warning restore 0169

			/// <summary>
			/// Order's cached delegate for safelyWith(Tracker).
			/// </summary>
			static Delegate cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
#pragma warning disable 0169
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_Z) n_SafelyWith_Lorg_dalsavex_sdk_Tracker_);
				return cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Order's callback for safelyWith(Tracker), with the same borrowed-reference lookups
			/// as the other callbacks.
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Org.Dalsavex.Sdk.Tracker this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}
#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Order']/method[@name='safelyWith' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.DalsavexApplication']]"
			[Register ("safelyWith", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_)
			{
				// Resolves safelyWith against TrackHelper$Order through Order's _members;
				// otherwise the same steps as Goal.SafelyWith.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", this, __args);
					return __rm;
				} finally {
					global::System.GC.KeepAlive (this_);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Order']/method[@name='safelyWith' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
			[Register ("safelyWith", "(Lorg/dalsavex/sdk/Tracker;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Tracker this_)
			{
				// Tracker overload on Order; a null tracker passes IntPtr.Zero.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/Tracker;)Z", this, __args);
					return __rm;
				} finally {
					global::System.GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Cached delegate for shipping(Integer).
			/// </summary>
			static Delegate cb_shipping_Ljava_lang_Integer_;
#pragma warning disable 0169
			/// <summary>
			/// _JniMarshal_PPL_L means env, receiver and one object argument in, and an object
			/// handle out.
			/// </summary>
			static Delegate GetShipping_Ljava_lang_Integer_Handler ()
			{
				if (cb_shipping_Ljava_lang_Integer_ == null)
					cb_shipping_Ljava_lang_Integer_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Shipping_Ljava_lang_Integer_);
				return cb_shipping_Ljava_lang_Integer_;
			}

			/// <summary>
			/// Callback for Java calls to shipping(Integer); it calls the managed Shipping method
			/// and hands its result back as a new local reference.
			/// </summary>
			static IntPtr n_Shipping_Ljava_lang_Integer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_shipping)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The boxed Integer keeps a Java null as null instead of turning it into 0.
				global::Java.Lang.Integer shipping = global::Java.Lang.Object.GetObject<global::Java.Lang.Integer> (native_shipping, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Shipping (shipping));
				return __ret;
			}
#pragma warning restore 0169
		}
	}
}

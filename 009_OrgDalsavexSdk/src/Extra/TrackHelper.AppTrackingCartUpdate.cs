/*
 * Exposes the Java TrackHelper class and its nested builder classes to C# through JNI. Each bound
 * method packs its arguments into a stack-allocated JniArgumentValue array and calls Java through
 * a shared _members table, keyed by a "name.signature" string. It then wraps the returned Java
 * reference as a managed peer. For overridable methods, a lazily created connector delegate lets
 * Java reach a C# override: Java calls the n_ method, which rebuilds the peer and arguments from
 * raw handles, calls the virtual C# method and returns a fresh local reference. Each nested class
 * has its own _members tied to its own Java class name, so its keys resolve against that class and
 * not the outer one.
 */
using Android.Runtime;
using Java.Interop;

using System;
using System.Text;

namespace Org.Dalsavex.Sdk.Extra {
	public partial class TrackHelper : global::Java.Lang.Object {

		/// <summary>
		/// Returns the connector named by the third argument of the Register attribute on
		/// InvokeSearch. The delegate is built only on the first request and cached in a static
		/// field, so later lookups reuse it. JNINativeWrapper.CreateDelegate wraps n_InvokeSearch
		/// so that a managed exception is handled by the runtime instead of crossing into native
		/// code.
		/// </summary>
		static Delegate GetInvokeSearch_Ljava_lang_String_Handler ()
		{
			if (cb_search_Ljava_lang_String_ == null)
				cb_search_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((global::System.Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_InvokeSearch_Ljava_lang_String_);
			return cb_search_Ljava_lang_String_;
		}

		/// <summary>
		/// Entry point Java uses when search is overridden in C#. The incoming handles belong to
		/// the Java caller, so both lookups use DoNotTransfer and nothing here releases them.
		/// </summary>
		static IntPtr n_InvokeSearch_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_keyword)
		{
			global::Org.Dalsavex.Sdk.Extra.TrackHelper __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? keyword = Android.Runtime.JNIEnv.GetString (native_keyword, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle hands Java a new local reference to the result, so the managed peer
			// keeps its own handle.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.InvokeSearch (keyword));
			return __ret;
		}

		/// <summary>
		/// The signature reads as one String argument, returning the nested Search type, where $
		/// separates an inner class from its outer class. The last argument names the connector
		/// method above.
		/// </summary>
		[global::Android.Runtime.Register ("search", "(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Search;", "GetInvokeSearch_Ljava_lang_String_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search? InvokeSearch (string keyword)
		{
			// NewString creates the Java string as a local reference. The finally block deletes it
			// even when the Java call throws, so repeated calls do not fill the JNI local
			// reference table.
			IntPtr native_keyword = JNIEnv.NewString (keyword);
			try {
				// stackalloc puts the one-slot argument array on the stack, which is why the
				// method is unsafe. The pointer is valid only until the method returns.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_keyword);
				// When this object's type is the bound type, the call is dispatched virtually. For
				// a C# subclass it goes non-virtually to the Java implementation, so an override
				// that calls base does not loop back into itself.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("search.(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Search;", this, __args);
				// TransferLocalRef gives the returned local reference to the wrapping step, which
				// takes over releasing it.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Search> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_keyword);
			}
		}

		/// <summary>
		/// Static call with no Java arguments, so null stands in for the argument pointer. The
		/// finally block is empty because nothing was allocated.
		/// </summary>
		[global::Android.Runtime.Register ("track", "()Lorg/dalsavex/sdk/extra/TrackHelper;", "")]
		public static unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper? Track ()
		{
			try {
				var __rm = _members.StaticMethods.InvokeObjectMethod ("track.()Lorg/dalsavex/sdk/extra/TrackHelper;", null);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		[global::Android.Runtime.Register ("track", "(Lorg/dalsavex/sdk/TrackMe;)Lorg/dalsavex/sdk/extra/TrackHelper;", "")]
		public static unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper? Track (global::Org.Dalsavex.Sdk.TrackMe @base)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (@base == null ? IntPtr.Zero : ((global::Java.Lang.Object) @base).Handle);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("track.(Lorg/dalsavex/sdk/TrackMe;)Lorg/dalsavex/sdk/extra/TrackHelper;", __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// KeepAlive keeps @base reachable until the Java call has returned, so its peer
				// cannot be collected and its handle released while Java still uses it.
				global::System.GC.KeepAlive (@base);
			}
		}

		/// <summary>
		/// Connector for uncaughtExceptions. The Func has only the environment and instance slots
		/// plus a return, matching the empty Java parameter list.
		/// </summary>
		static Delegate GetInvokeUncaughtExceptionsHandler ()
		{
			if (cb_uncaughtExceptions == null)
				cb_uncaughtExceptions = JNINativeWrapper.CreateDelegate ((global::System.Func<IntPtr, IntPtr, IntPtr>) n_InvokeUncaughtExceptions);
			return cb_uncaughtExceptions;
		}

		static IntPtr n_InvokeUncaughtExceptions (IntPtr jnienv, IntPtr native__this)
		{
			global::Org.Dalsavex.Sdk.Extra.TrackHelper __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The result goes back to Java as a new local reference, as in the other
			// object-returning connectors.
			return JNIEnv.ToLocalJniHandle (__this.InvokeUncaughtExceptions ());
		}

		/// <summary>
		/// Called from C#. With no Java arguments, null is passed in place of the argument array.
		/// </summary>
		[global::Android.Runtime.Register ("uncaughtExceptions", "()Lorg/dalsavex/sdk/extra/TrackHelper$UncaughtExceptions;", "GetInvokeUncaughtExceptionsHandler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.UncaughtExceptions? InvokeUncaughtExceptions ()
		{
			try {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("uncaughtExceptions.()Lorg/dalsavex/sdk/extra/TrackHelper$UncaughtExceptions;", this, null);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.UncaughtExceptions> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Connector for the int-and-two-strings overload of visitVariables. The int slot is a
		/// plain int in the delegate type, not a handle, because JNI passes primitives by value.
		/// </summary>
		[global::System.ObsoleteAttribute]
		static Delegate GetInvokeVisitVariables_ILjava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_visitVariables_ILjava_lang_String_Ljava_lang_String_ == null)
				cb_visitVariables_ILjava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((global::System.Func<IntPtr, IntPtr, int, IntPtr, IntPtr, IntPtr>) n_InvokeVisitVariables_ILjava_lang_String_Ljava_lang_String_);
			return cb_visitVariables_ILjava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// id arrives as a value, while name and value arrive as handles turned into managed
		/// strings. Both strings are typed as nullable, so a Java null can reach the override.
		/// </summary>
		[global::System.ObsoleteAttribute]
		static IntPtr n_InvokeVisitVariables_ILjava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, int id, IntPtr native_name, IntPtr native_value)
		{
			global::Org.Dalsavex.Sdk.Extra.TrackHelper __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? name = Android.Runtime.JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
			string? value = Android.Runtime.JNIEnv.GetString (native_value, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.InvokeVisitVariables (id, name, value));
			return __ret;
		}

		[global::System.ObsoleteAttribute ("deprecated")]
		[global::Android.Runtime.Register ("visitVariables", "(ILjava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$VisitVariables;", "GetInvokeVisitVariables_ILjava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.VisitVariables? InvokeVisitVariables (int id, string? name, string? value)
		{
			// Both Java strings are created before the try, and each is deleted in the finally
			// block.
			IntPtr native_name = JNIEnv.NewString (name);
			IntPtr native_value = JNIEnv.NewString (value);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (id);
				__args [1] = new JniArgumentValue (native_name);
				__args [2] = new JniArgumentValue (native_value);
				// Returns the nested VisitVariables type; the key string must match the Register
				// signature exactly, or the method lookup fails.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("visitVariables.(ILjava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$VisitVariables;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.VisitVariables> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Connector for the visitVariables overload that takes a CustomVariables object. Java
		/// tells the two overloads apart by signature, so each has its own cache field.
		/// </summary>
		[global::System.ObsoleteAttribute]
		static Delegate GetInvokeVisitVariables_Lorg_dalsavex_sdk_extra_CustomVariables_Handler ()
		{
			if (cb_visitVariables_Lorg_dalsavex_sdk_extra_CustomVariables_ == null)
				cb_visitVariables_Lorg_dalsavex_sdk_extra_CustomVariables_ = JNINativeWrapper.CreateDelegate ((global::System.Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_InvokeVisitVariables_Lorg_dalsavex_sdk_extra_CustomVariables_);
			return cb_visitVariables_Lorg_dalsavex_sdk_extra_CustomVariables_;
		}

		[global::System.ObsoleteAttribute]
		static IntPtr n_InvokeVisitVariables_Lorg_dalsavex_sdk_extra_CustomVariables_ (IntPtr jnienv, IntPtr native__this, IntPtr native_customVariables)
		{
			global::Org.Dalsavex.Sdk.Extra.TrackHelper __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The argument handle is also borrowed from Java, so the CustomVariables peer is
			// looked up without taking ownership.
			global::Org.Dalsavex.Sdk.Extra.CustomVariables? customVariables = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.CustomVariables> (native_customVariables, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.InvokeVisitVariables (customVariables));
			return __ret;
		}

		[global::System.ObsoleteAttribute ("deprecated")]
		[global::Android.Runtime.Register ("visitVariables", "(Lorg/dalsavex/sdk/extra/CustomVariables;)Lorg/dalsavex/sdk/extra/TrackHelper$VisitVariables;", "GetInvokeVisitVariables_Lorg_dalsavex_sdk_extra_CustomVariables_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.VisitVariables? InvokeVisitVariables (global::Org.Dalsavex.Sdk.Extra.CustomVariables? customVariables)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null argument becomes IntPtr.Zero. Otherwise the peer's own handle is passed
				// directly, which is why KeepAlive follows in the finally block.
				__args [0] = new JniArgumentValue (customVariables == null ? IntPtr.Zero : ((global::Java.Lang.Object) customVariables).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("visitVariables.(Lorg/dalsavex/sdk/extra/CustomVariables;)Lorg/dalsavex/sdk/extra/TrackHelper$VisitVariables;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.VisitVariables> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (customVariables);
			}
		}

		/// <summary>
		/// Binding table for the outer Java class, shared by the outer-class calls above to find
		/// the class and its methods by name and signature.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper", typeof (TrackHelper));

		/// <summary>
		/// DoNotGenerateAcw stops the build from creating a Java callable wrapper, since the nested
		/// Java class already exists. The name string ties this C# class to that Java class.
		/// </summary>
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$AppTracking", DoNotGenerateAcw=true)]
		public class AppTracking : global::Java.Lang.Object {
			/// <summary>
			/// Cached connector for With, filled on the first call to
			/// GetWith_Lorg_dalsavex_sdk_Tracker_Handler.
			/// </summary>
			static Delegate cb_with_Lorg_dalsavex_sdk_Tracker_;

			/// <summary>
			/// Raw handle of the bound Java class, resolved through this nested class's own
			/// _members and not the outer one.
			/// </summary>
			internal new static IntPtr class_ref {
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
			/// Used by the runtime to wrap an existing Java object. transfer states whether this
			/// wrapper takes over the given reference.
			/// </summary>
			protected AppTracking (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Builds a Java AppTracking from a TrackHelper builder and an Application. Either may
			/// be null and is then sent to Java as null.
			/// </summary>
			[global::Android.Runtime.Register (".ctor", "(Lorg/dalsavex/sdk/extra/TrackHelper;Landroid/app/Application;)V", "")]
			public unsafe AppTracking (global::Org.Dalsavex.Sdk.Extra.TrackHelper? baseBuilder, global::Android.App.Application? application) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A handle already set at this point means the Java object exists, for example
				// when Java created it and the runtime is activating this peer. In that case no
				// second Java object is made.
				if (Handle != IntPtr.Zero)
					return;

				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue (baseBuilder == null ? IntPtr.Zero : ((global::Java.Lang.Object) baseBuilder).Handle);
					__args [1] = new JniArgumentValue (application == null ? IntPtr.Zero : ((global::Java.Lang.Object) application).Handle);
					// StartCreateInstance allocates the Java object based on GetType(), so a C#
					// subclass gets its own Java class. SetHandle runs before FinishCreateInstance
					// runs the Java constructor, so the peer already owns its handle when that
					// constructor executes.
					var __r = _members.InstanceMethods.StartCreateInstance ("(Lorg/dalsavex/sdk/extra/TrackHelper;Landroid/app/Application;)V", GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Lorg/dalsavex/sdk/extra/TrackHelper;Landroid/app/Application;)V", this, __args);
				} finally {
					// Both arguments stay reachable until the Java constructor has finished with
					// their handles.
					global::System.GC.KeepAlive (baseBuilder);
					global::System.GC.KeepAlive (application);
				}
			}

			/// <summary>
			/// Lazily creates and caches the connector that lets Java reach a C# override of With.
			/// </summary>
			static Delegate GetWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_with_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((global::System.Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_With_Lorg_dalsavex_sdk_Tracker_);
				return cb_with_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Unwraps the tracker without taking ownership, since Java owns that handle. The
			/// callbacks object from the override is sent back as a new local reference.
			/// </summary>
			static IntPtr n_With_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_tracker)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.AppTracking __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.AppTracking> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Tracker? tracker = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_tracker, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.With (tracker));
				return __ret;
			}

			/// <summary>
			/// The Java result has type Application$ActivityLifecycleCallbacks. It is wrapped
			/// through the matching C# interface, so callers receive an interface and not a
			/// concrete class.
			/// </summary>
			[global::Android.Runtime.Register ("with", "(Lorg/dalsavex/sdk/Tracker;)Landroid/app/Application$ActivityLifecycleCallbacks;", "GetWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe global::Android.App.Application.IActivityLifecycleCallbacks? With (global::Org.Dalsavex.Sdk.Tracker? tracker)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (tracker == null ? IntPtr.Zero : ((global::Java.Lang.Object) tracker).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("with.(Lorg/dalsavex/sdk/Tracker;)Landroid/app/Application$ActivityLifecycleCallbacks;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Android.App.Application.IActivityLifecycleCallbacks> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					global::System.GC.KeepAlive (tracker);
				}
			}

			/// <summary>
			/// Binding table for the nested AppTracking Java class, kept apart from the outer table
			/// so its method keys resolve against that class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$AppTracking", typeof (AppTracking));
		}

		/// <summary>
		/// Bound nested Java class. Items returns a CartUpdate and Build returns a TrackMe. With
		/// returns nothing and SafelyWith returns a bool, and each has one overload taking a
		/// Tracker and one taking an application object.
		/// </summary>
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$CartUpdate", DoNotGenerateAcw=true)]
		public class CartUpdate : global::Java.Lang.Object {
			/// <summary>
			/// One cached connector per overridable Java method, each filled on first request by
			/// its matching Get...Handler method.
			/// </summary>
			static Delegate cb_build;
			static Delegate cb_items_Lorg_dalsavex_sdk_extra_EcommerceItems_;
			static Delegate cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			static Delegate cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			static Delegate cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			static Delegate cb_with_Lorg_dalsavex_sdk_Tracker_;

			internal new static IntPtr class_ref {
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
			/// Instances are wrapped from Java references through this constructor. transfer states
			/// whether the wrapper takes over the reference.
			/// </summary>
			protected CartUpdate (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Same lazy creation and caching as the other connectors, here for the no-argument
			/// build.
			/// </summary>
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((global::System.Func<IntPtr, IntPtr, IntPtr>) n_Build);
				return cb_build;
			}

			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}

			/// <summary>
			/// ()Lorg/.../TrackMe; means build takes no arguments and returns a TrackMe object.
			/// </summary>
			[global::Android.Runtime.Register ("build", "()Lorg/dalsavex/sdk/TrackMe;", "GetBuildHandler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe? Build ()
			{
				try {
					// With no Java arguments, null is passed for the argument pointer.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("build.()Lorg/dalsavex/sdk/TrackMe;", this, null);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}

			/// <summary>
			/// Connector for items. The delegate has one handle slot for the EcommerceItems
			/// argument and returns a handle.
			/// </summary>
			static Delegate GetItems_Lorg_dalsavex_sdk_extra_EcommerceItems_Handler ()
			{
				if (cb_items_Lorg_dalsavex_sdk_extra_EcommerceItems_ == null)
					cb_items_Lorg_dalsavex_sdk_extra_EcommerceItems_ = JNINativeWrapper.CreateDelegate ((global::System.Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Items_Lorg_dalsavex_sdk_extra_EcommerceItems_);
				return cb_items_Lorg_dalsavex_sdk_extra_EcommerceItems_;
			}

			static IntPtr n_Items_Lorg_dalsavex_sdk_extra_EcommerceItems_ (IntPtr jnienv, IntPtr native__this, IntPtr native_items)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The items handle is borrowed from Java, so the peer is looked up with
				// DoNotTransfer.
				global::Org.Dalsavex.Sdk.Extra.EcommerceItems? items = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.EcommerceItems> (native_items, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Items (items));
				return __ret;
			}

			/// <summary>
			/// Returns whatever CartUpdate the Java method hands back, so calls can be chained.
			/// Whether it is the same object is decided on the Java side.
			/// </summary>
			[global::Android.Runtime.Register ("items", "(Lorg/dalsavex/sdk/extra/EcommerceItems;)Lorg/dalsavex/sdk/extra/TrackHelper$CartUpdate;", "GetItems_Lorg_dalsavex_sdk_extra_EcommerceItems_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate? Items (global::Org.Dalsavex.Sdk.Extra.EcommerceItems? items)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (items == null ? IntPtr.Zero : ((global::Java.Lang.Object) items).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("items.(Lorg/dalsavex/sdk/extra/EcommerceItems;)Lorg/dalsavex/sdk/extra/TrackHelper$CartUpdate;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					global::System.GC.KeepAlive (items);
				}
			}

			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((global::System.Func<IntPtr, IntPtr, IntPtr, bool>) n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// The bool result goes back to Java as a plain value, so unlike the object-returning
			/// connectors no handle conversion is needed.
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}

			/// <summary>
			/// The signature ends in Z, the JNI code for boolean, so the call uses
			/// InvokeVirtualBooleanMethod and its value is returned directly.
			/// </summary>
			[global::Android.Runtime.Register ("safelyWith", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					bool __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", this, __args);
					return __rm;
				} finally {
					global::System.GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Connector for the Tracker overload of safelyWith. It keeps its own field and key
			/// string because Java selects overloads by signature.
			/// </summary>
			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((global::System.Func<IntPtr, IntPtr, IntPtr, bool>) n_SafelyWith_Lorg_dalsavex_sdk_Tracker_);
				return cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			}

			static bool n_SafelyWith_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The Tracker handle is borrowed from Java and is not released here.
				global::Org.Dalsavex.Sdk.Tracker? this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}

			[global::Android.Runtime.Register ("safelyWith", "(Lorg/dalsavex/sdk/Tracker;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Tracker? this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// A null Tracker reaches Java as null through the IntPtr.Zero argument.
					bool __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/Tracker;)Z", this, __args);
					return __rm;
				} finally {
					global::System.GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Built from an Action, not a Func, because with returns V, void, so nothing is sent
			/// back to Java.
			/// </summary>
			static Delegate GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((global::System.Action<IntPtr, IntPtr, IntPtr>) n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			static void n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				// The override's call result is void, so the connector simply returns after it.
				__this.With (this_);
			}

			/// <summary>
			/// Void call: InvokeVirtualVoidMethod produces no value, and the method returns once
			/// Java has run.
			/// </summary>
			[global::Android.Runtime.Register ("with", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", "GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication? this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", this, __args);
				} finally {
					global::System.GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Connector for the Tracker overload of with, also built from an Action because the
			/// Java method is void.
			/// </summary>
			static Delegate GetWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_with_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((global::System.Action<IntPtr, IntPtr, IntPtr>) n_With_Lorg_dalsavex_sdk_Tracker_);
				return cb_with_Lorg_dalsavex_sdk_Tracker_;
			}

			static void n_With_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Org.Dalsavex.Sdk.Tracker? this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				__this.With (this_);
			}

			/// <summary>
			/// Tracker overload of with. Its key string differs from the overload above only in the
			/// parameter type.
			/// </summary>
			[global::Android.Runtime.Register ("with", "(Lorg/dalsavex/sdk/Tracker;)V", "GetWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Tracker? this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/Tracker;)V", this, __args);
				} finally {
					global::System.GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Binding table for the nested CartUpdate Java class. Every key string in CartUpdate
			/// is resolved against this class.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$CartUpdate", typeof (CartUpdate));
		}

		public partial class ContentImpression : global::Java.Lang.Object {
			/// <summary>
			/// Connector cache for ContentImpression. Each field is filled on first request by its
			/// matching Get...Handler method.
			/// </summary>
			static Delegate cb_build;
			static Delegate cb_piece_Ljava_lang_String_;
			static Delegate cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			static Delegate cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			static Delegate cb_target_Ljava_lang_String_;
			static Delegate cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			static Delegate cb_with_Lorg_dalsavex_sdk_Tracker_;

			/// <summary>
			/// Resolved through ContentImpression's own _members, so it names that nested Java
			/// class.
			/// </summary>
			internal new static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				// The runtime uses this member table for bound calls on ContentImpression
				// instances.
				get { return _members; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				// Together with ThresholdType, this decides when a subclass instance needs
				// non-virtual calls to Java.
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java ContentImpression. transfer states whether the wrapper takes
			/// over the reference.
			/// </summary>
			protected ContentImpression (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Same lazy caching as in CartUpdate, but in this class's own cb_build, since each
			/// nested class has separate statics.
			/// </summary>
			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((global::System.Func<IntPtr, IntPtr, IntPtr>) n_Build);
				return cb_build;
			}

			/// <summary>
			/// Runs the managed Build, or a C# override of it, and returns a new local reference to
			/// the TrackMe it produces.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}
		}
	}
}

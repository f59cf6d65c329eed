/*
 * Exposes the Java builders Order, Outlink and Screen to C# through JNI, each C# object wrapping a
 * Java object handle. A C# call packs its arguments into a JniArgumentValue buffer, invokes the
 * Java method by its "name.signature" key through the class's static peer-members table, and wraps
 * the returned handle. A call from Java into an overridden method comes in through a static n_
 * callback, which wraps the raw handles and calls the virtual C# method. Callback delegates are
 * built on first request by the Get…Handler method that each Register attribute names, then cached
 * in static fields. Most setters return a builder, so calls can be chained.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Org.Dalsavex.Sdk.Extra {
	public partial class TrackHelper : global::Java.Lang.Object {
		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']"
		public partial class Order : global::Java.Lang.Object {
			/// <summary>
			/// Lookup table for the Java class named by the JNI type name; every Order call below
			/// finds its Java method in it by the string key "name.signature", so that key must
			/// match the Java method exactly.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$Order", typeof (Order));

			/// <summary>
			/// The Register entry holds the Java method name, its JNI signature (a boxed Integer
			/// in, an Order out) and the name of the handler method that supplies the callback
			/// delegate when Java calls a C# override.
			/// </summary>
			[global::Android.Runtime.Register ("shipping", "(Ljava/lang/Integer;)Lorg/dalsavex/sdk/extra/TrackHelper$Order;", "GetShipping_Ljava_lang_Integer_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order? Shipping (global::Java.Lang.Integer? shipping)
			{
				try {
					// One argument slot on the stack; the buffer lives only for this call, so no
					// heap allocation or cleanup is needed.
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null argument is sent as IntPtr.Zero, which Java receives as null, so
					// Shipping(null) passes a null Integer rather than throwing here.
					__args [0] = new JniArgumentValue (shipping == null ? IntPtr.Zero : ((global::Java.Lang.Object) shipping).Handle);
					// Calls the method virtually on the Java object behind this wrapper and gets
					// back a JNI local reference to the result.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("shipping.(Ljava/lang/Integer;)Lorg/dalsavex/sdk/extra/TrackHelper$Order;", this, __args);
					// TransferLocalRef hands the returned local reference to the wrapper, which
					// then owns and releases it; a zero handle gives back null, which the nullable
					// return type allows.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the managed Integer wrapper reachable until the Java call has
					// finished, so its handle cannot be collected and released while Java still
					// reads it.
					GC.KeepAlive (shipping);
				}
			}

			/// <summary>
			/// Entry point for Java when the C# type overrides SubTotal: it turns the raw JNI
			/// handles back into managed objects, runs the virtual C# method and returns a JNI
			/// handle to the result.
			/// </summary>
			static IntPtr n_SubTotal_Ljava_lang_Integer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_subTotal)
			{
				// DoNotTransfer because both references belong to the JNI caller; the wrapper must
				// not release them. The "!" asserts that the receiver is never null here.
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var subTotal = global::Java.Lang.Object.GetObject<global::Java.Lang.Integer> (native_subTotal, JniHandleOwnership.DoNotTransfer);
				// ToLocalJniHandle creates a new local reference to give back to Java, so
				// ownership of the returned Order passes to the caller.
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.SubTotal (subTotal));
				return __ret;
			}

			/// <summary>
			/// The Register attribute names this method, and the runtime calls it to get the native
			/// callback; its name must stay in step with the third Register argument.
			/// </summary>
			static Delegate GetSubTotal_Ljava_lang_Integer_Handler ()
			{
				// Builds the wrapped delegate only once and keeps it in a static field, so later
				// registrations reuse the same instance and the delegate is not collected while
				// Java may still call it.
				if (cb_subTotal_Ljava_lang_Integer_ == null)
					cb_subTotal_Ljava_lang_Integer_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_SubTotal_Ljava_lang_Integer_);
				return cb_subTotal_Ljava_lang_Integer_;
			}

			/// <summary>
			/// Same pattern as Shipping: a nullable boxed Integer goes in and an Order comes out,
			/// which lets calls be chained such as order.SubTotal(a).Tax(b).Shipping(c).
			/// </summary>
			[global::Android.Runtime.Register ("subTotal", "(Ljava/lang/Integer;)Lorg/dalsavex/sdk/extra/TrackHelper$Order;", "GetSubTotal_Ljava_lang_Integer_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order? SubTotal (global::Java.Lang.Integer? subTotal)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (subTotal == null ? IntPtr.Zero : ((global::Java.Lang.Object) subTotal).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("subTotal.(Ljava/lang/Integer;)Lorg/dalsavex/sdk/extra/TrackHelper$Order;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					GC.KeepAlive (subTotal);
				}
			}

			/// <summary>
			/// Java-side entry for Tax overrides; the tax argument may be null, since it is fetched
			/// without a null assertion.
			/// </summary>
			static IntPtr n_Tax_Ljava_lang_Integer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_tax)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var tax = global::Java.Lang.Object.GetObject<global::Java.Lang.Integer> (native_tax, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Tax (tax));
				return __ret;
			}

			static Delegate GetTax_Ljava_lang_Integer_Handler ()
			{
				if (cb_tax_Ljava_lang_Integer_ == null)
					cb_tax_Ljava_lang_Integer_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Tax_Ljava_lang_Integer_);
				return cb_tax_Ljava_lang_Integer_;
			}

			/// <summary>
			/// Tax works like SubTotal and Shipping, differing only in the Java method name in the
			/// lookup key and the handler name.
			/// </summary>
			[global::Android.Runtime.Register ("tax", "(Ljava/lang/Integer;)Lorg/dalsavex/sdk/extra/TrackHelper$Order;", "GetTax_Ljava_lang_Integer_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order? Tax (global::Java.Lang.Integer? tax)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (tax == null ? IntPtr.Zero : ((global::Java.Lang.Object) tax).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("tax.(Ljava/lang/Integer;)Lorg/dalsavex/sdk/extra/TrackHelper$Order;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					GC.KeepAlive (tax);
				}
			}

			/// <summary>
			/// Callback for the overload that takes the application type; With returns nothing, so
			/// this callback has no return value to convert for Java.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The argument is asserted non-null here, while the matching Outlink callback
				// passes a possibly null value straight through.
				var this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer)!;
				__this.With (this_);
			}

			static Delegate GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Void method: the JNI signature ends in "V", so the call below uses
			/// InvokeVirtualVoidMethod and there is no result to wrap.
			/// </summary>
			[global::Android.Runtime.Register ("with", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", "GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", this, __args);
				} finally {
					GC.KeepAlive (this_);
				}
			}

			/// <summary>
			/// Callback for the overload that takes a Tracker; it mirrors the application-type
			/// callback above, with only the unwrapped type changed.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer)!;
				__this.With (this_);
			}

			static Delegate GetWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_with_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_With_Lorg_dalsavex_sdk_Tracker_);
				return cb_with_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Overloads are told apart only by their JNI signatures, so each With overload has its
			/// own lookup key, handler name and cached delegate.
			/// </summary>
			[global::Android.Runtime.Register ("with", "(Lorg/dalsavex/sdk/Tracker;)V", "GetWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Tracker this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/Tracker;)V", this, __args);
				} finally {
					GC.KeepAlive (this_);
				}
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Outlink']"
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$Outlink", DoNotGenerateAcw=true)]
		public class Outlink : global::Java.Lang.Object {
			/// <summary>
			/// Returns the JNI class handle from the peer-members table; "new" hides the member of
			/// the same name on the base type, so code that names Outlink.class_ref gets this
			/// class.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Lookup table keyed by the JNI name of the nested Java class ("$" separates it from
			/// its outer class); every Outlink method call and the overrides below go through it.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/dalsavex/sdk/extra/TrackHelper$Outlink", typeof (Outlink));

			/// <summary>
			/// Gives the base object the Outlink table, so base-class operations on this wrapper
			/// resolve members on the correct Java class.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// Returns the Java class handle that the runtime compares against when an object may
			/// be a managed subclass of Outlink.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			/// <summary>
			/// Returns the managed type that goes with ThresholdClass; both come from the same
			/// peer-members table, so they always describe the same class.
			/// </summary>
			[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
			[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Wraps an existing Java object; transfer tells the base whether to take over the
			/// reference or leave it to its owner.
			/// </summary>
			protected Outlink (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

#pragma warning disable 0649
			/// <summary>
			/// Cache for the Build callback delegate; it stays null until GetBuildHandler is first
			/// called.
			/// </summary>
			static Delegate? cb_build;
#pragma warning restore 0649

			/// <summary>
			/// Java-side entry when Build is overridden in C#; the new local reference to the built
			/// TrackMe is returned to Java, which then owns it.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Outlink> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}

			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Build);
				return cb_build;
			}

			/// <summary>
			/// The JNI signature "()L…TrackMe;" takes no arguments and returns a TrackMe, the end
			/// of the builder chain.
			/// </summary>
			[global::Android.Runtime.Register ("build", "()Lorg/dalsavex/sdk/TrackMe;", "GetBuildHandler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe Build ()
			{
				try {
					// With no parameters there is nothing to pack, so the argument pointer passed
					// is null.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("build.()Lorg/dalsavex/sdk/TrackMe;", this, null);
					// The "!" asserts that Java returned a non-null TrackMe; the wrapper takes
					// ownership of the returned local reference.
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}

#pragma warning disable 0649
			static Delegate? cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
#pragma warning restore 0649

			/// <summary>
			/// Java-side entry for the boolean SafelyWith override; a JNI boolean maps straight to
			/// a C# bool, so no handle conversion is needed on return.
			/// </summary>
			static bool n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Outlink> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer)!;
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}

			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// The signature ends in "Z", the JNI code for boolean, which is why the call below
			/// uses InvokeVirtualBooleanMethod.
			/// </summary>
			[global::Android.Runtime.Register ("safelyWith", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					// The boolean comes back as a plain value rather than a reference, so it is
					// returned directly with nothing to wrap or release.
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", this, __args);
					return __rm;
				} finally {
					GC.KeepAlive (this_);
				}
			}

#pragma warning disable 0649
			static Delegate? cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
#pragma warning restore 0649

			static bool n_SafelyWith_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Outlink> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer)!;
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}

			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_SafelyWith_Lorg_dalsavex_sdk_Tracker_);
				return cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Tracker-typed form of SafelyWith; it works like the application-type form and
			/// differs only in its lookup key and the handler named.
			/// </summary>
			[global::Android.Runtime.Register ("safelyWith", "(Lorg/dalsavex/sdk/Tracker;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Tracker this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/Tracker;)Z", this, __args);
					return __rm;
				} finally {
					GC.KeepAlive (this_);
				}
			}

#pragma warning disable 0649
			static Delegate? cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
#pragma warning restore 0649

			/// <summary>
			/// Unlike the Order callbacks, the argument is not asserted non-null here, so a null
			/// from Java reaches With as null.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Outlink> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer);
				__this.With (this_);
			}

			static Delegate GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_With_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Sends the application object to the Java with method; a null argument is sent as
			/// IntPtr.Zero.
			/// </summary>
			[global::Android.Runtime.Register ("with", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", "GetWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)V", this, __args);
				} finally {
					GC.KeepAlive (this_);
				}
			}

#pragma warning disable 0649
			static Delegate? cb_with_Lorg_dalsavex_sdk_Tracker_;
#pragma warning restore 0649

			/// <summary>
			/// Tracker-typed entry for With overrides on Outlink; the same unwrap-then-call pattern
			/// as the other callbacks.
			/// </summary>
			static void n_With_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Outlink> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer);
				__this.With (this_);
			}

			static Delegate GetWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_with_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_with_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_With_Lorg_dalsavex_sdk_Tracker_);
				return cb_with_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// The JNI signature ends in "V", so the Java method returns nothing and this method
			/// only forwards the call.
			/// </summary>
			[global::Android.Runtime.Register ("with", "(Lorg/dalsavex/sdk/Tracker;)V", "GetWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe void With (global::Org.Dalsavex.Sdk.Tracker this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("with.(Lorg/dalsavex/sdk/Tracker;)V", this, __args);
				} finally {
					GC.KeepAlive (this_);
				}
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper.Screen']"
		[global::Android.Runtime.Register ("org/dalsavex/sdk/extra/TrackHelper$Screen", DoNotGenerateAcw=true)]
		public partial class Screen : global::Java.Lang.Object {
			/// <summary>
			/// Same JNI class-handle accessor as in Outlink, but it reads the Screen table, so each
			/// nested class reports its own Java class.
			/// </summary>
			internal static new IntPtr class_ref {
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
			/// Wraps an existing Java Screen object; as with Outlink, the transfer flag decides who
			/// owns the incoming reference.
			/// </summary>
			protected Screen (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

#pragma warning disable 0649
			static Delegate? cb_build;
#pragma warning restore 0649

			/// <summary>
			/// Java-side entry for Screen.Build overrides, returning a new local reference to the
			/// TrackMe for Java to own.
			/// </summary>
			static IntPtr n_Build (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				return JNIEnv.ToLocalJniHandle (__this.Build ());
			}

			static Delegate GetBuildHandler ()
			{
				if (cb_build == null)
					cb_build = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Build);
				return cb_build;
			}

			/// <summary>
			/// Ends a Screen chain by producing a TrackMe; the call pattern matches Outlink.Build,
			/// looked up in the Screen table.
			/// </summary>
			[global::Android.Runtime.Register ("build", "()Lorg/dalsavex/sdk/TrackMe;", "GetBuildHandler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.TrackMe Build ()
			{
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("build.()Lorg/dalsavex/sdk/TrackMe;", this, null);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}

#pragma warning disable 0649
			static Delegate? cb_campaign_Ljava_lang_String_Ljava_lang_String_;
#pragma warning restore 0649

			/// <summary>
			/// Both strings arrive as java.lang.String handles; JNIEnv.GetString copies them into
			/// C# strings without taking over the caller's references.
			/// </summary>
			static IntPtr n_Campaign_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name, IntPtr native_keyword)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer);
				var keyword = JNIEnv.GetString (native_keyword, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Campaign (name, keyword));
				return __ret;
			}

			static Delegate GetCampaign_Ljava_lang_String_Ljava_lang_String_Handler ()
			{
				if (cb_campaign_Ljava_lang_String_Ljava_lang_String_ == null)
					cb_campaign_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_Campaign_Ljava_lang_String_Ljava_lang_String_);
				return cb_campaign_Ljava_lang_String_Ljava_lang_String_;
			}

			/// <summary>
			/// Takes two strings and returns the Screen builder, so a campaign can be set inside a
			/// chain, for example screen.Campaign(a, b).Dimension(1, c).
			/// </summary>
			[global::Android.Runtime.Register ("campaign", "(Ljava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Screen;", "GetCampaign_Ljava_lang_String_Ljava_lang_String_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen? Campaign (string? name, string? keyword)
			{
				// Each C# string is turned into a new Java string local reference before the call;
				// the finally block below releases both.
				IntPtr native_name = JNIEnv.NewString (name);
				IntPtr native_keyword = JNIEnv.NewString (keyword);
				try {
					// Two argument slots, filled in the same order as the JNI signature, name
					// first and keyword second; swapping them would swap the values Java receives.
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue (native_name);
					__args [1] = new JniArgumentValue (native_keyword);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("campaign.(Ljava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Screen;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Deletes the two local string references once Java returns, whether or not it
					// threw, so repeated calls do not pile up local references.
					JNIEnv.DeleteLocalRef (native_name);
					JNIEnv.DeleteLocalRef (native_keyword);
				}
			}

#pragma warning disable 0649
			static Delegate? cb_dimension_ILjava_lang_String_;
#pragma warning restore 0649

			/// <summary>
			/// The int index arrives as a plain value and needs no unwrapping; only the string
			/// argument is turned back into a C# string.
			/// </summary>
			static IntPtr n_Dimension_ILjava_lang_String_ (IntPtr jnienv, IntPtr native__this, int index, IntPtr native_dimensionValue)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var dimensionValue = JNIEnv.GetString (native_dimensionValue, JniHandleOwnership.DoNotTransfer);
				IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Dimension (index, dimensionValue));
				return __ret;
			}

			static Delegate GetDimension_ILjava_lang_String_Handler ()
			{
				if (cb_dimension_ILjava_lang_String_ == null)
					cb_dimension_ILjava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr, IntPtr>) n_Dimension_ILjava_lang_String_);
				return cb_dimension_ILjava_lang_String_;
			}

			/// <summary>
			/// The signature "(ILjava/lang/String;)" means a Java int then a String; the C#
			/// parameters follow that order.
			/// </summary>
			[global::Android.Runtime.Register ("dimension", "(ILjava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Screen;", "GetDimension_ILjava_lang_String_Handler")]
			public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen? Dimension (int index, string? dimensionValue)
			{
				// Only the string needs a Java local reference; the int index is passed by value
				// and needs no cleanup.
				IntPtr native_dimensionValue = JNIEnv.NewString (dimensionValue);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// For Dimension(3, "x") the slots hold the value 3 and the handle of a new
					// Java string "x"; after the call only the string reference is deleted.
					__args [0] = new JniArgumentValue (index);
					__args [1] = new JniArgumentValue (native_dimensionValue);
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("dimension.(ILjava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Screen;", this, __args);
					return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Releases the string's local reference after the call, including when the
					// Java method throws.
					JNIEnv.DeleteLocalRef (native_dimensionValue);
				}
			}

#pragma warning disable 0649
			/// <summary>
			/// Delegate cache for the application-type SafelyWith callback on Screen, separate from
			/// the Outlink field of the same name.
			/// </summary>
			static Delegate? cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
#pragma warning restore 0649

			static bool n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DalsavexApplication> (native_this, JniHandleOwnership.DoNotTransfer)!;
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}

			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_SafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_);
				return cb_safelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
			}

			/// <summary>
			/// Same boolean pattern as Outlink.SafelyWith, but the call is looked up in the Screen
			/// class's table.
			/// </summary>
			[global::Android.Runtime.Register ("safelyWith", "(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_extra_DalsavexApplication_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Extra.DalsavexApplication this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/extra/DalsavexApplication;)Z", this, __args);
					return __rm;
				} finally {
					GC.KeepAlive (this_);
				}
			}

#pragma warning disable 0649
			/// <summary>
			/// Delegate cache for the Tracker-typed SafelyWith callback on Screen; it is filled the
			/// first time its handler method runs.
			/// </summary>
			static Delegate? cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
#pragma warning restore 0649

			static bool n_SafelyWith_Lorg_dalsavex_sdk_Tracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var this_ = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Tracker> (native_this, JniHandleOwnership.DoNotTransfer)!;
				bool __ret = __this.SafelyWith (this_);
				return __ret;
			}

			static Delegate GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler ()
			{
				if (cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ == null)
					cb_safelyWith_Lorg_dalsavex_sdk_Tracker_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_SafelyWith_Lorg_dalsavex_sdk_Tracker_);
				return cb_safelyWith_Lorg_dalsavex_sdk_Tracker_;
			}

			/// <summary>
			/// Sends the tracker to the Java safelyWith method on this Screen and returns its
			/// boolean result unchanged.
			/// </summary>
			[global::Android.Runtime.Register ("safelyWith", "(Lorg/dalsavex/sdk/Tracker;)Z", "GetSafelyWith_Lorg_dalsavex_sdk_Tracker_Handler")]
			public virtual unsafe bool SafelyWith (global::Org.Dalsavex.Sdk.Tracker this_)
			{
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (this_ == null ? IntPtr.Zero : ((global::Java.Lang.Object) this_).Handle);
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("safelyWith.(Lorg/dalsavex/sdk/Tracker;)Z", this, __args);
					return __rm;
				} finally {
					GC.KeepAlive (this_);
				}
			}

#pragma warning disable 0649
			/// <summary>
			/// Static cache field named for a title callback taking one string; like the other
			/// cache fields it starts as null.
			/// </summary>
			static Delegate? cb_title_Ljava_lang_String_;
#pragma warning restore 0649

#pragma warning disable 0649
			/// <summary>
			/// Static cache field named for a variable callback taking an int and two strings.
			/// </summary>
			static Delegate? cb_variable_ILjava_lang_String_Ljava_lang_String_;
#pragma warning restore 0649

#pragma warning disable 0649
			/// <summary>
			/// Static cache field named for the application-type With callback on Screen.
			/// </summary>
			static Delegate? cb_with_Lorg_dalsavex_sdk_extra_DalsavexApplication_;
#pragma warning restore 0649

#pragma warning disable 0649
			/// <summary>
			/// Static cache field named for the Tracker-typed With callback on Screen; each nested
			/// class keeps its own set of such fields.
			/// </summary>
			static Delegate? cb_with_Lorg_dalsavex_sdk_Tracker_;
#pragma warning restore 0649
		}
	}
}

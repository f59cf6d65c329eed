/*
 * Exposes the Java TrackHelper class to managed code by mirroring each Java method with a public
 * virtual method that returns a managed peer of a nested result type such as CartUpdate, Screen or
 * Order. An outgoing call packs its arguments into a stack array of JniArgumentValue, invokes the
 * Java method through the shared peer-members object _members using a name-plus-signature key, and
 * wraps the returned local reference. The reverse path runs when Java calls one of these methods
 * on an object backed by a managed subclass. The Register attribute names a handler getter that
 * lazily caches a delegate to a static n_ method, which resolves the managed instance and
 * arguments, calls the virtual method and hands Java a fresh local handle. String arguments become
 * temporary Java strings that are deleted in finally blocks, while object arguments are kept
 * reachable with GC.KeepAlive until the Java call returns.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Org.Dalsavex.Sdk.Extra {
	// Metadata.xml XPath class reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']"
	[Register ("org/dalsavex/sdk/extra/TrackHelper", DoNotGenerateAcw=true)]
	public partial class TrackHelper : global::Java.Lang.Object {

		/// <summary>
		/// Reads and writes the Java instance field mBaseTrackMe directly through JNI rather than
		/// through a Java accessor. The key string joins the field name and its JNI type
		/// descriptor, so a change to the field's Java type must be matched here in both the getter
		/// and the setter.
		/// </summary>
		[global::Android.Runtime.Register ("mBaseTrackMe")]
		protected  global::Org.Dalsavex.Sdk.TrackMe MBaseTrackMe {
			get {
				// GetObjectValue yields a local reference, and TransferLocalRef gives it to
				// GetObject, which frees it after finding or creating the managed peer. A Java
				// null field arrives as a zero handle and comes back as null.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.TrackMe> (_members.InstanceFields.GetObjectValue ("mBaseTrackMe.Lorg/dalsavex/sdk/TrackMe;", this).Handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				// Creates a local reference to the Java side of the value. A null value gives a
				// zero handle, which stores Java null in the field.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue ("mBaseTrackMe.Lorg/dalsavex/sdk/TrackMe;", this, new JniObjectReference (native_value));
				} finally {
					// The local reference is released even when SetValue throws; the Java field
					// holds its own reference to the object, so deleting this one does not clear
					// the field.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// JNI class handle for the Java TrackHelper class, taken from the peer type cached in
		/// _members. Callers elsewhere in the assembly use it as a raw class reference and must not
		/// delete it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Hands the base Java.Lang.Object this class's member cache, so field and method lookups
		/// made through the base resolve against the Java TrackHelper class. The attributes keep
		/// this plumbing out of debugger views and editor completion.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		/// <summary>
		/// Java class handle that the base runtime compares against, together with ThresholdType,
		/// to tell a plain TrackHelper from a managed subclass.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Managed type paired with ThresholdClass. Because it comes from _members, a subclass that
		/// does not override it still reports TrackHelper as the threshold.
		/// </summary>
		[global::System.Diagnostics.DebuggerBrowsable (global::System.Diagnostics.DebuggerBrowsableState.Never)]
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object. The transfer value says whether this wrapper takes over
		/// javaReference; with TransferLocalRef the handle is released once the wrapper holds its
		/// own reference.
		/// </summary>
		protected TrackHelper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Cached callback delegate for cartUpdate. It stays null until Java first needs to
		/// dispatch this method to managed code.
		/// </summary>
		static Delegate? cb_cartUpdate_I;
#pragma warning disable 0169
		/// <summary>
		/// Handler getter named by the Register attribute on InvokeCartUpdate. It builds the
		/// delegate on first request and returns the same instance afterwards.
		/// </summary>
		static Delegate GetInvokeCartUpdate_IHandler ()
		{
			if (cb_cartUpdate_I == null)
				cb_cartUpdate_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_InvokeCartUpdate_I);
			return cb_cartUpdate_I;
		}

		/// <summary>
		/// Entry point for Java calling cartUpdate(int). The int arrives as a plain value, so only
		/// the receiver needs resolving. DoNotTransfer is used because the reference to the
		/// receiver belongs to the Java caller.
		/// </summary>
		static IntPtr n_InvokeCartUpdate_I (IntPtr jnienv, IntPtr native__this, int grandTotal)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Gives Java a new local reference to the result's Java object. A null result becomes
			// a zero handle, which Java sees as null.
			return JNIEnv.ToLocalJniHandle ( __this.InvokeCartUpdate (grandTotal));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='cartUpdate' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("cartUpdate", "(I)Lorg/dalsavex/sdk/extra/TrackHelper$CartUpdate;", "GetInvokeCartUpdate_IHandler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate? InvokeCartUpdate (int grandTotal)
		{
			// An int argument needs no JNI cleanup, so this finally block has nothing to release.
			try {
				// One slot per Java parameter, allocated on the stack. The signature (I) means a
				// single Java int, so a grandTotal of 1999 is passed on as 1999 with no
				// conversion.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (grandTotal);
				// The key is the Java method name, a dot and the JNI signature. The method ID is
				// resolved from this key, and because the call is virtual, a Java subclass
				// override of cartUpdate runs.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("cartUpdate.(I)Lorg/dalsavex/sdk/extra/TrackHelper$CartUpdate;", this, __args);
				// TransferLocalRef lets GetObject release the returned local reference after
				// wrapping it. A Java null return gives null.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.CartUpdate> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Cached callback delegate for dimension(int, String).
		/// </summary>
		static Delegate? cb_dimension_ILjava_lang_String_;
#pragma warning disable 0169
		static Delegate GetInvokeDimension_ILjava_lang_String_Handler ()
		{
			if (cb_dimension_ILjava_lang_String_ == null)
				cb_dimension_ILjava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIL_L) n_InvokeDimension_ILjava_lang_String_);
			return cb_dimension_ILjava_lang_String_;
		}

		/// <summary>
		/// Resolves the receiver and converts the Java string to a .NET string before delegating to
		/// InvokeDimension. A Java null string would become null here despite the non-null
		/// suppression.
		/// </summary>
		static IntPtr n_InvokeDimension_ILjava_lang_String_ (IntPtr jnienv, IntPtr native__this, int id, IntPtr native_value)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// DoNotTransfer leaves the Java caller's string reference alone; only a managed copy
			// of the characters is made.
			var value = JNIEnv.GetString (native_value, JniHandleOwnership.DoNotTransfer)!;
			IntPtr __ret = JNIEnv.ToLocalJniHandle ( __this.InvokeDimension (id, value));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='dimension' and count(parameter)=2 and parameter[1][@type='int'] and parameter[2][@type='java.lang.String']]"
		[Register ("dimension", "(ILjava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Dimension;", "GetInvokeDimension_ILjava_lang_String_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Dimension? InvokeDimension (int id, string value)
		{
			// Creates a temporary Java string for the call. A null value gives a zero handle,
			// which Java receives as null.
			IntPtr native_value = JNIEnv.NewString (value);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (id);
				// The int must occupy slot 0 and the string slot 1, matching the order in the
				// signature (ILjava/lang/String;).
				__args [1] = new JniArgumentValue (native_value);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("dimension.(ILjava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Dimension;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Dimension> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Deleting the temporary string in finally keeps a failed call from leaking a
				// local reference. Repeated calls on one thread could otherwise exhaust that
				// thread's local reference table.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Cached callback delegate for the parameterless download overload.
		/// </summary>
		static Delegate? cb_download;
#pragma warning disable 0169
		static Delegate GetInvokeDownloadHandler ()
		{
			if (cb_download == null)
				cb_download = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_InvokeDownload);
			return cb_download;
		}

		/// <summary>
		/// Parameterless callback: only the receiver is resolved before delegating to
		/// InvokeDownload().
		/// </summary>
		static IntPtr n_InvokeDownload (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle ( __this.InvokeDownload ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='download' and count(parameter)=0]"
		[Register ("download", "()Lorg/dalsavex/sdk/extra/TrackHelper$Download;", "GetInvokeDownloadHandler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download? InvokeDownload ()
		{
			try {
				// Passing null for the argument pointer is how a Java method with no parameters is
				// invoked.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("download.()Lorg/dalsavex/sdk/extra/TrackHelper$Download;", this, null);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Cached callback delegate for download(DownloadTracker). It is kept separate from
		/// cb_download because each Java overload is registered with its own handler.
		/// </summary>
		static Delegate? cb_download_Lorg_dalsavex_sdk_extra_DownloadTracker_;
#pragma warning disable 0169
		static Delegate GetInvokeDownload_Lorg_dalsavex_sdk_extra_DownloadTracker_Handler ()
		{
			if (cb_download_Lorg_dalsavex_sdk_extra_DownloadTracker_ == null)
				cb_download_Lorg_dalsavex_sdk_extra_DownloadTracker_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_InvokeDownload_Lorg_dalsavex_sdk_extra_DownloadTracker_);
			return cb_download_Lorg_dalsavex_sdk_extra_DownloadTracker_;
		}

		/// <summary>
		/// Wraps the caller's DownloadTracker reference without taking ownership, then dispatches
		/// to the managed overload that takes a tracker.
		/// </summary>
		static IntPtr n_InvokeDownload_Lorg_dalsavex_sdk_extra_DownloadTracker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_downloadTracker)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var downloadTracker = global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.DownloadTracker> (native_downloadTracker, JniHandleOwnership.DoNotTransfer)!;
			IntPtr __ret = JNIEnv.ToLocalJniHandle ( __this.InvokeDownload (downloadTracker));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='download' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.extra.DownloadTracker']]"
		[Register ("download", "(Lorg/dalsavex/sdk/extra/DownloadTracker;)Lorg/dalsavex/sdk/extra/TrackHelper$Download;", "GetInvokeDownload_Lorg_dalsavex_sdk_extra_DownloadTracker_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download? InvokeDownload (global::Org.Dalsavex.Sdk.Extra.DownloadTracker downloadTracker)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (downloadTracker);
				// Shares the Java name download with the parameterless overload. Only the
				// signature part of the key tells the two Java methods apart.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("download.(Lorg/dalsavex/sdk/extra/DownloadTracker;)Lorg/dalsavex/sdk/extra/TrackHelper$Download;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Download> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the tracker wrapper reachable until the Java call returns, so collection
				// cannot release its Java reference while Java is still using it.
				global::System.GC.KeepAlive (downloadTracker);
			}
		}

		/// <summary>
		/// Cached callback delegate for event(String, String).
		/// </summary>
		static Delegate? cb_event_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetEvent_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_event_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_event_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_Event_Ljava_lang_String_Ljava_lang_String_);
			return cb_event_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Both strings are converted separately. Their order, category then action, follows the
		/// Java parameter order.
		/// </summary>
		static IntPtr n_Event_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_category, IntPtr native_action)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var category = JNIEnv.GetString (native_category, JniHandleOwnership.DoNotTransfer)!;
			var action = JNIEnv.GetString (native_action, JniHandleOwnership.DoNotTransfer)!;
			IntPtr __ret = JNIEnv.ToLocalJniHandle ( __this.Event (category, action));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='event' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("event", "(Ljava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$EventBuilder;", "GetEvent_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder? Event (string? category, string? action)
		{
			// Two temporary Java strings are created here, and both are deleted in the finally
			// block, in the same order.
			IntPtr native_category = JNIEnv.NewString (category);
			IntPtr native_action = JNIEnv.NewString (action);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_category);
				__args [1] = new JniArgumentValue (native_action);
				// Returns an EventBuilder peer. The category and action are passed positionally,
				// so swapping the array slots would silently swap their meaning on the Java side.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("event.(Ljava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$EventBuilder;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.EventBuilder> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_category);
				JNIEnv.DeleteLocalRef (native_action);
			}
		}

		/// <summary>
		/// Cached callback delegate for exception(Throwable).
		/// </summary>
		static Delegate? cb_exception_Ljava_lang_Throwable_;
#pragma warning disable 0169
		static Delegate GetInvokeException_Ljava_lang_Throwable_Handler ()
		{
			if (cb_exception_Ljava_lang_Throwable_ == null)
				cb_exception_Ljava_lang_Throwable_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_InvokeException_Ljava_lang_Throwable_);
			return cb_exception_Ljava_lang_Throwable_;
		}

		static IntPtr n_InvokeException_Ljava_lang_Throwable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_throwable)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the incoming Throwable as a Java.Lang.Throwable peer without taking over the
			// caller's reference.
			var throwable = global::Java.Lang.Object.GetObject<global::Java.Lang.Throwable> (native_throwable, JniHandleOwnership.DoNotTransfer)!;
			IntPtr __ret = JNIEnv.ToLocalJniHandle ( __this.InvokeException (throwable));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='exception' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
		[Register ("exception", "(Ljava/lang/Throwable;)Lorg/dalsavex/sdk/extra/TrackHelper$Exception;", "GetInvokeException_Ljava_lang_Throwable_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception? InvokeException (global::Java.Lang.Throwable? throwable)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (throwable);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("exception.(Ljava/lang/Throwable;)Lorg/dalsavex/sdk/extra/TrackHelper$Exception;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Exception> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Holds the throwable wrapper alive across the JNI call. A null throwable is
				// passed to Java as null.
				global::System.GC.KeepAlive (throwable);
			}
		}

		/// <summary>
		/// Cached callback delegate for goal(int).
		/// </summary>
		static Delegate? cb_goal_I;
#pragma warning disable 0169
		static Delegate GetInvokeGoal_IHandler ()
		{
			if (cb_goal_I == null)
				cb_goal_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_InvokeGoal_I);
			return cb_goal_I;
		}

		/// <summary>
		/// Receives the goal id as a raw int and passes it straight to InvokeGoal.
		/// </summary>
		static IntPtr n_InvokeGoal_I (IntPtr jnienv, IntPtr native__this, int idGoal)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle ( __this.InvokeGoal (idGoal));
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='goal' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("goal", "(I)Lorg/dalsavex/sdk/extra/TrackHelper$Goal;", "GetInvokeGoal_IHandler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal? InvokeGoal (int idGoal)
		{
			try {
				// A single int slot; as with cartUpdate, the value needs no conversion or cleanup.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (idGoal);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("goal.(I)Lorg/dalsavex/sdk/extra/TrackHelper$Goal;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Goal> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Cached callback delegate for impression(String).
		/// </summary>
		static Delegate? cb_impression_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetImpression_Ljava_lang_String_Handler ()
		{
			if (cb_impression_Ljava_lang_String_ == null)
				cb_impression_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Impression_Ljava_lang_String_);
			return cb_impression_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts contentName to a managed string, then calls the managed Impression override.
		/// </summary>
		static IntPtr n_Impression_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_contentName)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var contentName = JNIEnv.GetString (native_contentName, JniHandleOwnership.DoNotTransfer)!;
			IntPtr __ret = JNIEnv.ToLocalJniHandle ( __this.Impression (contentName));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='impression' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("impression", "(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$ContentImpression;", "GetImpression_Ljava_lang_String_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression? Impression (string? contentName)
		{
			// Temporary Java string for contentName; a null name is sent as Java null.
			IntPtr native_contentName = JNIEnv.NewString (contentName);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_contentName);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("impression.(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$ContentImpression;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentImpression> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_contentName);
			}
		}

		/// <summary>
		/// Cached callback delegate for interaction(String, String).
		/// </summary>
		static Delegate? cb_interaction_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetInteraction_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_interaction_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_interaction_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_L) n_Interaction_Ljava_lang_String_Ljava_lang_String_);
			return cb_interaction_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Both content strings are converted separately. Their order, name then interaction,
		/// follows the Java parameters.
		/// </summary>
		static IntPtr n_Interaction_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_contentName, IntPtr native_contentInteraction)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var contentName = JNIEnv.GetString (native_contentName, JniHandleOwnership.DoNotTransfer)!;
			var contentInteraction = JNIEnv.GetString (native_contentInteraction, JniHandleOwnership.DoNotTransfer)!;
			IntPtr __ret = JNIEnv.ToLocalJniHandle ( __this.Interaction (contentName, contentInteraction));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='interaction' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("interaction", "(Ljava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$ContentInteraction;", "GetInteraction_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction? Interaction (string? contentName, string? contentInteraction)
		{
			// Two temporary Java strings are created here, and each is released in the finally
			// block below.
			IntPtr native_contentName = JNIEnv.NewString (contentName);
			IntPtr native_contentInteraction = JNIEnv.NewString (contentInteraction);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_contentName);
				__args [1] = new JniArgumentValue (native_contentInteraction);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("interaction.(Ljava/lang/String;Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$ContentInteraction;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.ContentInteraction> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_contentName);
				JNIEnv.DeleteLocalRef (native_contentInteraction);
			}
		}

		/// <summary>
		/// Cached callback delegate for order(String, int).
		/// </summary>
		static Delegate? cb_order_Ljava_lang_String_I;
#pragma warning disable 0169
		static Delegate GetInvokeOrder_Ljava_lang_String_IHandler ()
		{
			if (cb_order_Ljava_lang_String_I == null)
				cb_order_Ljava_lang_String_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLI_L) n_InvokeOrder_Ljava_lang_String_I);
			return cb_order_Ljava_lang_String_I;
		}

		static IntPtr n_InvokeOrder_Ljava_lang_String_I (IntPtr jnienv, IntPtr native__this, IntPtr native_orderId, int grandTotal)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var orderId = JNIEnv.GetString (native_orderId, JniHandleOwnership.DoNotTransfer)!;
			IntPtr __ret = JNIEnv.ToLocalJniHandle ( __this.InvokeOrder (orderId, grandTotal));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='order' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		[Register ("order", "(Ljava/lang/String;I)Lorg/dalsavex/sdk/extra/TrackHelper$Order;", "GetInvokeOrder_Ljava_lang_String_IHandler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order? InvokeOrder (string? orderId, int grandTotal)
		{
			// Only the order id needs a temporary Java string; grandTotal goes in as a plain int.
			IntPtr native_orderId = JNIEnv.NewString (orderId);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// The string fills slot 0 and the int slot 1, following the signature
				// (Ljava/lang/String;I).
				__args [0] = new JniArgumentValue (native_orderId);
				__args [1] = new JniArgumentValue (grandTotal);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("order.(Ljava/lang/String;I)Lorg/dalsavex/sdk/extra/TrackHelper$Order;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Order> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_orderId);
			}
		}

		/// <summary>
		/// Cached callback delegate for outlink(URL).
		/// </summary>
		static Delegate? cb_outlink_Ljava_net_URL_;
#pragma warning disable 0169
		static Delegate GetInvokeOutlink_Ljava_net_URL_Handler ()
		{
			if (cb_outlink_Ljava_net_URL_ == null)
				cb_outlink_Ljava_net_URL_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_InvokeOutlink_Ljava_net_URL_);
			return cb_outlink_Ljava_net_URL_;
		}

		static IntPtr n_InvokeOutlink_Ljava_net_URL_ (IntPtr jnienv, IntPtr native__this, IntPtr native_url)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the java.net.URL reference as a Java.Net.URL peer without owning it.
			var url = global::Java.Lang.Object.GetObject<global::Java.Net.URL> (native_url, JniHandleOwnership.DoNotTransfer)!;
			IntPtr __ret = JNIEnv.ToLocalJniHandle ( __this.InvokeOutlink (url));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='outlink' and count(parameter)=1 and parameter[1][@type='java.net.URL']]"
		[Register ("outlink", "(Ljava/net/URL;)Lorg/dalsavex/sdk/extra/TrackHelper$Outlink;", "GetInvokeOutlink_Ljava_net_URL_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Outlink? InvokeOutlink (global::Java.Net.URL? url)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (url);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("outlink.(Ljava/net/URL;)Lorg/dalsavex/sdk/extra/TrackHelper$Outlink;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Outlink> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				// Keeps the URL wrapper reachable until Java has finished with its reference.
				global::System.GC.KeepAlive (url);
			}
		}

		/// <summary>
		/// Cached callback delegate for screen(Activity).
		/// </summary>
		static Delegate? cb_screen_Landroid_app_Activity_;
#pragma warning disable 0169
		static Delegate GetInvokeScreen_Landroid_app_Activity_Handler ()
		{
			if (cb_screen_Landroid_app_Activity_ == null)
				cb_screen_Landroid_app_Activity_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_InvokeScreen_Landroid_app_Activity_);
			return cb_screen_Landroid_app_Activity_;
		}

		static IntPtr n_InvokeScreen_Landroid_app_Activity_ (IntPtr jnienv, IntPtr native__this, IntPtr native_activity)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the caller's Activity reference. The peer that GetObject returns may be the
			// existing managed instance of that activity.
			var activity = global::Java.Lang.Object.GetObject<global::Android.App.Activity> (native_activity, JniHandleOwnership.DoNotTransfer)!;
			IntPtr __ret = JNIEnv.ToLocalJniHandle ( __this.InvokeScreen (activity));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='screen' and count(parameter)=1 and parameter[1][@type='android.app.Activity']]"
		[Register ("screen", "(Landroid/app/Activity;)Lorg/dalsavex/sdk/extra/TrackHelper$Screen;", "GetInvokeScreen_Landroid_app_Activity_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen? InvokeScreen (global::Android.App.Activity? activity)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Passing a bare null to InvokeScreen does not compile because it matches both the
				// Activity and the string overload, so callers must cast.
				__args [0] = new JniArgumentValue (activity);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("screen.(Landroid/app/Activity;)Lorg/dalsavex/sdk/extra/TrackHelper$Screen;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (activity);
			}
		}

		/// <summary>
		/// Cached callback delegate for screen(String). It is separate from the Activity overload's
		/// delegate because the two Java overloads are registered with different handlers.
		/// </summary>
		static Delegate? cb_screen_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetInvokeScreen_Ljava_lang_String_Handler ()
		{
			if (cb_screen_Ljava_lang_String_ == null)
				cb_screen_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_InvokeScreen_Ljava_lang_String_);
			return cb_screen_Ljava_lang_String_;
		}

		static IntPtr n_InvokeScreen_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_path)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the path string before dispatching to the string overload of InvokeScreen.
			var path = JNIEnv.GetString (native_path, JniHandleOwnership.DoNotTransfer)!;
			IntPtr __ret = JNIEnv.ToLocalJniHandle ( __this.InvokeScreen (path));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='screen' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("screen", "(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Screen;", "GetInvokeScreen_Ljava_lang_String_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen? InvokeScreen (string? path)
		{
			// Temporary Java string for the path, released in the finally block.
			IntPtr native_path = JNIEnv.NewString (path);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_path);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("screen.(Ljava/lang/String;)Lorg/dalsavex/sdk/extra/TrackHelper$Screen;", this, __args);
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.Screen> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_path);
			}
		}

		/// <summary>
		/// Cached callback delegate for screens(Application).
		/// </summary>
		static Delegate? cb_screens_Landroid_app_Application_;
#pragma warning disable 0169
		static Delegate GetScreens_Landroid_app_Application_Handler ()
		{
			if (cb_screens_Landroid_app_Application_ == null)
				cb_screens_Landroid_app_Application_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_Screens_Landroid_app_Application_);
			return cb_screens_Landroid_app_Application_;
		}

		static IntPtr n_Screens_Landroid_app_Application_ (IntPtr jnienv, IntPtr native__this, IntPtr native_app)
		{
			var __this = global::Java.Lang.Object.GetObject<Org.Dalsavex.Sdk.Extra.TrackHelper> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the caller's Application reference without taking ownership.
			var app = global::Java.Lang.Object.GetObject<global::Android.App.Application> (native_app, JniHandleOwnership.DoNotTransfer)!;
			IntPtr __ret = JNIEnv.ToLocalJniHandle ( __this.Screens (app));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.extra']/class[@name='TrackHelper']/method[@name='screens' and count(parameter)=1 and parameter[1][@type='android.app.Application']]"
		[Register ("screens", "(Landroid/app/Application;)Lorg/dalsavex/sdk/extra/TrackHelper$AppTracking;", "GetScreens_Landroid_app_Application_Handler")]
		public virtual unsafe global::Org.Dalsavex.Sdk.Extra.TrackHelper.AppTracking? Screens (global::Android.App.Application? app)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (app);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("screens.(Landroid/app/Application;)Lorg/dalsavex/sdk/extra/TrackHelper$AppTracking;", this, __args);
				// Unlike the other methods, this one returns an AppTracking peer rather than a
				// Screen.
				return global::Java.Lang.Object.GetObject<global::Org.Dalsavex.Sdk.Extra.TrackHelper.AppTracking> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				global::System.GC.KeepAlive (app);
			}
		}

		static Delegate? cb_search_Ljava_lang_String_;
		static Delegate? cb_visitVariables_ILjava_lang_String_Ljava_lang_String_;
		static Delegate? cb_visitVariables_Lorg_dalsavex_sdk_extra_CustomVariables_;
		static Delegate? cb_uncaughtExceptions;
	}
}

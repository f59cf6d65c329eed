/*
 * Exposes the Java class org.dalsavex.sdk.Tracker to .NET code on Android by forwarding its
 * properties and methods across JNI to the Java object that each instance wraps. Managed calls
 * look up a Java method by name and signature through the shared _members table, pass arguments as
 * JNI values, and turn the returned local references into managed objects or strings. In the other
 * direction, each overridable member has a static handler getter and an n_ method, so a Java call
 * on a managed subclass ends up in the managed override. The nested ICallback interface and
 * ICallbackInvoker do the same for the Java Tracker$Callback interface, so callbacks can be
 * implemented on either side.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using Android.Content;
using Android.Runtime;
using Java.Interop;
using Org.Dalsavex.Sdk.Dispatcher;

namespace Org.Dalsavex.Sdk
{
    /// <summary>
    /// DoNotGenerateAcw marks this type as a wrapper over an existing Java class, so no Java
    /// callable wrapper is produced for it. Managed subclasses still get their own Java wrappers,
    /// and those wrappers use the connector names in the Register attributes below.
    /// </summary>
    [Register("org/dalsavex/sdk/Tracker", DoNotGenerateAcw = true)]
    public class Tracker : Java.Lang.Object
    {
        /// <summary>
        /// These preference-key constants carry Register attributes that tie each one to the Java
        /// static field of the same name. They are C# const values, so any assembly that uses them
        /// copies the string in at compile time and never reads it from Java at run time.
        /// </summary>
        [Register("PREF_KEY_DISPATCHER_MODE")]
        protected const string PrefKeyDispatcherMode = "tracker.dispatcher.mode";

        [Register("PREF_KEY_OFFLINE_CACHE_AGE")]
        protected const string PrefKeyOfflineCacheAge = "tracker.cache.age";

        [Register("PREF_KEY_OFFLINE_CACHE_SIZE")]
        protected const string PrefKeyOfflineCacheSize = "tracker.cache.size";

        [Register("PREF_KEY_TRACKER_FIRSTVISIT")]
        protected const string PrefKeyTrackerFirstvisit = "tracker.firstvisit";

        [Register("PREF_KEY_TRACKER_OPTOUT")]
        protected const string PrefKeyTrackerOptout = "tracker.optout";

        [Register("PREF_KEY_TRACKER_PREVIOUSVISIT")]
        protected const string PrefKeyTrackerPreviousvisit = "tracker.previousvisit";

        [Register("PREF_KEY_TRACKER_USERID")]
        protected const string PrefKeyTrackerUserid = "tracker.userid";

        [Register("PREF_KEY_TRACKER_VISITCOUNT")]
        protected const string PrefKeyTrackerVisitcount = "tracker.visitcount";

        [Register("PREF_KEY_TRACKER_VISITORID")]
        protected const string PrefKeyTrackerVisitorid = "tracker.visitorid";

        /// <summary>
        /// The one peer-member table for the Java class. Every Invoke call below passes it a
        /// "name.signature" key, and it resolves and caches the Java method IDs for those keys. It
        /// is static, so all Tracker instances share it.
        /// </summary>
        private static readonly JniPeerMembers _members = new XAPeerMembers("org/dalsavex/sdk/Tracker", typeof(Tracker));

        /// <summary>
        /// These static delegate caches hold one entry per overridable Java member. Each starts
        /// null, is filled the first time its Get...Handler method runs, and is reused afterwards,
        /// so the same native delegate is handed out each time.
        /// </summary>
        private static Delegate cb_getAPIUrl;
        private static Delegate cb_getDefaultTrackMe;
        private static Delegate cb_getDispatchInterval;
        private static Delegate cb_getDispatchMode;
        private static Delegate cb_setDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_;
        private static Delegate cb_getDispatchTimeout;
        private static Delegate cb_setDispatchTimeout_I;
        private static Delegate cb_getDryRunTarget;
        private static Delegate cb_setDryRunTarget_Ljava_util_List_;
        private static Delegate cb_getLastEventX;
        private static Delegate cb_getDalsavex;
        private static Delegate cb_getName;
        private static Delegate cb_getOfflineCacheAge;
        private static Delegate cb_setOfflineCacheAge_J;
        private static Delegate cb_getOfflineCacheSize;
        private static Delegate cb_setOfflineCacheSize_J;
        private static Delegate cb_isOptOut;
        private static Delegate cb_setOptOut_Z;
        private static Delegate cb_getPreferences;
        private static Delegate cb_getSessionTimeout;
        private static Delegate cb_getSiteId;
        private static Delegate cb_getUserId;
        private static Delegate cb_getVisitorId;
        private static Delegate cb_addTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_;
        private static Delegate cb_dispatch;
        private static Delegate cb_dispatchBlocking;
        private static Delegate cb_removeTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_;
        private static Delegate cb_setDispatchGzipped_Z;
        private static Delegate cb_setDispatchInterval_J;
        private static Delegate cb_setSessionTimeout_I;
        private static Delegate cb_setUserId_Ljava_lang_String_;
        private static Delegate cb_setVisitorId_Ljava_lang_String_;
        private static Delegate cb_startNewSession;
        private static Delegate cb_track_Lorg_dalsavex_sdk_TrackMe_;

        /// <summary>
        /// The JNI handle of the Java class Tracker, taken from the shared peer table. Other
        /// wrapper types reach the class through this handle.
        /// </summary>
        internal static IntPtr class_ref
        {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }

        /// <summary>
        /// ThresholdClass and ThresholdType both report the Tracker class. The runtime compares an
        /// instance's real type with these to decide whether a call should dispatch virtually (so
        /// subclass overrides run) or go straight to the Tracker implementation.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override IntPtr ThresholdClass
        {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override Type ThresholdType
        {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// The runtime calls this constructor when it wraps a Java object that already exists. The
        /// transfer argument says whether the wrapper takes ownership of the reference, so this
        /// constructor creates no new Java object.
        /// </summary>
        protected Tracker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        /// <summary>
        /// Creates a new Java Tracker from a Dalsavex instance and a TrackerBuilder. Either
        /// argument may be null, in which case a zero handle is passed to Java.
        /// </summary>
        [Register(".ctor", "(Lorg/dalsavex/sdk/Dalsavex;Lorg/dalsavex/sdk/TrackerBuilder;)V", "")]
        protected unsafe Tracker(Dalsavex dalsavex, TrackerBuilder config) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            const string signature = "(Lorg/dalsavex/sdk/Dalsavex;Lorg/dalsavex/sdk/TrackerBuilder;)V";
            // A non-zero Handle means the Java object already exists, for example when Java code
            // started the construction of a managed subclass and the runtime is now activating its
            // peer. Creating a second Java object here would orphan the first, so the constructor
            // returns early.
            if (Handle != IntPtr.Zero)
                return;
            try
            {
                // Both references are read from the managed wrappers while they are still alive. A
                // null argument becomes IntPtr.Zero, so Java receives null.
                JniArgumentValue* args = stackalloc JniArgumentValue[2];
                args[0] = new JniArgumentValue(dalsavex == null ? IntPtr.Zero : dalsavex.Handle);
                args[1] = new JniArgumentValue(config == null ? IntPtr.Zero : config.Handle);
                // StartCreateInstance is given GetType() rather than typeof(Tracker). For a
                // managed subclass it picks that subclass's Java wrapper class, so the Java object
                // and the managed peer match.
                JniObjectReference reference = _members.InstanceMethods.StartCreateInstance(signature, GetType(), args);
                // The handle has to be attached before FinishCreateInstance runs, because the Java
                // constructor may call overridable methods back into this object. TransferLocalRef
                // lets the wrapper take over the local reference and replace it with its own
                // longer-lived one.
                SetHandle(reference.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance(signature, this, args);
            }
            finally
            {
                // Both KeepAlive calls keep the argument wrappers reachable until the Java
                // constructor has returned. Without them, a wrapper could be collected and its
                // handle released while Java is still using the raw handle taken from it.
                GC.KeepAlive(dalsavex);
                GC.KeepAlive(config);
            }
        }

        /// <summary>
        /// Handler getters like this one are named in the third Register argument. When a managed
        /// subclass overrides APIUrl, the runtime calls this getter to get the native delegate it
        /// registers for the Java method, and the delegate is built only once.
        /// </summary>
        private static Delegate GetGetAPIUrlHandler()
        {
            if (cb_getAPIUrl == null)
                cb_getAPIUrl = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetAPIUrl));
            return cb_getAPIUrl;
        }

        /// <summary>
        /// Java calls this when getAPIUrl runs on an object backed by a managed subclass.
        /// DoNotTransfer maps the Java this to its existing managed peer without taking ownership.
        /// The string result goes back as a new Java string, which becomes the return value of the
        /// JNI call.
        /// </summary>
        private static IntPtr n_GetAPIUrl(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(tracker.APIUrl);
        }

        public virtual unsafe string APIUrl
        {
            [Register("getAPIUrl", "()Ljava/lang/String;", "GetGetAPIUrlHandler")]
            get
            {
                // The key string joins the Java method name and its JNI signature with a dot. The
                // returned local reference goes to GetString with TransferLocalRef, which converts
                // it to a .NET string and takes over the reference from the caller.
                JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getAPIUrl.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString(result.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetDefaultTrackMeHandler()
        {
            if (cb_getDefaultTrackMe == null)
                cb_getDefaultTrackMe = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDefaultTrackMe));
            return cb_getDefaultTrackMe;
        }

        private static IntPtr n_GetDefaultTrackMe(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // ToLocalJniHandle returns a local reference to the Java object behind the managed
            // TrackMe, which is what a JNI method returning an object has to hand back.
            return JNIEnv.ToLocalJniHandle(tracker.DefaultTrackMe);
        }

        public virtual unsafe TrackMe DefaultTrackMe
        {
            [Register("getDefaultTrackMe", "()Lorg/dalsavex/sdk/TrackMe;", "GetGetDefaultTrackMeHandler")]
            get
            {
                JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getDefaultTrackMe.()Lorg/dalsavex/sdk/TrackMe;", this, null);
                // GetObject with TransferLocalRef takes over the returned local reference. If a
                // managed peer already exists for that Java object, GetObject can return it
                // instead of building a new wrapper.
                return Java.Lang.Object.GetObject<TrackMe>(result.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetDispatchIntervalHandler()
        {
            if (cb_getDispatchInterval == null)
                cb_getDispatchInterval = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_J(n_GetDispatchInterval));
            return cb_getDispatchInterval;
        }

        private static long n_GetDispatchInterval(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return tracker.DispatchInterval;
        }

        /// <summary>
        /// The long value comes straight from Java, and the binding adds no unit or range check.
        /// The setter is not a property accessor but the SetDispatchInterval method, because the
        /// Java setter returns the tracker.
        /// </summary>
        public virtual unsafe long DispatchInterval
        {
            [Register("getDispatchInterval", "()J", "GetGetDispatchIntervalHandler")]
            get
            {
                return _members.InstanceMethods.InvokeVirtualInt64Method("getDispatchInterval.()J", this, null);
            }
        }

        private static Delegate GetGetDispatchModeHandler()
        {
            if (cb_getDispatchMode == null)
                cb_getDispatchMode = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDispatchMode));
            return cb_getDispatchMode;
        }

        /// <summary>
        /// Returns the current mode to Java as a local reference to the Java DispatchMode object
        /// that backs the managed value.
        /// </summary>
        private static IntPtr n_GetDispatchMode(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(tracker.DispatchMode);
        }

        private static Delegate GetSetDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_Handler()
        {
            if (cb_setDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_ == null)
                cb_setDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_SetDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_));
            return cb_setDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_;
        }

        /// <summary>
        /// Both handles are borrowed from the JNI call, so neither is transferred. The new mode is
        /// assigned through the virtual property, which reaches the managed override when one
        /// exists.
        /// </summary>
        private static void n_SetDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_(IntPtr jnienv, IntPtr native__this, IntPtr native_mode)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            DispatchMode mode = Java.Lang.Object.GetObject<DispatchMode>(native_mode, JniHandleOwnership.DoNotTransfer);
            tracker.DispatchMode = mode;
        }

        public virtual unsafe DispatchMode DispatchMode
        {
            [Register("getDispatchMode", "()Lorg/dalsavex/sdk/dispatcher/DispatchMode;", "GetGetDispatchModeHandler")]
            get
            {
                JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getDispatchMode.()Lorg/dalsavex/sdk/dispatcher/DispatchMode;", this, null);
                return Java.Lang.Object.GetObject<DispatchMode>(result.Handle, JniHandleOwnership.TransferLocalRef);
            }
            [Register("setDispatchMode", "(Lorg/dalsavex/sdk/dispatcher/DispatchMode;)V", "GetSetDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_Handler")]
            set
            {
                try
                {
                    JniArgumentValue* args = stackalloc JniArgumentValue[1];
                    // The cast to Java.Lang.Object makes the handle the peer's own handle. A null
                    // mode becomes a zero handle, which Java sees as null.
                    args[0] = new JniArgumentValue(value == null ? IntPtr.Zero : ((Java.Lang.Object)value).Handle);
                    _members.InstanceMethods.InvokeVirtualVoidMethod("setDispatchMode.(Lorg/dalsavex/sdk/dispatcher/DispatchMode;)V", this, args);
                }
                finally
                {
                    // Keeps the mode wrapper alive until setDispatchMode returns, so its handle
                    // stays valid during the JNI call.
                    GC.KeepAlive(value);
                }
            }
        }

        private static Delegate GetGetDispatchTimeoutHandler()
        {
            if (cb_getDispatchTimeout == null)
                cb_getDispatchTimeout = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_I(n_GetDispatchTimeout));
            return cb_getDispatchTimeout;
        }

        private static int n_GetDispatchTimeout(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return tracker.DispatchTimeout;
        }

        private static Delegate GetSetDispatchTimeout_IHandler()
        {
            if (cb_setDispatchTimeout_I == null)
                cb_setDispatchTimeout_I = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPI_V(n_SetDispatchTimeout_I));
            return cb_setDispatchTimeout_I;
        }

        private static void n_SetDispatchTimeout_I(IntPtr jnienv, IntPtr native__this, int timeout)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            tracker.DispatchTimeout = timeout;
        }

        /// <summary>
        /// A plain int pass-through in both directions. The binding does not convert or check the
        /// timeout value.
        /// </summary>
        public virtual unsafe int DispatchTimeout
        {
            [Register("getDispatchTimeout", "()I", "GetGetDispatchTimeoutHandler")]
            get
            {
                return _members.InstanceMethods.InvokeVirtualInt32Method("getDispatchTimeout.()I", this, null);
            }
            [Register("setDispatchTimeout", "(I)V", "GetSetDispatchTimeout_IHandler")]
            set
            {
                // A single primitive argument travels in a stack-allocated JNI argument slot.
                // There are no references to release and nothing to keep alive, so this setter has
                // no try/finally.
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue(value);
                _members.InstanceMethods.InvokeVirtualVoidMethod("setDispatchTimeout.(I)V", this, args);
            }
        }

        private static Delegate GetGetDryRunTargetHandler()
        {
            if (cb_getDryRunTarget == null)
                cb_getDryRunTarget = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDryRunTarget));
            return cb_getDryRunTarget;
        }

        private static IntPtr n_GetDryRunTarget(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // The managed list that the override returns is turned into a Java java.util.List
            // local reference before it goes back to Java.
            return JavaList<Packet>.ToLocalJniHandle(tracker.DryRunTarget);
        }

        private static Delegate GetSetDryRunTarget_Ljava_util_List_Handler()
        {
            if (cb_setDryRunTarget_Ljava_util_List_ == null)
                cb_setDryRunTarget_Ljava_util_List_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_SetDryRunTarget_Ljava_util_List_));
            return cb_setDryRunTarget_Ljava_util_List_;
        }

        private static void n_SetDryRunTarget_Ljava_util_List_(IntPtr jnienv, IntPtr native__this, IntPtr native_dryRunTarget)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Wraps the Java list as a managed IList of Packet without owning the reference,
            // because the reference belongs to the JNI caller for the length of the call.
            IList<Packet> dryRunTarget = JavaList<Packet>.FromJniHandle(native_dryRunTarget, JniHandleOwnership.DoNotTransfer);
            tracker.DryRunTarget = dryRunTarget;
        }

        /// <summary>
        /// DryRunTarget is exchanged as a java.util.List of Packet. The getter wraps the Java list
        /// it receives, and the setter turns the managed list into a Java list reference before
        /// passing it on.
        /// </summary>
        public virtual unsafe IList<Packet> DryRunTarget
        {
            [Register("getDryRunTarget", "()Ljava/util/List;", "GetGetDryRunTargetHandler")]
            get
            {
                JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getDryRunTarget.()Ljava/util/List;", this, null);
                // TransferLocalRef lets the JavaList wrapper take over the returned reference.
                // Reading from the result goes through that wrapper to the Java list.
                return JavaList<Packet>.FromJniHandle(result.Handle, JniHandleOwnership.TransferLocalRef);
            }
            [Register("setDryRunTarget", "(Ljava/util/List;)V", "GetSetDryRunTarget_Ljava_util_List_Handler")]
            set
            {
                // The Java list reference is made before the try block so the finally block can
                // always delete it. That local reference belongs to this setter alone.
                IntPtr native_value = JavaList<Packet>.ToLocalJniHandle(value);
                try
                {
                    JniArgumentValue* args = stackalloc JniArgumentValue[1];
                    args[0] = new JniArgumentValue(native_value);
                    _members.InstanceMethods.InvokeVirtualVoidMethod("setDryRunTarget.(Ljava/util/List;)V", this, args);
                }
                finally
                {
                    // The local reference is deleted right after the call to stay within the JNI
                    // local-reference table. This is safe because Java holds its own reference to
                    // anything it keeps. KeepAlive then protects the managed list until this
                    // point.
                    JNIEnv.DeleteLocalRef(native_value);
                    GC.KeepAlive(value);
                }
            }
        }

        private static Delegate GetGetLastEventXHandler()
        {
            if (cb_getLastEventX == null)
                cb_getLastEventX = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetLastEventX));
            return cb_getLastEventX;
        }

        private static IntPtr n_GetLastEventX(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(tracker.LastEventX);
        }

        /// <summary>
        /// LastEventX returns the TrackMe that Java reports. The wrapper is only as current as
        /// Java's value at the moment of the call, because nothing is cached on the managed side.
        /// </summary>
        public virtual unsafe TrackMe LastEventX
        {
            [Register("getLastEventX", "()Lorg/dalsavex/sdk/TrackMe;", "GetGetLastEventXHandler")]
            get
            {
                JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getLastEventX.()Lorg/dalsavex/sdk/TrackMe;", this, null);
                return Java.Lang.Object.GetObject<TrackMe>(result.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetDalsavexHandler()
        {
            if (cb_getDalsavex == null)
                cb_getDalsavex = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDalsavex));
            return cb_getDalsavex;
        }

        private static IntPtr n_GetDalsavex(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(tracker.Dalsavex);
        }

        public virtual unsafe Dalsavex Dalsavex
        {
            [Register("getDalsavex", "()Lorg/dalsavex/sdk/Dalsavex;", "GetGetDalsavexHandler")]
            get
            {
                JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getDalsavex.()Lorg/dalsavex/sdk/Dalsavex;", this, null);
                // Returns the Dalsavex object that owns this tracker, the same kind of object the
                // constructor takes, through the usual local-reference transfer.
                return Java.Lang.Object.GetObject<Dalsavex>(result.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetNameHandler()
        {
            if (cb_getName == null)
                cb_getName = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetName));
            return cb_getName;
        }

        private static IntPtr n_GetName(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(tracker.Name);
        }

        /// <summary>
        /// Name is read-only here. Each read calls Java again and builds a new .NET string.
        /// </summary>
        public virtual unsafe string Name
        {
            [Register("getName", "()Ljava/lang/String;", "GetGetNameHandler")]
            get
            {
                JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getName.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString(result.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetOfflineCacheAgeHandler()
        {
            if (cb_getOfflineCacheAge == null)
                cb_getOfflineCacheAge = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_J(n_GetOfflineCacheAge));
            return cb_getOfflineCacheAge;
        }

        private static long n_GetOfflineCacheAge(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return tracker.OfflineCacheAge;
        }

        private static Delegate GetSetOfflineCacheAge_JHandler()
        {
            if (cb_setOfflineCacheAge_J == null)
                cb_setOfflineCacheAge_J = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPJ_V(n_SetOfflineCacheAge_J));
            return cb_setOfflineCacheAge_J;
        }

        private static void n_SetOfflineCacheAge_J(IntPtr jnienv, IntPtr native__this, long age)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            tracker.OfflineCacheAge = age;
        }

        /// <summary>
        /// OfflineCacheAge and OfflineCacheSize follow the same long getter-setter pattern. The
        /// binding passes values unchanged, so any limits or unit rules are enforced in Java.
        /// </summary>
        public virtual unsafe long OfflineCacheAge
        {
            [Register("getOfflineCacheAge", "()J", "GetGetOfflineCacheAgeHandler")]
            get
            {
                return _members.InstanceMethods.InvokeVirtualInt64Method("getOfflineCacheAge.()J", this, null);
            }
            [Register("setOfflineCacheAge", "(J)V", "GetSetOfflineCacheAge_JHandler")]
            set
            {
                // The long is packed into a JNI argument and setOfflineCacheAge is invoked
                // virtually. The return type is void, so nothing comes back to unwrap.
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue(value);
                _members.InstanceMethods.InvokeVirtualVoidMethod("setOfflineCacheAge.(J)V", this, args);
            }
        }

        private static Delegate GetGetOfflineCacheSizeHandler()
        {
            if (cb_getOfflineCacheSize == null)
                cb_getOfflineCacheSize = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_J(n_GetOfflineCacheSize));
            return cb_getOfflineCacheSize;
        }

        private static long n_GetOfflineCacheSize(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return tracker.OfflineCacheSize;
        }

        private static Delegate GetSetOfflineCacheSize_JHandler()
        {
            if (cb_setOfflineCacheSize_J == null)
                cb_setOfflineCacheSize_J = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPJ_V(n_SetOfflineCacheSize_J));
            return cb_setOfflineCacheSize_J;
        }

        private static void n_SetOfflineCacheSize_J(IntPtr jnienv, IntPtr native__this, long size)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            tracker.OfflineCacheSize = size;
        }

        public virtual unsafe long OfflineCacheSize
        {
            [Register("getOfflineCacheSize", "()J", "GetGetOfflineCacheSizeHandler")]
            get
            {
                return _members.InstanceMethods.InvokeVirtualInt64Method("getOfflineCacheSize.()J", this, null);
            }
            [Register("setOfflineCacheSize", "(J)V", "GetSetOfflineCacheSize_JHandler")]
            set
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue(value);
                _members.InstanceMethods.InvokeVirtualVoidMethod("setOfflineCacheSize.(J)V", this, args);
            }
        }

        private static Delegate GetIsOptOutHandler()
        {
            if (cb_isOptOut == null)
                cb_isOptOut = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_Z(n_IsOptOut));
            return cb_isOptOut;
        }

        private static bool n_IsOptOut(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return tracker.OptOut;
        }

        private static Delegate GetSetOptOut_ZHandler()
        {
            if (cb_setOptOut_Z == null)
                cb_setOptOut_Z = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPZ_V(n_SetOptOut_Z));
            return cb_setOptOut_Z;
        }

        private static void n_SetOptOut_Z(IntPtr jnienv, IntPtr native__this, bool optOut)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            tracker.OptOut = optOut;
        }

        /// <summary>
        /// The property wraps the Java isOptOut and setOptOut methods. A Java boolean maps straight
        /// to a .NET bool through the Z signature, with no conversion.
        /// </summary>
        public virtual unsafe bool OptOut
        {
            [Register("isOptOut", "()Z", "GetIsOptOutHandler")]
            get
            {
                return _members.InstanceMethods.InvokeVirtualBooleanMethod("isOptOut.()Z", this, null);
            }
            [Register("setOptOut", "(Z)V", "GetSetOptOut_ZHandler")]
            set
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue(value);
                _members.InstanceMethods.InvokeVirtualVoidMethod("setOptOut.(Z)V", this, args);
            }
        }

        private static Delegate GetGetPreferencesHandler()
        {
            if (cb_getPreferences == null)
                cb_getPreferences = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetPreferences));
            return cb_getPreferences;
        }

        private static IntPtr n_GetPreferences(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(tracker.Preferences);
        }

        /// <summary>
        /// The Java SharedPreferences object is exposed through the ISharedPreferences interface.
        /// GetObject picks a managed wrapper for that interface if the object has no managed peer
        /// yet.
        /// </summary>
        public virtual unsafe ISharedPreferences Preferences
        {
            [Register("getPreferences", "()Landroid/content/SharedPreferences;", "GetGetPreferencesHandler")]
            get
            {
                JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getPreferences.()Landroid/content/SharedPreferences;", this, null);
                return Java.Lang.Object.GetObject<ISharedPreferences>(result.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetSessionTimeoutHandler()
        {
            if (cb_getSessionTimeout == null)
                cb_getSessionTimeout = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_J(n_GetSessionTimeout));
            return cb_getSessionTimeout;
        }

        private static long n_GetSessionTimeout(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return tracker.SessionTimeout;
        }

        /// <summary>
        /// SessionTimeout is read as a long, while SetSessionTimeout takes an int parameter named
        /// milliseconds. Setting and reading back therefore go through different types, and a value
        /// set is always within int range.
        /// </summary>
        public virtual unsafe long SessionTimeout
        {
            [Register("getSessionTimeout", "()J", "GetGetSessionTimeoutHandler")]
            get
            {
                return _members.InstanceMethods.InvokeVirtualInt64Method("getSessionTimeout.()J", this, null);
            }
        }

        private static Delegate GetGetSiteIdHandler()
        {
            if (cb_getSiteId == null)
                cb_getSiteId = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_I(n_GetSiteId));
            return cb_getSiteId;
        }

        private static int n_GetSiteId(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return tracker.SiteId;
        }

        /// <summary>
        /// SiteId is protected, so only subclasses can read it. It still has a connector, so a
        /// subclass override is reached when Java calls getSiteId.
        /// </summary>
        protected virtual unsafe int SiteId
        {
            [Register("getSiteId", "()I", "GetGetSiteIdHandler")]
            get
            {
                return _members.InstanceMethods.InvokeVirtualInt32Method("getSiteId.()I", this, null);
            }
        }

        private static Delegate GetGetUserIdHandler()
        {
            if (cb_getUserId == null)
                cb_getUserId = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetUserId));
            return cb_getUserId;
        }

        private static IntPtr n_GetUserId(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(tracker.UserId);
        }

        /// <summary>
        /// UserId is read-only as a property. Changes go through SetUserId, which returns the
        /// tracker.
        /// </summary>
        public virtual unsafe string UserId
        {
            [Register("getUserId", "()Ljava/lang/String;", "GetGetUserIdHandler")]
            get
            {
                JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getUserId.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString(result.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetGetVisitorIdHandler()
        {
            if (cb_getVisitorId == null)
                cb_getVisitorId = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetVisitorId));
            return cb_getVisitorId;
        }

        private static IntPtr n_GetVisitorId(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(tracker.VisitorId);
        }

        /// <summary>
        /// Like UserId, VisitorId is read here and changed through SetVisitorId.
        /// MakeRandomVisitorId can produce a value to pass to it.
        /// </summary>
        public virtual unsafe string VisitorId
        {
            [Register("getVisitorId", "()Ljava/lang/String;", "GetGetVisitorIdHandler")]
            get
            {
                JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("getVisitorId.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString(result.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        private static Delegate GetAddTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_Handler()
        {
            if (cb_addTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_ == null)
                cb_addTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_AddTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_));
            return cb_addTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_;
        }

        private static void n_AddTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_(IntPtr jnienv, IntPtr native__this, IntPtr native__callback)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // GetObject for ICallback returns the managed implementation when the Java object is
            // backed by one. Otherwise the runtime creates an ICallbackInvoker around the Java
            // object.
            ICallback callback = Java.Lang.Object.GetObject<ICallback>(native__callback, JniHandleOwnership.DoNotTransfer);
            tracker.AddTrackingCallback(callback);
        }

        /// <summary>
        /// Registers a callback with the Java tracker. A managed ICallback is passed through its
        /// peer handle, so Java stores that Java-side object. A null callback reaches Java as null.
        /// </summary>
        [Register("addTrackingCallback", "(Lorg/dalsavex/sdk/Tracker$Callback;)V", "GetAddTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_Handler")]
        public virtual unsafe void AddTrackingCallback(ICallback callback)
        {
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue(callback == null ? IntPtr.Zero : ((Java.Lang.Object)callback).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod("addTrackingCallback.(Lorg/dalsavex/sdk/Tracker$Callback;)V", this, args);
            }
            finally
            {
                // Keeps the callback's managed peer alive until Java has received the handle.
                // Whether the callback stays alive after that depends on what Java keeps.
                GC.KeepAlive(callback);
            }
        }

        private static Delegate GetDispatchHandler()
        {
            if (cb_dispatch == null)
                cb_dispatch = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_Dispatch));
            return cb_dispatch;
        }

        private static void n_Dispatch(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            tracker.Dispatch();
        }

        /// <summary>
        /// Dispatch and DispatchBlocking both forward a call with no arguments and no result. How
        /// they differ, including any waiting, is decided in the Java methods.
        /// </summary>
        [Register("dispatch", "()V", "GetDispatchHandler")]
        public virtual unsafe void Dispatch()
        {
            _members.InstanceMethods.InvokeVirtualVoidMethod("dispatch.()V", this, null);
        }

        private static Delegate GetDispatchBlockingHandler()
        {
            if (cb_dispatchBlocking == null)
                cb_dispatchBlocking = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_DispatchBlocking));
            return cb_dispatchBlocking;
        }

        private static void n_DispatchBlocking(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            tracker.DispatchBlocking();
        }

        [Register("dispatchBlocking", "()V", "GetDispatchBlockingHandler")]
        public virtual unsafe void DispatchBlocking()
        {
            _members.InstanceMethods.InvokeVirtualVoidMethod("dispatchBlocking.()V", this, null);
        }

        /// <summary>
        /// Static methods take no instance and are looked up through StaticMethods. The empty
        /// connector means this method has no handler and cannot be overridden from managed code.
        /// </summary>
        [Register("makeRandomVisitorId", "()Ljava/lang/String;", "")]
        public static unsafe string MakeRandomVisitorId()
        {
            JniObjectReference result = _members.StaticMethods.InvokeObjectMethod("makeRandomVisitorId.()Ljava/lang/String;", null);
            return JNIEnv.GetString(result.Handle, JniHandleOwnership.TransferLocalRef);
        }

        private static Delegate GetRemoveTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_Handler()
        {
            if (cb_removeTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_ == null)
                cb_removeTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_RemoveTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_));
            return cb_removeTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_;
        }

        private static void n_RemoveTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_(IntPtr jnienv, IntPtr native__this, IntPtr native__callback)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            ICallback callback = Java.Lang.Object.GetObject<ICallback>(native__callback, JniHandleOwnership.DoNotTransfer);
            tracker.RemoveTrackingCallback(callback);
        }

        /// <summary>
        /// Removal passes the handle of the given callback. Java matches it against what was added,
        /// so passing the same managed instance that was given to AddTrackingCallback supplies the
        /// same Java object.
        /// </summary>
        [Register("removeTrackingCallback", "(Lorg/dalsavex/sdk/Tracker$Callback;)V", "GetRemoveTrackingCallback_Lorg_dalsavex_sdk_Tracker_Callback_Handler")]
        public virtual unsafe void RemoveTrackingCallback(ICallback callback)
        {
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue(callback == null ? IntPtr.Zero : ((Java.Lang.Object)callback).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod("removeTrackingCallback.(Lorg/dalsavex/sdk/Tracker$Callback;)V", this, args);
            }
            finally
            {
                GC.KeepAlive(callback);
            }
        }

        private static Delegate GetSetDispatchGzipped_ZHandler()
        {
            if (cb_setDispatchGzipped_Z == null)
                cb_setDispatchGzipped_Z = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPZ_L(n_SetDispatchGzipped_Z));
            return cb_setDispatchGzipped_Z;
        }

        /// <summary>
        /// The result of SetDispatchGzipped goes back to Java as a local reference. This keeps the
        /// chaining return value of the Java signature when a managed override runs.
        /// </summary>
        private static IntPtr n_SetDispatchGzipped_Z(IntPtr jnienv, IntPtr native__this, bool dispatchGzipped)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(tracker.SetDispatchGzipped(dispatchGzipped));
        }

        /// <summary>
        /// The Java method returns a Tracker, so calls can be chained, for example
        /// tracker.SetDispatchGzipped(true).SetDispatchInterval(interval). The returned wrapper
        /// comes from GetObject and may be this same managed instance.
        /// </summary>
        [Register("setDispatchGzipped", "(Z)Lorg/dalsavex/sdk/Tracker;", "GetSetDispatchGzipped_ZHandler")]
        public virtual unsafe Tracker SetDispatchGzipped(bool dispatchGzipped)
        {
            JniArgumentValue* args = stackalloc JniArgumentValue[1];
            args[0] = new JniArgumentValue(dispatchGzipped);
            JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("setDispatchGzipped.(Z)Lorg/dalsavex/sdk/Tracker;", this, args);
            return Java.Lang.Object.GetObject<Tracker>(result.Handle, JniHandleOwnership.TransferLocalRef);
        }

        private static Delegate GetSetDispatchInterval_JHandler()
        {
            if (cb_setDispatchInterval_J == null)
                cb_setDispatchInterval_J = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPJ_L(n_SetDispatchInterval_J));
            return cb_setDispatchInterval_J;
        }

        private static IntPtr n_SetDispatchInterval_J(IntPtr jnienv, IntPtr native__this, long dispatchInterval)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(tracker.SetDispatchInterval(dispatchInterval));
        }

        /// <summary>
        /// Sets the interval that the DispatchInterval property reads back, and returns the tracker
        /// for chaining through the same local-reference transfer as the other fluent setters.
        /// </summary>
        [Register("setDispatchInterval", "(J)Lorg/dalsavex/sdk/Tracker;", "GetSetDispatchInterval_JHandler")]
        public virtual unsafe Tracker SetDispatchInterval(long dispatchInterval)
        {
            JniArgumentValue* args = stackalloc JniArgumentValue[1];
            args[0] = new JniArgumentValue(dispatchInterval);
            JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("setDispatchInterval.(J)Lorg/dalsavex/sdk/Tracker;", this, args);
            return Java.Lang.Object.GetObject<Tracker>(result.Handle, JniHandleOwnership.TransferLocalRef);
        }

        private static Delegate GetSetSessionTimeout_IHandler()
        {
            if (cb_setSessionTimeout_I == null)
                cb_setSessionTimeout_I = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPI_V(n_SetSessionTimeout_I));
            return cb_setSessionTimeout_I;
        }

        private static void n_SetSessionTimeout_I(IntPtr jnienv, IntPtr native__this, int milliseconds)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            tracker.SetSessionTimeout(milliseconds);
        }

        /// <summary>
        /// The int is passed unchanged. Unlike the other setters in this class, Java returns void
        /// here, so the method cannot be chained.
        /// </summary>
        [Register("setSessionTimeout", "(I)V", "GetSetSessionTimeout_IHandler")]
        public virtual unsafe void SetSessionTimeout(int milliseconds)
        {
            JniArgumentValue* args = stackalloc JniArgumentValue[1];
            args[0] = new JniArgumentValue(milliseconds);
            _members.InstanceMethods.InvokeVirtualVoidMethod("setSessionTimeout.(I)V", this, args);
        }

        private static Delegate GetSetUserId_Ljava_lang_String_Handler()
        {
            if (cb_setUserId_Ljava_lang_String_ == null)
                cb_setUserId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_L(n_SetUserId_Ljava_lang_String_));
            return cb_setUserId_Ljava_lang_String_;
        }

        private static IntPtr n_SetUserId_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_userId)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // The Java string is copied into a .NET string without taking over the caller's
            // reference. The managed override's Tracker result is then handed back as a local
            // reference.
            string userId = JNIEnv.GetString(native_userId, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(tracker.SetUserId(userId));
        }

        [Register("setUserId", "(Ljava/lang/String;)Lorg/dalsavex/sdk/Tracker;", "GetSetUserId_Ljava_lang_String_Handler")]
        public virtual unsafe Tracker SetUserId(string userId)
        {
            // A new Java string is made from the managed value before the try block, so the
            // finally block always deletes it, whether the call returns or throws.
            IntPtr native_userId = JNIEnv.NewString(userId);
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue(native_userId);
                JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("setUserId.(Ljava/lang/String;)Lorg/dalsavex/sdk/Tracker;", this, args);
                return Java.Lang.Object.GetObject<Tracker>(result.Handle, JniHandleOwnership.TransferLocalRef);
            }
            finally
            {
                // This local reference belongs only to this method. Java must make its own
                // reference to keep the string, so deleting this one after the call is enough.
                JNIEnv.DeleteLocalRef(native_userId);
            }
        }

        private static Delegate GetSetVisitorId_Ljava_lang_String_Handler()
        {
            if (cb_setVisitorId_Ljava_lang_String_ == null)
                cb_setVisitorId_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_L(n_SetVisitorId_Ljava_lang_String_));
            return cb_setVisitorId_Ljava_lang_String_;
        }

        private static IntPtr n_SetVisitorId_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_visitorId)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            string visitorId = JNIEnv.GetString(native_visitorId, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(tracker.SetVisitorId(visitorId));
        }

        [Register("setVisitorId", "(Ljava/lang/String;)Lorg/dalsavex/sdk/Tracker;", "GetSetVisitorId_Ljava_lang_String_Handler")]
        public virtual unsafe Tracker SetVisitorId(string visitorId)
        {
            // Works like SetUserId: the visitor ID becomes a temporary Java string that is
            // released in finally, and the chained Tracker is unwrapped from the result.
            IntPtr native_visitorId = JNIEnv.NewString(visitorId);
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue(native_visitorId);
                JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("setVisitorId.(Ljava/lang/String;)Lorg/dalsavex/sdk/Tracker;", this, args);
                return Java.Lang.Object.GetObject<Tracker>(result.Handle, JniHandleOwnership.TransferLocalRef);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_visitorId);
            }
        }

        private static Delegate GetStartNewSessionHandler()
        {
            if (cb_startNewSession == null)
                cb_startNewSession = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_StartNewSession));
            return cb_startNewSession;
        }

        private static void n_StartNewSession(IntPtr jnienv, IntPtr native__this)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            tracker.StartNewSession();
        }

        /// <summary>
        /// StartNewSession takes no arguments and returns nothing. Whatever happens to the session
        /// state is decided in Java.
        /// </summary>
        [Register("startNewSession", "()V", "GetStartNewSessionHandler")]
        public virtual unsafe void StartNewSession()
        {
            _members.InstanceMethods.InvokeVirtualVoidMethod("startNewSession.()V", this, null);
        }

        private static Delegate GetTrack_Lorg_dalsavex_sdk_TrackMe_Handler()
        {
            if (cb_track_Lorg_dalsavex_sdk_TrackMe_ == null)
                cb_track_Lorg_dalsavex_sdk_TrackMe_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_L(n_Track_Lorg_dalsavex_sdk_TrackMe_));
            return cb_track_Lorg_dalsavex_sdk_TrackMe_;
        }

        private static IntPtr n_Track_Lorg_dalsavex_sdk_TrackMe_(IntPtr jnienv, IntPtr native__this, IntPtr native_trackMe)
        {
            Tracker tracker = Java.Lang.Object.GetObject<Tracker>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            TrackMe trackMe = Java.Lang.Object.GetObject<TrackMe>(native_trackMe, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(tracker.Track(trackMe));
        }

        /// <summary>
        /// Sends a TrackMe to the Java tracker and returns the tracker for chaining. A null trackMe
        /// is passed as a zero handle, and what happens then is up to Java.
        /// </summary>
        [Register("track", "(Lorg/dalsavex/sdk/TrackMe;)Lorg/dalsavex/sdk/Tracker;", "GetTrack_Lorg_dalsavex_sdk_TrackMe_Handler")]
        public virtual unsafe Tracker Track(TrackMe trackMe)
        {
            try
            {
                JniArgumentValue* args = stackalloc JniArgumentValue[1];
                args[0] = new JniArgumentValue(trackMe == null ? IntPtr.Zero : trackMe.Handle);
                JniObjectReference result = _members.InstanceMethods.InvokeVirtualObjectMethod("track.(Lorg/dalsavex/sdk/TrackMe;)Lorg/dalsavex/sdk/Tracker;", this, args);
                // Like the other chained results, the returned Tracker reference is taken over
                // with TransferLocalRef and mapped back to a managed peer.
                return Java.Lang.Object.GetObject<Tracker>(result.Handle, JniHandleOwnership.TransferLocalRef);
            }
            finally
            {
                // Keeps the TrackMe wrapper alive until track returns, so its handle cannot be
                // released while Java is using it.
                GC.KeepAlive(trackMe);
            }
        }

        /// <summary>
        /// Wraps a Java object that implements Tracker$Callback but has no managed implementation,
        /// so managed code can call OnTrack on it through JNI.
        /// </summary>
        [Register("org/dalsavex/sdk/Tracker$Callback", DoNotGenerateAcw = true)]
        internal class ICallbackInvoker : Java.Lang.Object, ICallback
        {
            /// <summary>
            /// This table is separate from Tracker's own _members. It is keyed to the
            /// Tracker$Callback interface, and java_class_ref takes the interface class handle from
            /// it.
            /// </summary>
            private static readonly JniPeerMembers _members = new XAPeerMembers("org/dalsavex/sdk/Tracker$Callback", typeof(ICallbackInvoker));

            private static Delegate cb_onTrack_Lorg_dalsavex_sdk_TrackMe_;

            /// <summary>
            /// A global reference to the concrete Java class of the wrapped object, not to the
            /// interface. It is created in the constructor and released in Dispose.
            /// </summary>
            private IntPtr class_ref;
            /// <summary>
            /// The cached method ID for onTrack. It is looked up the first time OnTrack runs on
            /// this instance, because it depends on class_ref, which is set per instance.
            /// </summary>
            private IntPtr id_onTrack_Lorg_dalsavex_sdk_TrackMe_;

            private static IntPtr java_class_ref
            {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            public override JniPeerMembers JniPeerMembers
            {
                get { return _members; }
            }

            /// <summary>
            /// Reports the object's concrete class, not the interface, as the threshold for
            /// dispatch decisions.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            protected override IntPtr ThresholdClass
            {
                get { return class_ref; }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            protected override Type ThresholdType
            {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Helper that gets the runtime's managed view of a Java callback handle. It may return
            /// an existing managed implementation instead of a new invoker.
            /// </summary>
            public static ICallback GetObject(IntPtr handle, JniHandleOwnership transfer)
            {
                return Java.Lang.Object.GetObject<ICallback>(handle, transfer);
            }

            /// <summary>
            /// Runs before the base constructor takes the handle. It throws InvalidCastException,
            /// naming the actual Java class, when the object does not implement Tracker$Callback,
            /// so no invoker is ever built around the wrong kind of object.
            /// </summary>
            private static IntPtr Validate(IntPtr handle)
            {
                if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
                    throw new InvalidCastException("Unable to convert instance of type '" + JNIEnv.GetClassNameFromInstance(handle) + "' to type 'org.dalsavex.sdk.Tracker.Callback'.");
                return handle;
            }

            /// <summary>
            /// Deletes the class's global reference before the base class releases the object
            /// handle. Setting the field to zero makes a second Dispose skip the delete instead of
            /// freeing the reference twice.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (class_ref != IntPtr.Zero)
                    JNIEnv.DeleteGlobalRef(class_ref);
                class_ref = IntPtr.Zero;
                base.Dispose(disposing);
            }

            /// <summary>
            /// Validate runs inside the base-constructor argument, so a handle that fails the check
            /// throws before any state is set up.
            /// </summary>
            public ICallbackInvoker(IntPtr handle, JniHandleOwnership transfer) : base(Validate(handle), transfer)
            {
                // GetObjectClass returns a local reference. It is promoted to a global reference
                // that lives as long as the invoker, and the local one is deleted at once.
                IntPtr localClass = JNIEnv.GetObjectClass(Handle);
                class_ref = JNIEnv.NewGlobalRef(localClass);
                JNIEnv.DeleteLocalRef(localClass);
            }

            private static Delegate GetOnTrack_Lorg_dalsavex_sdk_TrackMe_Handler()
            {
                if (cb_onTrack_Lorg_dalsavex_sdk_TrackMe_ == null)
                    cb_onTrack_Lorg_dalsavex_sdk_TrackMe_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_L(n_OnTrack_Lorg_dalsavex_sdk_TrackMe_));
                return cb_onTrack_Lorg_dalsavex_sdk_TrackMe_;
            }

            /// <summary>
            /// Java calls this when onTrack runs on the Java wrapper of a managed ICallback. The
            /// managed callback and its TrackMe argument are looked up without taking ownership,
            /// and the returned TrackMe goes back as a local reference.
            /// </summary>
            private static IntPtr n_OnTrack_Lorg_dalsavex_sdk_TrackMe_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
            {
                ICallback callback = Java.Lang.Object.GetObject<ICallback>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                TrackMe p0 = Java.Lang.Object.GetObject<TrackMe>(native_p0, JniHandleOwnership.DoNotTransfer);
                return JNIEnv.ToLocalJniHandle(callback.OnTrack(p0));
            }

            /// <summary>
            /// Calls onTrack on the wrapped Java object and returns the TrackMe that Java gives
            /// back, which may be a different object from p0.
            /// </summary>
            public unsafe TrackMe OnTrack(TrackMe p0)
            {
                // The method ID is looked up on the concrete class held in class_ref, and only
                // once per invoker. The ID stays valid while the class is held by the global
                // reference.
                if (id_onTrack_Lorg_dalsavex_sdk_TrackMe_ == IntPtr.Zero)
                    id_onTrack_Lorg_dalsavex_sdk_TrackMe_ = JNIEnv.GetMethodID(class_ref, "onTrack", "(Lorg/dalsavex/sdk/TrackMe;)Lorg/dalsavex/sdk/TrackMe;");
                JValue* args = stackalloc JValue[1];
                args[0] = new JValue(p0 == null ? IntPtr.Zero : p0.Handle);
                // This call uses JNIEnv.CallObjectMethod with JValue arguments instead of the
                // _members table. The resulting local reference is taken over with
                // TransferLocalRef while it is wrapped.
                return Java.Lang.Object.GetObject<TrackMe>(JNIEnv.CallObjectMethod(Handle, id_onTrack_Lorg_dalsavex_sdk_TrackMe_, args), JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// The Register attribute names ICallbackInvoker as the type the runtime uses when it needs
        /// an ICallback for a Java object that has no managed peer.
        /// </summary>
        [Register("org/dalsavex/sdk/Tracker$Callback", "", "Org.Dalsavex.Sdk.Tracker/ICallbackInvoker")]
        public interface ICallback : IJavaObject, IDisposable, IJavaPeerable
        {
            /// <summary>
            /// The handler connector points at ICallbackInvoker in the Dalsavex.Android assembly. A
            /// managed implementation of OnTrack is reached from Java through that type, and
            /// renaming the type or assembly breaks it.
            /// </summary>
            [Register("onTrack", "(Lorg/dalsavex/sdk/TrackMe;)Lorg/dalsavex/sdk/TrackMe;", "GetOnTrack_Lorg_dalsavex_sdk_TrackMe_Handler:Org.Dalsavex.Sdk.Tracker/ICallbackInvoker, Dalsavex.Android")]
            TrackMe OnTrack(TrackMe p0);
        }
    }
}

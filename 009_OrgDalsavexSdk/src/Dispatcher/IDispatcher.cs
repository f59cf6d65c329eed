using System.Collections.Generic;
using Android.Runtime;

namespace Org.Dalsavex.Sdk.Dispatcher {
	// Metadata.xml XPath interface reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']"
	[Register ("org/dalsavex/sdk/dispatcher/Dispatcher", "", "Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker")]
	public partial interface IDispatcher : IJavaObject {

		/// <summary>
		/// The "()I" and "(I)V" signatures make this timeout a 32-bit Java int, while
		/// IPacketSender.SetTimeout takes a 64-bit long. Keep the C# type in step with "I". A
		/// mismatch means the registered method no longer matches the Java one and cannot be found
		/// at runtime.
		/// </summary>
		int ConnectionTimeOut {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='getConnectionTimeOut' and count(parameter)=0]"
			[Register ("getConnectionTimeOut", "()I", "GetGetConnectionTimeOutHandler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
			get;
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='setConnectionTimeOut' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setConnectionTimeOut", "(I)V", "GetSetConnectionTimeOut_IHandler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
			set;
		}

		/// <summary>
		/// The "Z" in both signatures is a Java boolean, which maps to a C# bool.
		/// </summary>
		bool DispatchGzipped {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='getDispatchGzipped' and count(parameter)=0]"
			[Register ("getDispatchGzipped", "()Z", "GetGetDispatchGzippedHandler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
			get;
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='setDispatchGzipped' and count(parameter)=1 and parameter[1][@type='boolean']]"
			[Register ("setDispatchGzipped", "(Z)V", "GetSetDispatchGzipped_ZHandler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
			set;
		}

		/// <summary>
		/// The "J" in both signatures is a Java long, so this value must stay a C# long to match
		/// the registered getter and setter.
		/// </summary>
		long DispatchInterval {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='getDispatchInterval' and count(parameter)=0]"
			[Register ("getDispatchInterval", "()J", "GetGetDispatchIntervalHandler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
			get;
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='setDispatchInterval' and count(parameter)=1 and parameter[1][@type='long']]"
			[Register ("setDispatchInterval", "(J)V", "GetSetDispatchInterval_JHandler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
			set;
		}

		/// <summary>
		/// Per its "L...;" signature, DispatchMode crosses JNI as a Java object reference rather
		/// than a plain integer. The getter and setter names in the Register attributes must match
		/// the Java method names exactly.
		/// </summary>
		DispatchMode DispatchMode {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='getDispatchMode' and count(parameter)=0]"
			[Register ("getDispatchMode", "()Lorg/dalsavex/sdk/dispatcher/DispatchMode;", "GetGetDispatchModeHandler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
			get;
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='setDispatchMode' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.dispatcher.DispatchMode']]"
			[Register ("setDispatchMode", "(Lorg/dalsavex/sdk/dispatcher/DispatchMode;)V", "GetSetDispatchMode_Lorg_dalsavex_sdk_dispatcher_DispatchMode_Handler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
			set;
		}

		/// <summary>
		/// The element type Packet is not part of the JNI signature, which names only a raw
		/// java.util.List in both directions. The Java side therefore does not check what the list
		/// holds, and IList&lt;Packet&gt; is a promise kept only on the .NET side.
		/// </summary>
		IList<global::Org.Dalsavex.Sdk.Dispatcher.Packet> DryRunTarget {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='getDryRunTarget' and count(parameter)=0]"
			[Register ("getDryRunTarget", "()Ljava/util/List;", "GetGetDryRunTargetHandler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
			get;
			// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='setDryRunTarget' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;org.dalsavex.sdk.dispatcher.Packet&gt;']]"
			[Register ("setDryRunTarget", "(Ljava/util/List;)V", "GetSetDryRunTarget_Ljava_util_List_Handler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
			set;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='clear' and count(parameter)=0]"
		[Register ("clear", "()V", "GetClearHandler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
		void Clear ();

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='forceDispatch' and count(parameter)=0]"
		[Register ("forceDispatch", "()Z", "GetForceDispatchHandler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
		bool ForceDispatch ();

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='forceDispatchBlocking' and count(parameter)=0]"
		[Register ("forceDispatchBlocking", "()V", "GetForceDispatchBlockingHandler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
		void ForceDispatchBlocking ();

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='Dispatcher']/method[@name='submit' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.TrackMe']]"
		[Register ("submit", "(Lorg/dalsavex/sdk/TrackMe;)V", "GetSubmit_Lorg_dalsavex_sdk_TrackMe_Handler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherInvoker, Dalsavex.Android")]
		void Submit (global::Org.Dalsavex.Sdk.TrackMe? p0);

	}
}

using Android.Runtime;

namespace Org.Dalsavex.Sdk.Dispatcher {
	// Metadata.xml XPath interface reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='DispatcherFactory']"
	[Register ("org/dalsavex/sdk/dispatcher/DispatcherFactory", "", "Org.Dalsavex.Sdk.Dispatcher.IDispatcherFactoryInvoker")]
	public partial interface IDispatcherFactory : IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='DispatcherFactory']/method[@name='build' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.Tracker']]"
		[Register ("build", "(Lorg/dalsavex/sdk/Tracker;)Lorg/dalsavex/sdk/dispatcher/Dispatcher;", "GetBuild_Lorg_dalsavex_sdk_Tracker_Handler:Org.Dalsavex.Sdk.Dispatcher.IDispatcherFactoryInvoker, Dalsavex.Android")]
		global::Org.Dalsavex.Sdk.Dispatcher.IDispatcher? Build (global::Org.Dalsavex.Sdk.Tracker? p0);

	}
}

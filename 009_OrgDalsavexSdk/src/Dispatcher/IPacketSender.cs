using Android.Runtime;

namespace Org.Dalsavex.Sdk.Dispatcher {
	// Metadata.xml XPath interface reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='PacketSender']"
	[Register ("org/dalsavex/sdk/dispatcher/PacketSender", "", "Org.Dalsavex.Sdk.Dispatcher.IPacketSenderInvoker")]
	public partial interface IPacketSender : IJavaObject {

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='PacketSender']/method[@name='send' and count(parameter)=1 and parameter[1][@type='org.dalsavex.sdk.dispatcher.Packet']]"
		[Register ("send", "(Lorg/dalsavex/sdk/dispatcher/Packet;)Z", "GetSend_Lorg_dalsavex_sdk_dispatcher_Packet_Handler:Org.Dalsavex.Sdk.Dispatcher.IPacketSenderInvoker, Dalsavex.Android")]
		bool Send (global::Org.Dalsavex.Sdk.Dispatcher.Packet? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='PacketSender']/method[@name='setGzipData' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setGzipData", "(Z)V", "GetSetGzipData_ZHandler:Org.Dalsavex.Sdk.Dispatcher.IPacketSenderInvoker, Dalsavex.Android")]
		void SetGzipData (bool p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='org.dalsavex.sdk.dispatcher']/interface[@name='PacketSender']/method[@name='setTimeout' and count(parameter)=1 and parameter[1][@type='long']]"
		[Register ("setTimeout", "(J)V", "GetSetTimeout_JHandler:Org.Dalsavex.Sdk.Dispatcher.IPacketSenderInvoker, Dalsavex.Android")]
		void SetTimeout (long p0);

	}
}

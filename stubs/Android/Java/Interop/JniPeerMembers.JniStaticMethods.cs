// Stands in for Java.Interop.JniPeerMembers.JniStaticMethods: a static call into Java runs nothing (no Java VM
// here) and gives Java's zero value, or a new empty object where it returns one (PeerTable.NewResult).
using System;

namespace Java.Interop
{
	public partial class JniPeerMembers
	{
		public sealed class JniStaticMethods
		{
			readonly JniPeerMembers members;

			internal JniStaticMethods (JniPeerMembers members)
			{
				this.members = members;
			}

			public unsafe JniObjectReference InvokeObjectMethod (string encodedMember, JniArgumentValue* parameters) => new JniObjectReference (Android.Runtime.PeerTable.NewResult (encodedMember));
			public unsafe void InvokeVoidMethod (string encodedMember, JniArgumentValue* parameters) { }
			public unsafe bool InvokeBooleanMethod (string encodedMember, JniArgumentValue* parameters) => false;
			public unsafe int InvokeInt32Method (string encodedMember, JniArgumentValue* parameters) => 0;
			public unsafe long InvokeInt64Method (string encodedMember, JniArgumentValue* parameters) => 0;
		}
	}
}

// Stands in for Java.Interop.JniPeerMembers.JniStaticFields: a static object field (an enum constant, a shared
// instance) is one fixed handle per class and field, so reading it twice gives the same peer.
using System;
using Android.Runtime;

namespace Java.Interop
{
	public partial class JniPeerMembers
	{
		public sealed class JniStaticFields
		{
			readonly JniPeerMembers members;

			internal JniStaticFields (JniPeerMembers members)
			{
				this.members = members;
			}

			public JniObjectReference GetObjectValue (string encodedMember)
			{
				return new JniObjectReference (PeerTable.Named (members.JniPeerTypeName + "." + encodedMember));
			}
		}
	}
}

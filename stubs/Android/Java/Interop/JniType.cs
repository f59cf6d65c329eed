// Stands in for Java.Interop.JniType: a Java class, named by its JNI name.
using Android.Runtime;

namespace Java.Interop
{
	public sealed class JniType
	{
		public JniType (string name)
		{
			Name = name;
			PeerReference = new JniObjectReference (PeerTable.Named (name));
		}

		public string Name { get; }

		public JniObjectReference PeerReference { get; }
	}
}

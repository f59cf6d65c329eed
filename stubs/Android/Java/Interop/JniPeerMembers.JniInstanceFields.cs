// Stands in for Java.Interop.JniPeerMembers.JniInstanceFields: the instance fields a managed caller sets are kept
// per object and read back.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Java.Interop
{
	public partial class JniPeerMembers
	{
		public sealed class JniInstanceFields
		{
			static readonly ConditionalWeakTable<IJavaPeerable, Dictionary<string, IntPtr>> s_fields = new ConditionalWeakTable<IJavaPeerable, Dictionary<string, IntPtr>> ();

			readonly JniPeerMembers members;

			internal JniInstanceFields (JniPeerMembers members)
			{
				this.members = members;
			}

			public JniObjectReference GetObjectValue (string encodedMember, IJavaPeerable self)
			{
				// Values live in a managed table per peer, not in any Java object; a field never
				// set reads as a null reference.
				var fields = s_fields.GetOrCreateValue (self);
				lock (fields)
					return new JniObjectReference (fields.TryGetValue (encodedMember, out var value) ? value : IntPtr.Zero);
			}

			public void SetValue (string encodedMember, IJavaPeerable self, JniObjectReference value)
			{
				var fields = s_fields.GetOrCreateValue (self);
				lock (fields)
					fields [encodedMember] = value.Handle;
			}
		}
	}
}

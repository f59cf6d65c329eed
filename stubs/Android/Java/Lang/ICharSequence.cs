// Stands in for Java.Lang.ICharSequence of Mono.Android: a readable sequence of chars.
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Lang
{
	[Register ("java/lang/CharSequence", "", "Java.Lang.ICharSequenceInvoker")]
	public interface ICharSequence : IJavaObject, IEnumerable<char>
	{
		char CharAt (int index);
		int Length ();
		ICharSequence SubSequenceFormatted (int start, int end);
		string ToString ();
	}
}

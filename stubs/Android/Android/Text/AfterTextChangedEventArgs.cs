// Stands in for Android.Text.AfterTextChangedEventArgs of Mono.Android.
using System;

namespace Android.Text
{
	public class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs (IEditable editable)
		{
			Editable = editable;
		}

		public IEditable Editable { get; }
	}
}

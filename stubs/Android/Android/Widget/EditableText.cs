// Part of the Mono.Android stand-in: the editable text of a TextView, reading and clearing the view's text.
using System.Collections;
using System.Collections.Generic;
using Android.Text;
using Java.Lang;

namespace Android.Widget
{
	sealed class EditableText : Java.Lang.Object, IEditable
	{
		readonly TextView view;

		public EditableText (TextView view)
		{
			this.view = view;
		}

		public char CharAt (int index) => view.Text [index];
		public int Length () => view.Text.Length;
		public ICharSequence SubSequenceFormatted (int start, int end) => new SpannableString (view.Text.Substring (start, end - start));
		public override string ToString () => view.Text;
		public void Clear () => view.Text = "";
		public IEnumerator<char> GetEnumerator () => view.Text.GetEnumerator ();
		IEnumerator IEnumerable.GetEnumerator () => view.Text.GetEnumerator ();
	}
}

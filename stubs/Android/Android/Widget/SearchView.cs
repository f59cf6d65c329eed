// Stands in for Android.Widget.SearchView of Mono.Android: a search box with its query and hint.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
	[Register ("android/widget/SearchView", DoNotGenerateAcw = true)]
	public class SearchView : LinearLayout
	{
		public SearchView (Context context)
			: base (context)
		{
		}

		public SearchView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		protected SearchView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public string Query { get; private set; } = "";

		public virtual string QueryHint { get; set; }

		public void SetQuery (string query, bool submit)
		{
			var text = query ?? "";
			if (text != Query) {
				Query = text;
				QueryTextChange?.Invoke (this, new QueryTextChangeEventArgs (true, text));
			}
			// This stub submits even an empty query, whereas Android submits only when the trimmed
			// text is not empty.
			if (submit)
				QueryTextSubmit?.Invoke (this, new QueryTextSubmitEventArgs (true, text));
		}

		public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;

		public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

		public class QueryTextChangeEventArgs : EventArgs
		{
			public QueryTextChangeEventArgs (bool handled, string newText)
			{
				Handled = handled;
				NewText = newText;
			}

			public bool Handled { get; set; }
			public string NewText { get; }
		}

		public class QueryTextSubmitEventArgs : EventArgs
		{
			public QueryTextSubmitEventArgs (bool handled, string query)
			{
				Handled = handled;
				Query = query;
			}

			public bool Handled { get; set; }
			public string Query { get; }
		}
	}
}

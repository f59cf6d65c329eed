using System;
using Xamarin.Forms;

namespace Common.Controls
{
	/// <summary>
	/// A list view that can be asked to scroll to a row by its index.
	/// </summary>
	public class CustomListView : ListView
	{
		public event EventHandler<int> ScrollToRowEvent;

		public CustomListView()
		{
		}

		public CustomListView(ListViewCachingStrategy cachingStrategy) : base(cachingStrategy)
		{
		}

		public void ScrollToRow(int itemIndex)
		{
			ScrollToRowEvent?.Invoke(this, itemIndex);
		}
	}
}

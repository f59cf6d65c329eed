/*
 * Defines a CellRenderer subclass for daily log list items that holds private fields for a cell
 * model and its native view.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Common.Controls;
using Common.Droid.Utilities;
using Common.Utilities;
using Field.Controls.Cells;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using A = Android.App;

namespace Field.Droid.CustomRenderers
{
	public class DailyLogListItemCellRenderer : CellRenderer
	{

		private DailyLogListItemCellView cellView;
		private DailyLogListItemCell cell;

		public DailyLogListItemCellRenderer()
		{

		}

    }
}

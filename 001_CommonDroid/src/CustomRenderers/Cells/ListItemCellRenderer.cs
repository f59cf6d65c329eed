/*
 * Xamarin.Forms renderer registered for ListItemCell. It returns a ListItemCellView, updating a
 * recycled one in place when the list offers it. It maps cell property-change names onto the
 * matching refresh methods of that view.
 */
using System.ComponentModel;
using Android.Content;
using Android.Views;
using Android.Widget;
using Common.Controls;
using Common.Droid.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ListView = Android.Widget.ListView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Common.Controls.ListItemCell), typeof(Common.Droid.CustomRenderers.Cells.ListItemCellRenderer))]

namespace Common.Droid.CustomRenderers.Cells
{
    public class ListItemCellRenderer : Xamarin.Forms.Platform.Android.CellRenderer
    {
        private ListItemCellView cellView;

        /// <summary>
        /// Casts the parent to an Android ListView and gives it a selector drawn above the rows, so
        /// touch feedback shows over the cell content.
        /// </summary>
        protected override global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, ViewGroup parent, Context context)
        {
            var listView = (ListView)parent;
            listView.SetSelector(Resource.Drawable.selectable_item_background);
            listView.SetDrawSelectorOnTop(true);

            var cell = (ListItemCell)item;
            Cell = cell;

            // A convertView of another type, or null, yields a new view; a recycled
            // ListItemCellView is refilled from the new cell instead.
            cellView = convertView as ListItemCellView;
            if (cellView == null)
            {
                cellView = new ListItemCellView(context, cell);
            }
            else
            {
                cellView.UpdateUI(cell);
            }

            return cellView;
        }

        /// <summary>
        /// Property names are matched as strings. IsEnabled refreshes every part whose colour or
        /// visibility depends on it, but not the accessory. Unlisted names change nothing, and
        /// cellView is the view last returned by GetCellCore.
        /// </summary>
        protected override void OnCellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnCellPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "Icon":
                case "IconTint":
                    cellView.UpdateIcon();
                    break;
                case "Label":
                case "FontAttribute":
                    cellView.UpdateLabel();
                    break;
                case "VerticalDetail":
                    cellView.UpdateVerticalDetail();
                    break;
                case "HorizontalDetail":
                    cellView.UpdateHorizontalDetail();
                    break;
                case "Accessory":
                    cellView.UpdateAccessory();
                    break;
                case "ShowMoreButton":
                    cellView.UpdateMoreButton();
                    break;
                case "IsEnabled":
                    cellView.UpdateLabel();
                    cellView.UpdateMoreButton();
                    cellView.UpdateVerticalDetail();
                    cellView.UpdateHorizontalDetail();
                    cellView.UpdateIcon();
                    break;
                default:
                    break;
            }

        }
    }
}

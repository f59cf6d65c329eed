/*
 * A list cell that adds a status colour and a status text, paired with a list-item model that
 * supplies them. The cell binds its two new properties to the paths "StatusColor" and "StatusText"
 * on its BindingContext. DailyLogListItem exposes properties with those exact names and raises
 * change notifications, so when one is the cell's context, updates flow into the cell.
 */
using Common.Controls;
using Common.Event;
using Common.Utilities;
using RalsaRo;
using Xamarin.Forms;

namespace Field.Controls.Cells
{
    public class DailyLogListItemCell : ListItemCell
    {
        public static readonly BindableProperty StatusColorProperty =
        BindableProperty.Create(nameof(StatusColor), typeof(Color), typeof(ListItemCell), null, BindingMode.OneWay);
        public Color StatusColor
        {
            get => (Color)GetValue(StatusColorProperty);
            set => SetValue(StatusColorProperty, value);
        }

        public static readonly BindableProperty StatusTextProperty =
        BindableProperty.Create(nameof(StatusText), typeof(string), typeof(ListItemCell), null, BindingMode.OneWay);
        public string StatusText
        {
            get => (string)GetValue(StatusTextProperty);
            set => SetValue(StatusTextProperty, value);
        }

        public DailyLogListItemCell()
        {
            // These path strings must match the property names on DailyLogListItem exactly; if
            // they differ, the binding silently never resolves.
            this.SetBinding(StatusColorProperty, "StatusColor");
            this.SetBinding(StatusTextProperty, "StatusText");
        }
    }

    public class DailyLogListItem : ListItem
    {
        private Color _StatusColor;
        private string _StatusText;
        public Color StatusColor
        {
            get => _StatusColor;
            // Change notification is raised on every set, even when the value is unchanged, so
            // bound cells are refreshed each time.
            set
            {
                _StatusColor = value;
                OnPropertyChanged("StatusColor");
            }
        }
        public string StatusText
        {
            get => _StatusText;
            set
            {
                _StatusText = value;
                OnPropertyChanged("StatusText");
            }
        }
    }
}

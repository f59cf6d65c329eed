/*
 * Shows a list cell with a checked state for a capture recording item, plus the item model that
 * carries a thumbnail. The constructor binds the cell's Checked property to the item's "Checked"
 * value. Each change then reaches OnPropertyChanged. On iOS that handler hides the custom
 * checkmark image and sets the cell's accessory type instead.
 */
using Common.Controls;
using Common.Extensions;
using Field.Views.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptureRecordingListItemCell : ViewCell
    {
        public static readonly BindableProperty CheckedProperty = BindableProperty.Create(propertyName: "Checked", returnType: typeof(bool), declaringType: typeof(CaptureRecordingListItemCell), defaultValue: false, defaultBindingMode: BindingMode.OneWay);

        public bool Checked
        {
            get => (bool)GetValue(CheckedProperty);
            set => SetValue(CheckedProperty, value);
        }

        public CaptureRecordingListItemCell()
        {
            InitializeComponent();

            // With no mode given, the binding uses the property's OneWay default, so the cell
            // reads the item's value but never writes it back.
            this.SetBinding(CheckedProperty, "Checked");
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == "Checked")
            {
                // On other platforms this does nothing, so CheckmarkImage keeps whatever
                // visibility the XAML gives it.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    this.CheckmarkImage.IsVisible = false;
                    this.SetAccessoryType(Checked ? AccessoryType.Checkmark : AccessoryType.None);
                }
            }
        }
    }

    public class CaptureRecordingListItem : ListItem
    {
        private ImageSource _Thumbnail;
        public ImageSource Thumbnail
        {
            get {
                return _Thumbnail;
            }
            set {
                _Thumbnail = value;
                // The notification fires after the field is stored, and even when the new value
                // equals the old one.
                this.OnPropertyChanged("Thumbnail");
            }
        }
    }
}

/*
 * Shows a chat activity status line. StatusText is a bindable property, and each change to it is
 * copied into StatusLabel from OnPropertyChanged rather than through a XAML binding.
 */
using Common.Controls;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChatActivityStatusViewCell : ActivityMessageViewCell
    {
        public static readonly BindableProperty StatusTextProperty = BindableProperty.Create(propertyName: "StatusText", returnType: typeof(string), declaringType: typeof(ChatActivityStatusViewCell), defaultValue: null, defaultBindingMode: BindingMode.OneWay);

        public string StatusText
        {
            get => (string)GetValue(StatusTextProperty);
            set => SetValue(StatusTextProperty, value);
        }

        public ChatActivityStatusViewCell ()
        {
            InitializeComponent ();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The base call comes first, so any handling in ActivityMessageViewCell runs before
            // the label is updated.
            if (propertyName == "StatusText")
            {
                // Until a value is set, StatusText keeps its null default and the label gets null
                // text.
                this.StatusLabel.Text = this.StatusText;
            }
        }
    }
}

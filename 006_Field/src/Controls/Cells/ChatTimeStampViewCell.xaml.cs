/*
 * Shows a timestamp string in a cell derived from ActivityMessageViewCell, copying the bindable
 * Timestamp value into TimestampLabel whenever that property changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Common.Utilities;

using BimServer.Shared.Model;

namespace Field.Controls.Cells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ChatTimeStampViewCell : ActivityMessageViewCell
	{
		/// <summary>
		/// The registered property name comes from nameof(Timestamp), so change notifications
		/// arrive as "Timestamp", the name the check in OnPropertyChanged compares against.
		/// </summary>
		public static readonly BindableProperty TimeStampProperty = BindableProperty.Create(nameof(Timestamp), typeof(string), typeof(ChatTimeStampViewCell), null, BindingMode.OneWay);

		public string Timestamp
		{
			get { return (string)GetValue(TimeStampProperty); }
			set { SetValue(TimeStampProperty, value); }
		}

		public ChatTimeStampViewCell() : base()
		{
            InitializeComponent();
        }

		protected override void OnPropertyChanged(string propertyName = null)
		{
            // The base handler runs first so the inherited cell's own property handling still
            // happens before the label update.
            base.OnPropertyChanged(propertyName);

            if(propertyName == nameof(this.Timestamp))
            {
	            TimestampLabel.Text = Timestamp;
            }
		}
	}
}

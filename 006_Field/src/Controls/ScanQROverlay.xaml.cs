/*
 * Overlay view for a QR scan screen whose private handlers re-raise each user action as a public
 * event, with this view as sender and null arguments, while it tracks a torch flag with a matching
 * icon and shows caller-supplied info text.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Extensions;
using Common.Utilities;

namespace Field.Controls
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class ScanQROverlay : ContentView
	{
        /// <summary>
        /// Starts false and is flipped once per TorchToggle; the torch icon always follows it.
        /// </summary>
        public bool IsFlashOn = false;

        public event EventHandler CancelClicked;
		public event EventHandler TorchClicked;
        public event EventHandler ManualClicked;
        public event EventHandler Tapped;
        
		public ScanQROverlay ()
		{
			InitializeComponent ();
		}

        void Cancel(object sender, EventArgs e) {
            CancelClicked?.Invoke(this, null);
		}

		void TorchToggle(object sender, EventArgs e)
        {
            // Subscribers run before the flip, so during the event they still read the previous
            // IsFlashOn value.
            TorchClicked?.Invoke(this, null);
            IsFlashOn = !IsFlashOn;
            TorchButton.Source = IsFlashOn ? "FlashOn.png" : "FlashOff.png";
        }

        void OnTapped(object sender, EventArgs e) 
        {
            Tapped?.Invoke(this, null);
        }

        void OnManual(object sender, EventArgs eventArgs) 
        {
            ManualClicked?.Invoke(this, null);
        }

        public void SetInfoText(string infoText)
        {
            textLabel.Text = infoText;			
        }

    }
}

/*
 * Serves as the base for site walk popups, holding bindable state for a header, a message, a
 * primary and a cancel button with their labels, commands and visibility, an error icon with its
 * tint, and two busy flags. Each setter stores the value and raises its own change notification,
 * so derived classes change the popup simply by assigning properties. Defaults are an "OK" primary
 * label, a "Cancel" cancel label, an enabled primary button, a visible cancel button and
 * IsBlockingBusy true. Two protected presets switch between a non-blocking "connecting to camera"
 * state and a blank blocking busy state. In the connecting state IsBusy is true and IsBlockingBusy
 * false. In the blank blocking state it is the other way round.
 */
using System.Windows.Input;
using Common.Utilities;
using Common.ViewModels;
using Xamarin.Forms;

namespace Field.ViewModels.Popups
{
    public class SiteWalkPopupViewModelBase: ViewModelBase
    {
        private string _HeaderLabel;
        public string HeaderLabel
        {
            get => _HeaderLabel;
            set
            {
                _HeaderLabel = value;
                OnPropertyChanged(nameof(HeaderLabel));
            }
        }


        private string _Label;
        public string Label
        {
            get => _Label;
            set
            {
                _Label = value;
                OnPropertyChanged(nameof(Label));
            }
        }

        /// <summary>
        /// Localized once when the instance is created; later changes go through the setter.
        /// </summary>
        private string _ButtonLabel = L.T("OK");
        public string ButtonLabel
        {
            get => _ButtonLabel;
            set
            {
                _ButtonLabel = value;
                OnPropertyChanged(nameof(ButtonLabel));
            }
        }


        private bool _ShowButton;
        public bool ShowButton
        {
            get => _ShowButton;
            set
            {
                _ShowButton = value;
                OnPropertyChanged(nameof(ShowButton));
            }
        }


        private bool _ButtonEnabled = true;
        public bool ButtonEnabled
        {
            get => _ButtonEnabled;
            set
            {
                _ButtonEnabled = value;
                OnPropertyChanged(nameof(ButtonEnabled));
            }
        }

        private bool _ShowCancelButton = true;
        public bool ShowCancelButton
        {
            get => _ShowCancelButton;
            set
            {
                _ShowCancelButton = value;
                OnPropertyChanged(nameof(ShowCancelButton));
            }
        }

        private string _CancelButtonLabel = L.T("Cancel");
        public string CancelButtonLabel
        {
            get => _CancelButtonLabel;
            set
            {
                _CancelButtonLabel = value;
                OnPropertyChanged(nameof(CancelButtonLabel));
            }
        }
        
        private bool _ShowErrorIcon;
        public bool ShowErrorIcon
        {
            get => _ShowErrorIcon;
            set
            {
                _ShowErrorIcon = value;
                OnPropertyChanged(nameof(ShowErrorIcon));
            }
        }
        
        private Color _ErrorIconTintColor;
        public Color ErrorIconTintColor
        {
            get => _ErrorIconTintColor;
            set
            {
                _ErrorIconTintColor = value;
                OnPropertyChanged(nameof(ErrorIconTintColor));
            }
        }

        private ICommand _ButtonCommand;
        public ICommand ButtonCommand
        {
            get => _ButtonCommand;
            set
            {
                _ButtonCommand = value;
                OnPropertyChanged(nameof(ButtonCommand));
            }
        }

        private ICommand _CancelCommand;
        public ICommand CancelCommand
        {
            get => _CancelCommand;
            set
            {
                _CancelCommand = value;
                OnPropertyChanged(nameof(CancelCommand));
            }
        }
        
        /// <summary>
        /// Starts true, so a new popup is in the blocking busy state until a preset or derived
        /// class changes it.
        /// </summary>
        private bool _IsBlockingBusy = true;
        public bool IsBlockingBusy
        {
            get => _IsBlockingBusy;
            set
            {
                _IsBlockingBusy = value;
                OnPropertyChanged(nameof(IsBlockingBusy));
            }
        }

        /// <summary>
        /// Sets only busy, cancel and message state; the header, primary button and error icon keep
        /// whatever values they had.
        /// </summary>
        protected void SetConnectingToCamera()
        {
            IsBusy = true;
            ShowCancelButton = true;
            Label = L.T("Connecting to camera...");
            IsBlockingBusy = false;
        }
        
        /// <summary>
        /// Clears both texts and hides every button and the error icon, leaving only the blocking
        /// busy indicator; IsBusy is turned off so the two busy flags are not both on.
        /// </summary>
        protected void SetBlockingBusy()
        {
            HeaderLabel = null;
            Label = null;
            IsBusy = false;
            ShowButton = false;
            ShowCancelButton = false;
            ShowErrorIcon = false;
            IsBlockingBusy = true;
        }
    }
}

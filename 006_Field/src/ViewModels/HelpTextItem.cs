/*
 * Holds a header, a text and an image name for one help entry. Each setter raises a change
 * notification under its own property name, so bound views refresh.
 */
using Common.ViewModels;
using Xamarin.Forms;

namespace Field.ViewModels
{
    public class HelpTextItem : BindableViewModel
    {
        private string _Header;
        public string Header
        {
            get => _Header;
            set
            {
                _Header = value;
                // The notification is raised on every assignment, even when the value has not
                // changed.
                OnPropertyChanged("Header");
            }
        }

        private string _Text;
        public string Text
        {
            get => _Text;
            set
            {
                _Text = value;
                OnPropertyChanged("Text");
            }
        }

        private string _Image;
        public string Image
        {
            get => _Image;
            set
            {
                _Image = value;
                OnPropertyChanged("Image");
            }
        }

        public HelpTextItem()
        {

        }
    }
}

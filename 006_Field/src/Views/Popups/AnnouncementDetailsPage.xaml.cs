/*
 * Shows an announcement in a popup; both public constructors build an
 * AnnouncementDetailsViewModel, from an object or an ID, and hand it to one shared constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Common.Controls;

using Field.Service;
using Field.ViewModels.Popups;


namespace Field.Views.Popups
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnnouncementDetailsPage : ExtendedPopupPage
    {
        #region Magic Stuff

        
        public AnnouncementDetailsPage(APP_Announcement announcement)
            : this(new AnnouncementDetailsViewModel(announcement))
        { 
            
        }

  
        public AnnouncementDetailsPage(int announcementID)
            : this(new AnnouncementDetailsViewModel(announcementID))
        { 
        
        }

        
        AnnouncementDetailsPage(
            AnnouncementDetailsViewModel viewModel
        ) 
        {
            // The context is set before InitializeComponent so XAML bindings find the view model
            // as soon as they are created.
            this.BindingContext = viewModel;
            
            InitializeComponent();

        }

        #endregion  
    }
}

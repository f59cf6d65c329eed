/*
 * Image button for activity chat whose look is defined in compiled XAML, which the constructor
 * loads.
 */
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityChatImageButton : ImageButton
    {
        public ActivityChatImageButton()
        {
            InitializeComponent();
        }
    }
}

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Extensions;
using Common.Utilities;

namespace Field.Controls
{
	/// <summary>
	/// The 'Safety Tip' component displayed on the activity overview screen.
	/// Displays a safety tip next to a hardhat icon
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActivitySafetyTip : ContentView
	{
		public ActivitySafetyTip(string safetyTip)
		{
			InitializeComponent();
			// The text is set once; a different tip needs a new instance.
			SafetyTipLabel.Text = safetyTip;
		}
	}
}

using MR.Gestures;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Common.Extensions;
using Common.Utilities;

namespace Field.Controls
{
	/// <summary>
	/// The 'Roadblock' component displayed on the list of users with their active tasks on the activity overview screen.
	/// Displays a title, comment, warning icon and arrow.
	/// Is clickable with a highlighted effect
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActivityOverviewRoadblockItem : Xamarin.Forms.ContentView
	{
		public string Title
		{
			get => (string) GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}
		public static readonly BindableProperty TitleProperty =
			BindableProperty.Create(
				nameof(Title),
				typeof(string),
				typeof(ActivityOverviewRoadblockItem),
				null,
				BindingMode.TwoWay);

		public string Comment
		{
			get => (string) GetValue(CommentProperty);
			set => SetValue(CommentProperty, value);
		}
		public static readonly BindableProperty CommentProperty =
			BindableProperty.Create(
				nameof(Comment),
				typeof(string),
				typeof(ActivityOverviewRoadblockItem),
				null,
				BindingMode.TwoWay);

		/// <summary>
		/// Raised only by a tap on the main grid, never by a property change.
		/// </summary>
		public event EventHandler ItemSelected;

		public ActivityOverviewRoadblockItem()
		{
			InitializeComponent();
			// The whole grid is the tap target. Taps raise ItemSelected with the tapped view as
			// sender, and the highlight colour is shown over the transparent resting background.
			MainView.AddClickGesture(
				view => ItemSelected?.Invoke(view, EventArgs.Empty),
				null,
				false,
				CalbedexColors.ActivityOverviewRoadblockItemClickHighlight,
				Color.Transparent
			);
		}

		protected override void OnPropertyChanged(string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// Each property change is pushed into its label here rather than through XAML
			// bindings; a new bindable property shown by this control needs its own branch.
			if (propertyName == nameof(Title))
				TitleLabel.Text = Title;
			else if (propertyName == nameof(Comment))
				CommentLabel.Text = Comment;
		}
	}
}

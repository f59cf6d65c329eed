/*
 * A dashboard entry that shows a status label on a coloured, pill-shaped frame. Setting StatusText
 * or StatusColor copies the value into the label and frame defined in the XAML, and the frame's
 * corner radius follows its height.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field
{
	namespace Controls.Dashboard
	{
		[XamlCompilation(XamlCompilationOptions.Compile)]
		public partial class DashboardDailyLogEntryView : Common.Controls.Dashboard.DashboardEntryView
		{
			public static readonly BindableProperty StatusTextProperty = BindableProperty.Create(nameof(StatusText), typeof(string), typeof(Common.Controls.FrameButton), null);

			public string StatusText
			{
				get { return (string)GetValue(StatusTextProperty); }
				set { SetValue(StatusTextProperty, value); }
			}

			public static readonly BindableProperty StatusColorProperty = BindableProperty.Create(
				nameof(StatusColor), typeof(Color), typeof(Common.Controls.FrameButton), Color.Transparent);

			public Color StatusColor
			{
				get { return (Color)GetValue(StatusColorProperty); }
				set { SetValue(StatusColorProperty, value); }
			}
			protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
			{
				base.OnPropertyChanged(propertyName);
				// Values reach the visuals only through this switch, because the XAML elements are
				// assigned here rather than bound; other property names just fall through.
				switch (propertyName)
				{
					case nameof(StatusText):
						StatusLabel.Text = StatusText;
						break;
					case nameof(StatusColor):
						StatusBackgroundFrame.BackgroundColor = StatusColor;
						break;
					default:
						break;
				}
			}

			public DashboardDailyLogEntryView()
			{
				InitializeComponent();
				// Subscribe after InitializeComponent, since StatusBackgroundFrame is only created
				// there.
				StatusBackgroundFrame.SizeChanged += OnSizeChanged;
			}

			void OnSizeChanged(object sender, EventArgs e)
			{
				// Height is -1 or 0 before layout, so this guard skips those. For example, a frame
				// 24 high gets radius 12, which rounds both ends fully.
				if (StatusBackgroundFrame.Height > 0)
				{
					StatusBackgroundFrame.CornerRadius = (float)(StatusBackgroundFrame.Height / 2);
				}
			}

			~DashboardDailyLogEntryView()
			{
				StatusBackgroundFrame.SizeChanged -= OnSizeChanged;
			}
		}
	}
}

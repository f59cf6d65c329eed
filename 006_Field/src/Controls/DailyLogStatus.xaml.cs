/*
 * Shows a daily log status as a colored pill-shaped frame. The two bindable properties are copied
 * into the StatusLabel text and the frame background whenever they change, and the corner radius
 * is recomputed from the height after each resize.
 */
using Common.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DailyLogStatus : Frame
	{
		public static readonly BindableProperty StatusTextProperty = BindableProperty.Create(nameof(StatusText), typeof(string), typeof(Common.Controls.FrameButton), null, BindingMode.OneWay);
		public string StatusText
		{
			get => (string)GetValue(StatusTextProperty);
			set => SetValue(StatusTextProperty, value);
		}

		public static readonly BindableProperty StatusColorProperty = BindableProperty.Create(nameof(StatusColor), typeof(Color), typeof(Common.Controls.FrameButton), Color.Transparent, BindingMode.OneWay);
		public Color StatusColor
		{
			get => (Color)GetValue(StatusColorProperty);
			set => SetValue(StatusColorProperty, value);
		}

		public DailyLogStatus ()
		{
			InitializeComponent();

			SizeChanged += OnSizeChanged;
		}

		/// <summary>
		/// Bindable property changes arrive here by name, so this is where StatusText and
		/// StatusColor reach the visual tree; the base call runs first so the frame's own handling
		/// is kept.
		/// </summary>
		protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);

			switch (propertyName)
			{
				case nameof(StatusText):
					StatusLabel.Text = StatusText;
					break;
				case nameof(StatusColor):
					BackgroundColor = StatusColor;
					break;
				default:
					break;
			}
		}

		void OnSizeChanged(object sender, EventArgs e)
		{
			// Before layout the height is not positive, so the radius is left unchanged; a height
			// of 40 gives a radius of 20, which rounds both ends fully.
			if (Height <= 0) return;
			CornerRadius = (float)Height / 2;
		}

		~DailyLogStatus()
		{
			SizeChanged -= OnSizeChanged;
		}
	}
}

/*
 * Renders one option of a SegmentedControl as a RadioButton inside a RadioGroup. The constructor
 * chooses the button's content (icon or text), takes its layout weight from GetSegmentViewWeight,
 * and picks a background drawable by the option's position. Toggle allows unchecking when the
 * control is deselectable, and OnMeasure centers icon-only buttons.
 */
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Common.Controls;
using Common.DependencyServices;
using Xamarin.Forms.Platform.Android;
using static Android.Widget.RadioGroup;

namespace Common.Droid.Controls

{
	public sealed class SegmentButton : RadioButton
	{
		readonly SegmentedControl segmentedControl;
		readonly SegmentedControlOption segmentedControlOption;

		public SegmentButton(SegmentedControl control, SegmentedControlOption option, Context context) : base(context)
		{
			segmentedControl = control;
			segmentedControlOption = option;
			// Width 0 with a weight lets the RadioGroup divide its width among the segments in
			// proportion to their weights.
			LayoutParameters = new LayoutParams(0, ViewGroup.LayoutParams.MatchParent, GetSegmentViewWeight(segmentedControl, segmentedControlOption));
			Gravity = GravityFlags.Center;
			// Hides the radio circle so that only the background and the content show.
			SetButtonDrawable(Android.Resource.Color.Transparent);

			if (!string.IsNullOrEmpty(segmentedControlOption.Icon))
			{
				int resId = segmentedControlOption.Icon.GetDrawableByName();
				var icon = ContextCompat.GetDrawable(Context, resId);
				icon.SetBounds(0, 0, icon.IntrinsicWidth, icon.IntrinsicHeight);
				SetCompoundDrawables(icon, null, null, null);
				
				Text = null;
				// With an icon the text is removed, and the accessibility label is the icon name
				// up to its first dot; for example, "camera.png" gives "camera".
				ContentDescription = segmentedControlOption.Icon.Split('.').FirstOrDefault();
			}
			else
			{
				Text = segmentedControlOption.Text;
			}

			var isFirst = segmentedControl.Children.FirstOrDefault() == option;
			var isLast = segmentedControl.Children.LastOrDefault() == option;
			var onlyChild = segmentedControl.Children.Count() == 1;

			// The single-child case is tested first because a lone option is both first and last.
			if (onlyChild)
			{
				SetBackgroundResource(Resource.Drawable.segmented_control_onlychild_background);
			}
			else if (isFirst)
			{
				SetBackgroundResource(Resource.Drawable.segmented_control_first_background);
			}
			else if (isLast)
			{
				SetBackgroundResource(Resource.Drawable.segmented_control_last_background);
			}
			else
			{
				SetBackgroundResource(Resource.Drawable.segmented_control_background);
			}
		}

		public override void Toggle()
		{
			// Without deselection the base RadioButton behavior applies, so tapping a checked
			// segment keeps it checked.
			if (!segmentedControl.IsDeselectable)
			{
				base.Toggle();
				return;
			}

			// When deselectable, tapping the checked segment clears the whole group and leaves no
			// segment selected.
			if (Checked)
			{
				(Parent as RadioGroup)?.ClearCheck();
			}
			else
			{
				Checked = true;
			}
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);

			var width = MeasureSpec.GetSize(widthMeasureSpec);

			var drawable = GetCompoundDrawables().FirstOrDefault();

			// Setting the button to be horizontally centered when only has icon
			if (string.IsNullOrWhiteSpace(Text) && drawable != null)
			{
				// Half the spare width as left padding centers the left compound icon; for
				// example, width 200 and icon width 48 give padding 76.
				var horizontalPadding = (width - drawable.IntrinsicWidth) / 2;
				SetPadding(horizontalPadding, 0, 0, 0);
			}
		}

		// Based on the content size of the label, the weight is calculated to fit all the textes in the control
		public static float GetSegmentViewWeight(SegmentedControl segmentedControl, SegmentedControlOption segmentOption)
		{
			// No need to apportion the width according to the content size
			if (!segmentedControl.ApportionsSegmentWidthsByContent || !string.IsNullOrWhiteSpace(segmentOption.Icon))
			{
				// Equal weights split the width evenly among the segments.
				return 1;
			}
			var fontSize = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Small, typeof(Xamarin.Forms.Label));
			var deviceDimensions = DependencyServiceFactory.AppUtils.GetDeviceDimensions();
			var totalChildrenTextSize = DependencyServiceFactory.AppUtils.MeasureTextSize(string.Join("", segmentedControl.Children.Select(x => x.Text)), fontSize);
			var currentChildTextSize = DependencyServiceFactory.AppUtils.MeasureTextSize(segmentOption.Text, fontSize);
			// The width left over after all labels is divided equally among the segments and added
			// to this label's own width. For example, device width 400, labels totalling 200, 4
			// segments and this label at 80 give (80 + 50) / 400 = 0.325. When every segment is
			// text-only the weights sum to 1; if the labels together are wider than the device,
			// the share is negative.
			var paddingsTotalWidth = deviceDimensions.Width - totalChildrenTextSize.Width;
			var paddingPerChildWidth = paddingsTotalWidth / segmentedControl.Children.Count;
			return (float)((currentChildTextSize.Width + paddingPerChildWidth) / deviceDimensions.Width);
		}
	}
}

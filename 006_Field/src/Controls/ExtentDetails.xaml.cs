/*
 * Shows a summary of one control-plan extent: a title with zone name and total count, three status
 * rows (planned, open, completed) with tinted icons and singular or plural text, and a donut
 * chart. The constructor builds the XAML layout and then fills it through UpdateDetails, which can
 * be called again later to refresh the same instance with new values.
 */
using Common.Extensions;
using Common.Utilities;
using Xamarin.Forms.Xaml;
using Field.Service;
using Xamarin.Forms;

namespace Field.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExtentDetails : Grid
	{
		public ExtentDetails (APP_ControlPlanItemExtent controlPlanItemExtent)
		{
			// This must run first, since UpdateDetails writes to the named elements it creates.
			InitializeComponent ();

			UpdateDetails(controlPlanItemExtent);
		}

		/// <summary>
		/// Each row is shown only when its count is above zero, so calling this again with a
		/// zero count hides that row.
		/// </summary>
		public void UpdateDetails(APP_ControlPlanItemExtent controlPlanItemExtent)
		{
			TitleLabel.Text = $"{controlPlanItemExtent.ZoneName} ({controlPlanItemExtent.TotalCount} {"total".T()})";
			
			// The color text comes from T(), and any "0x" in it becomes "#" before Color.FromHex
			// parses it.
			PlannedIconImage.SetTintColor(Color.FromHex("#grey".T().Replace("0x", "#")));
			OpenIconImage.SetTintColor(Color.FromHex("#checklist open".T().Replace("0x", "#")));
			CompletedIconImage.SetTintColor(Color.FromHex("#checklist closed".T().Replace("0x", "#")));

			PlannedStackLayout.IsVisible = false;
			if (controlPlanItemExtent.PlannedCount > 0)
			{
				PlannedStackLayout.IsVisible = true;

				// A count of 1 uses its own singular key. Any larger count fills "{0}" in the
				// plural key, so 3 gives the plural text with 3 in it.
				PlannedLabel.Text = controlPlanItemExtent.PlannedCount == 1 ? "1 planned".T() : string.Format("{0} planned (plural)".T(), controlPlanItemExtent.PlannedCount);
			}
			OpenStackLayout.IsVisible = false;
			if (controlPlanItemExtent.OpenCount > 0)
			{
				OpenStackLayout.IsVisible = true;

				var openText = controlPlanItemExtent.OpenCount == 1 ? "1 open".T() : string.Format("{0} open (plural)".T(), controlPlanItemExtent.OpenCount);

				OpenLabel.Text = openText;
			}
			CompletedStackLayout.IsVisible = false;
			if (controlPlanItemExtent.ClosedCount > 0)
			{
				CompletedStackLayout.IsVisible = true;

				var completedText = controlPlanItemExtent.ClosedCount == 1 ? "1 completed".T() : string.Format("{0} completed (plural)".T(), controlPlanItemExtent.ClosedCount);

				CompletedLabel.Text = completedText;
			}

			// Out-of-zone extents never show the donut, and like the rows it is hidden again
			// when not needed.
			DonutChart.IsVisible = false;
			if (!controlPlanItemExtent.IsOutOfZone)
			{
				DonutChart.DonutSegments = controlPlanItemExtent.DonutSegments; 
				DonutChart.Percentage = controlPlanItemExtent.PercentageText;
				DonutChart.IsVisible = true;
			}
		}
	}
}

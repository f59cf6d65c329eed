using System;
using System.Threading.Tasks;
using Common.DependencyServices;
using Common.Utilities;

namespace Common.Controls
{
	/// <summary>
	/// The card that asks whether the user enjoys the app. Yes asks the store for a review; No
	/// offers to write to support instead (<see cref="ShowAppReviewMailPopup"/>); closing asks again
	/// later. It shows while the app rater says it is time.
	/// </summary>
	public class AppRaterCardBase : AlertCard
	{
		public override bool ShowAlertCard
		{
			get { return CalbedexUtil.AppRater?.ShouldShowRatingPopup() ?? false; }
		}

		public AppRaterCardBase()
		{
			Title = L.T("Do you enjoy using the app?");
			Message = L.T("Your feedback helps us improve it.");
			NoButton.IsVisible = true;
			IconImage.Source = "Star.png";
			IconImage.IsVisible = true;
		}

		protected override void OnYesClicked()
		{
			base.OnYesClicked();
			CalbedexUtil.AppRater?.SetResponded();
			DependencyServiceFactory.AppUtils?.RequestAppReview();
			UpdateVisibility();
		}

		protected override async void OnNoClicked()
		{
			await ShowAppReviewMailPopup();
		}

		protected override void OnCloseClicked()
		{
			base.OnCloseClicked();
			CalbedexUtil.AppRater?.RemindLater();
			UpdateVisibility();
		}

		/// <summary>
		/// Lets the user write to support instead of rating; the app's card shows its own mail popup.
		/// </summary>
		protected virtual Task ShowAppReviewMailPopup()
		{
			OnCancelled(this, EventArgs.Empty);
			return Task.CompletedTask;
		}

		/// <summary>
		/// The support mail was sent: the user has answered.
		/// </summary>
		protected void OnSent(object sender, EventArgs e)
		{
			CalbedexUtil.AppRater?.SetResponded();
			UpdateVisibility();
		}

		/// <summary>
		/// The support mail was cancelled: ask again later.
		/// </summary>
		protected void OnCancelled(object sender, EventArgs e)
		{
			CalbedexUtil.AppRater?.RemindLater();
			UpdateVisibility();
		}
	}
}

using Field.Caching;
using Field.Resx;
using Field.Service;
using Field.ViewModels.Popups;
using Common.Controls;
using Common.Delegates;
using Common.Extensions;
using Common.Models;
using Common.Services.Popup;
using Common.Utilities;
using Common.ViewModels;
using Common.Views.Popups;
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Device = Xamarin.Forms.Device;

namespace Field.Controls
{
	/// <summary>
	/// Subclass fixing some CalbedexField project-specific things
	/// </summary>
	public class AppRaterCard : AppRaterCardBase
	{
		#region Properties

		/// <summary>
		/// The currently selected project
		/// </summary>
		/// 
		public ProjectItem CurrentProject => UserCache.Instance.ProjectItemCache.CurrentProject;

		/// <summary>
		/// Technically defined in the base class but since we also must consider the project, define it here.
		/// Only show the prompt on the proper platform if the project aligns with the platform and the criteria has been met.
		/// Also for SuperAdmins
		/// </summary>
		/// 
		public override bool ShowAlertCard => (UserData.IsSuperAdmin || CalbedexUtil.OnPlatform(
			CurrentProject?.AppReviewIOSEnabled ?? false,
			CurrentProject?.AppReviewAndroidEnabled ?? false,
			false
		)) && CalbedexUtil.AppRater.ShouldShowRatingPopup();

		#endregion Properties

		#region Overrides

		/// <summary>
		/// Replace this method to get the app review email from the project, if there is one
		/// </summary>
		/// 
		protected override async Task ShowAppReviewMailPopup()
		{
			// The popup is built without any project data, so the review mail does not depend on
			// the current project here.
			var appReviewSupportMail = new AppReviewSupportMailPopupPage(
				new AppReviewSupportMailViewModel());
			appReviewSupportMail.Sent += OnSent;
			appReviewSupportMail.Cancelled += OnCancelled;
			// Sent and Cancelled are attached before the push so that neither event can be raised
			// before a handler exists.
			await Navigation.PushPopupAsyncFixed(appReviewSupportMail);
		}

		#endregion Overrides
	}
}

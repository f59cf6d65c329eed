/*
 * A popup that shows one contact's name, company, invitation status and a tappable email and phone
 * table. Each constructor copies a user record into the properties, then runs InitializeComponent
 * before SetupUI, because SetupUI writes to the XAML-named controls. The back button and a
 * background tap both raise Closed. Tapping the email or phone row hands the value to the
 * platform, and errors are reported rather than thrown.
 */
using System;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Field.Service;
using Common.Extensions;
using Common.Utilities;
using Common.Controls.Form;
using Common.DependencyServices;

using Rg.Plugins.Popup.Pages;
using Common.Controls;

namespace Field.Views.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddressBookUserPage : ExtendedPopupPage
	{
		/// <summary>
		/// Raised only from the back-button and background-tap overrides below.
		/// </summary>
		public event EventHandler Closed;

		public String Name { get; set; }
		public String Company { get; set; }
		public String Email { get; set; }
		public String Phone { get; set; }

		/// <summary>
		/// False shows the "(invited)" status label in SetupUI.
		/// </summary>
		public bool IsConfirmed { get; set; } = false;

		public AddressBookUserPage(APP_AddressBookUser user)
		{
			this.Name = user.Name;
			this.Company = user.Company;
			this.Email = user.Email;
			this.Phone = user.Phone;
			// The address book record's Active flag is read as the confirmation state.
			this.IsConfirmed = user.Active;

			InitializeComponent();

			SetupUI();
		}

		public AddressBookUserPage(APP_ResponsibleDetailsUser user)
		{
			this.Name = user.Name;
			this.Company = user.Company;
			this.Email = user.Email;
			this.Phone = user.Phone;
			this.IsConfirmed = user.IsConfirmed;

			InitializeComponent();

			SetupUI();
		}

		/// <summary>
		/// Called when back button is pressed
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			Closed?.Invoke(this, EventArgs.Empty);

			return base.OnBackButtonPressed();
		}
		/// <summary>
		/// Called when background is clicked
		/// </summary>
		protected override bool OnBackgroundClicked()
		{
			// Unlike the back-button path, this pops the popup explicitly before notifying
			// listeners.
			Navigation.PopPopupAsyncFixed(true);
			Closed?.Invoke(this, EventArgs.Empty);

			return base.OnBackgroundClicked();
		}

		#region Private Methods

		void SetupUI()
		{
			// Set name
			UserName.Text = Name;
			UserCompany.Text = Company;
			Avatar.UserName = Name;

			// Confirmed users leave the status label at its XAML default.
			if (!IsConfirmed)
			{
				UserStatus.IsVisible = true;
				UserStatus.Text = "(" + L.T("invited") + ")";
			}

			// Update table
			UserInfoTable.Items = new List<FormSection>()
			{
				new FormSection() 
				{
					Children = new List<FormEntry>()
					{
						// Email
						new NavigateFormEntry() 
						{
							Label = L.T("Email"),
							Value = Email,
							Clicked = new Action(EmailClicked), 
							CellAccessory = AccessoryType.None
						},

						// Mobile
						new NavigateFormEntry() 
						{
							Label = L.T("Phone"),
							Value = Phone,
							Clicked = new Action(PhoneClicked),
							CellAccessory = AccessoryType.None
						}
					}
				}
			};
		}

		#endregion

		#region Button Clicks
		
		void EmailClicked()
		{
			try
			{
				// A null Email concatenates to a bare "mailto:", since there is no blank check
				// here.
				Device.OpenUri(new Uri("mailto:" + Email));
			}
			catch (Exception ex)
			{
				CrashReporting.ReportError(ex);
			}
		}

		void PhoneClicked()
		{
			try
			{
				// A blank or null number is ignored without any message.
				if (!String.IsNullOrWhiteSpace(Phone))
				{
					DependencyServiceFactory.AppUtils.OpenPhone(Phone);
				}
			}
			catch (Exception ex)
			{
				CrashReporting.ReportError(ex);
			}
		}
		#endregion
	}
}

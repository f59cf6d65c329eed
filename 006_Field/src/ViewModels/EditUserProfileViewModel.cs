/*
 * Backs a settings page where the signed-in user edits a profile fetched from the web service,
 * plus three device-local preferences. SetData loads the profile into Data and reads the
 * notification, album-save and mobile-download flags from local storage, checking the matching
 * permissions. It then announces the bound properties and raises DataLoaded. Most setters write
 * straight into Data and set IsChanged, while the three device flags live in private fields. Save
 * validates the required fields and the phone number, commits Data to the server, and only then
 * writes the device flags to their local stores and starts or stops push notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Caching.Synchronization;
using Common.Controls;
using Common.DependencyServices;
using Common.Utilities;
using Common.ViewModels;
using Field.ModuleFileStore.Caching;
using Field.Models;
using Field.Service;
using Field.Utilities;
using Xamarin.Forms;
using static Common.Utilities.L;
using Field.Services;
using static Common.DependencyServices.PermissionUtil;

namespace Field.ViewModels
{
	internal sealed class EditUserProfileViewModel : ViewModelBase
	{
		/// <summary>
		/// Raised only at the end of a successful SetData; the no-connection and failure paths
		/// return before reaching it.
		/// </summary>
		public EventHandler DataLoaded;
		/// <summary>
		/// Marker placed in the Data slot of the project-language list item. It tells that row
		/// apart from the language rows, which carry their ID in MatchName instead.
		/// </summary>
		public readonly string PROJECTLANG = "useprojectlanguage";

		private bool _AcceptEnabled;
		/// <summary>
		/// Device-local preferences kept outside Data, so CommitUserProfileAsync does not send
		/// them; Save writes them to their own local stores.
		/// </summary>
		private bool _AutoSaveToAlbumEnabled;
		private bool _NotificationsEnabled;
		private bool _MobileDataDownloadEnabled;

		/// <summary>
		/// SetData replaces this object wholesale. The setters below write into whichever instance
		/// is current, so bound views rely on the notifications SetData raises after the swap.
		/// </summary>
		public UserProfileData Data = new UserProfileData();
		/// <summary>
		/// Set by every editing setter, including the device-flag setters that SetData itself uses
		/// during a load; nothing in this class resets it.
		/// </summary>
		public bool IsChanged = false;

		public string FirstName
		{
			get
			{
				return Data.FirstName;
			}
			set
			{
				Data.FirstName = value;
				OnPropertyChanged(nameof(FirstName));
				IsChanged = true;
			}
		}

		public string LastName
		{
			get
			{
				return Data.LastName;
			}
			set
			{
				Data.LastName = value;
				OnPropertyChanged(nameof(LastName));
				IsChanged = true;
			}
		}

		public string Company
		{
			get
			{
				return Data.Company;
			}
			set
			{
				Data.Company = value;
				OnPropertyChanged(nameof(Company));
				IsChanged = true;
			}
		}

		public string Phone
		{
			get
			{
				return Data.Phone;
			}
			set
			{
				Data.Phone = value;
				OnPropertyChanged(nameof(Phone));
				IsChanged = true;
			}
		}

		public bool UseProjectLanguage
		{
			get
			{
				return Data.LanguagePerProject;
			}
			set
			{
				Data.LanguagePerProject = value;
				OnPropertyChanged(nameof(UseProjectLanguage));
				// LanguageName's text depends on this flag, so it is announced as well.
				OnPropertyChanged(nameof(LanguageName));
				IsChanged = true;
			}
		}

		public string LanguageName
		{
			get
			{
				// With UseProjectLanguage on, this yields the formatted project-language text.
				// Otherwise it looks up Data.Language in Data.Languages and yields null when the
				// list is missing or no ID matches.
				return UseProjectLanguage ?
					string.Format(T("Project language ({0})"), ProjectLanguageName) :
					Data.Languages?.FirstOrDefault(l => l.LanguageID == Data.Language)?.LanguageName;
			}
		}

		public string LanguageID
		{
			get
			{
				return Data.Language;
			}
			set
			{
				Data.Language = value;
				OnPropertyChanged(nameof(LanguageID));
				OnPropertyChanged(nameof(LanguageName));
				IsChanged = true;
			}
		}

		public bool AcceptEnabled
		{
			get
			{
				return _AcceptEnabled;
			}
			set
			{
				_AcceptEnabled = value;
				OnPropertyChanged(nameof(AcceptEnabled));
			}
		}

		public bool NewTaskEmail
		{
			get { return Data.NewTaskEmail; }
			set
			{
				Data.NewTaskEmail = value;
				OnPropertyChanged(nameof(NewTaskEmail));
				IsChanged = true;
			}
		}

		public bool DailySummaryEmail
		{
			get { return Data.DailyTaskSummaryEmail; }
			set
			{
				Data.DailyTaskSummaryEmail = value;
				OnPropertyChanged(nameof(DailySummaryEmail));
				IsChanged = true;
			}
		}

		public bool MarketingConsent
		{
			get { return Data.MarketingConsent; }
			set
			{
				Data.MarketingConsent = value;
				// Stores the MarketingConsentBody wording next to the flag, so the committed
				// profile carries the consent text along with the choice.
				Data.MarketingConsentBody = MarketingConsentBody;
				OnPropertyChanged(nameof(MarketingConsent));
				IsChanged = true;
			}
		}

		public string MarketingConsentBody
		{
			get
			{
				return T("I would like emails from Calbedex about the latest developments, industry best practices, upcoming events and invitations to webinars. (You may unsubscribe at any time).");
			}
		}

		public string BoxFilesChangesSummaryEmailLabel
		{
			// Goes through ConvertMailSpanEnumToString, so an enum value outside its four mapped
			// cases makes this getter throw ArgumentOutOfRangeException.
			get { return ConvertMailSpanEnumToString(Data.BoxFileChangesSummaryEmail); }
		}

		public AutoMailMaximumTimeSpanEnum BoxFilesChangesSummaryEmail
		{
			get { return Data.BoxFileChangesSummaryEmail; }
			set
			{
				Data.BoxFileChangesSummaryEmail = value;
				// Announces the label rather than this property, because the label text is derived
				// from the same value.
				OnPropertyChanged(nameof(BoxFilesChangesSummaryEmailLabel));
				IsChanged = true;
			}
		}

		public bool AutoSaveToAlbumEnabled
		{
			get
			{
				return _AutoSaveToAlbumEnabled;
			}
			set
			{
				_AutoSaveToAlbumEnabled = value;
				OnPropertyChanged(nameof(AutoSaveToAlbumEnabled));
				IsChanged = true;
			}
		}

		public bool NotificationsEnabled
		{
			get
			{
				return _NotificationsEnabled;
			}
			set
			{
				_NotificationsEnabled = value;
				OnPropertyChanged(nameof(NotificationsEnabled));
				IsChanged = true;
			}
		}

		public bool MobileDataDownloadEnabled
		{
			get
			{
				return _MobileDataDownloadEnabled;
			}
			set
			{
				_MobileDataDownloadEnabled = value;
				OnPropertyChanged(nameof(MobileDataDownloadEnabled));
				IsChanged = true;
			}
		}

		public string ProjectLanguageName
		{
			get
			{
				// Uses the same lookup as LanguageName, but keyed by Data.ProjectLanguage; it
				// yields null when nothing matches.
				return Data.Languages?.FirstOrDefault(l => l.LanguageID == Data.ProjectLanguage)?.LanguageName;
			}
		}

		public EditUserProfileViewModel()
		{
			PageTitle = T("Settings");
			// Refresh reruns the whole load, which first resets the busy and NoData state.
			RefreshCommand = new ClickCommand(SetData);
			NoDataDetail = T("Please check your internet connection and try again.");
			// SetData is async void, so the constructor returns while loading continues;
			// DataLoaded signals when it completes.
			SetData();
		}

		private async void SetData()
		{
			// Starts pessimistic: NoData stays true and Accept stays disabled unless the load
			// reaches its end.
			NoData = true;
			IsBusy = true;
			AcceptEnabled = false;
			SetStatusChanged();
			// When offline, the page shows the no-connection text without calling the service, and
			// the previous Data is kept.
			if (!AppUtils.IsInternetAvailable)
			{
				NoDataText = T("No connection");
				IsBusy = false;
				SetStatusChanged();
				return;
			}
			try
			{
				Data = (await WS.Field.GetUserProfileAsync()).Value;
				bool notificationsEnabled = FieldPushNotifications.NotificationsEnabled;
				// A stored "on" flag survives only if the permission check returns true; otherwise
				// the toggle shows off.
				if (notificationsEnabled)
				{
					notificationsEnabled = await CheckPermission(Permission.Notifications);
				}
				// These assignments go through the property setters, so they raise change
				// notifications and set IsChanged.
				NotificationsEnabled = notificationsEnabled;
				bool autoSaveToAlbumEnabled = PhotoUtil.AutoSaveToAlbumEnabled;
				if (autoSaveToAlbumEnabled)
				{
					// Android checks the storage permission, and every other platform checks the
					// photo permission.
					autoSaveToAlbumEnabled = await CheckPermission((Device.RuntimePlatform == Device.Android ? Permission.Storage : Permission.Photos));
				}
				AutoSaveToAlbumEnabled = autoSaveToAlbumEnabled;
				MobileDataDownloadEnabled = FileOfflineManager.MobileDataDownloadEnabled;
			}
			catch (Exception)
			{
				// Any failure in the fetch or the permission checks lands here. If the failure
				// came after the fetch, Data may already hold the new profile.
				NoDataText = T("An error occurred");
				IsBusy = false;
				SetStatusChanged();
				return;
			}
			// Data was replaced, so each listed property is announced again and its getter reads
			// from the new instance.
			OnPropertyChanged(nameof(FirstName));
			OnPropertyChanged(nameof(LastName));
			OnPropertyChanged(nameof(Company));
			OnPropertyChanged(nameof(Phone));
			OnPropertyChanged(nameof(LanguageName));
			OnPropertyChanged(nameof(UseProjectLanguage));
			OnPropertyChanged(nameof(NewTaskEmail));
			OnPropertyChanged(nameof(DailySummaryEmail));
			OnPropertyChanged(nameof(MarketingConsent));
			OnPropertyChanged(nameof(BoxFilesChangesSummaryEmailLabel));
			NoData = false;
			IsBusy = false;
			// Accept becomes available only here, after a complete load.
			AcceptEnabled = true;
			SetStatusChanged();
			DataLoaded?.Invoke(this, EventArgs.Empty);
		}

		public List<ListItem> GetLanguageListItems()
		{
			// The first row stands for the project language, and one row per Data.Languages entry
			// follows. At most one row is checked. With UseProjectLanguage false and Data.Language
			// "da", only the row whose LanguageID is "da" is checked; with it true, only the first
			// row is checked.
			List<ListItem> list = new List<ListItem>
			{
				new ListItem
				{
					Name = string.Format(T("Project language ({0})"), ProjectLanguageName),
					Checked = UseProjectLanguage,
					Data = PROJECTLANG
				}
			};
			List<ListItem> languageList = Data.Languages.Select(l => new ListItem
			{
				Name = l.LanguageName,
				Checked = l.LanguageID == Data.Language && !UseProjectLanguage,
				MatchName = l.LanguageID
			}).ToList();
			list.AddRange(languageList);
			return list;
		}

		private async Task SetNotification()
		{
			// Stores the preference before trying to start. A failed start then turns the stored
			// flag off, while this view model's NotificationsEnabled stays true.
			FieldPushNotifications.NotificationsEnabled = NotificationsEnabled;
			if (NotificationsEnabled)
			{
				if (!await FieldPushNotifications.TryStartingNotifications())
				{
					FieldPushNotifications.NotificationsEnabled = false;
				}
			}
			else
			{
				FieldPushNotifications.Stop();
			}
		}

		public async Task<bool> Save()
		{
			// Each check that fails stops the save with its own alert and a false result, before
			// anything is sent.
			if (!AppUtils.IsInternetAvailable)
			{
				await Navigation.DisplayAlert(T("No connection"), T("You must be online to save."), T("OK"));
				return false;
			}
			string missingFields;
			if (!ValidateData(out missingFields))
			{
				await Navigation.DisplayAlert(T("Please fill the required fields"), missingFields, T("OK"));
				return false;
			}
			if (!ValidatePhoneNumber())
			{
				await Navigation.DisplayAlert(T("Phone number is not valid"), null, T("OK"));
				return false;
			}
			try
			{
				// The server commit comes first; the local preferences below are written only
				// after it returns without throwing.
				await WS.Field.CommitUserProfileAsync(Data);
				PhotoUtil.AutoSaveToAlbumEnabled = AutoSaveToAlbumEnabled;
				bool mobileDownloadOriginalValue = FileOfflineManager.MobileDataDownloadEnabled;
				FileOfflineManager.MobileDataDownloadEnabled = MobileDataDownloadEnabled;
				// Starts the offline manager only on an off-to-on change; turning the flag off or
				// leaving it on triggers nothing here.
				if (MobileDataDownloadEnabled && !mobileDownloadOriginalValue)
				{
					FileOfflineManager.Instance.Fire(true);
				}
				await SetNotification();
			}
			catch (Exception)
			{
				// Also reached when a local step after the commit throws, in which case the server
				// already holds the new profile.
				await Navigation.DisplayAlert(T("Error"), T("Could not save data."), T("OK"));
				return false;
			}
			return true;
		}

		private bool ValidateData(out string missingFields)
		{
			List<string> flds = new List<string>();
			// Each value is trimmed first, so whitespace-only input counts as missing.
			if (string.IsNullOrEmpty(Data.FirstName.Trim()))
			{
				flds.Add(T("First name"));
			}
			if (string.IsNullOrEmpty(Data.LastName.Trim()))
			{
				flds.Add(T("Last name"));
			}
			if (string.IsNullOrEmpty(Data.Phone.Trim()))
			{
				flds.Add(T("Phone"));
			}
			if (!flds.Any())
			{
				missingFields = "";
				return true;
			}
			else
			{
				// Lists each missing label on its own line, in the order first name, last name,
				// phone.
				var messageBuilder = new System.Text.StringBuilder();
				flds.ForEach(x => BuildMessage(x, messageBuilder));

				missingFields = messageBuilder.ToString();
				return false;
			}

		}

		private void BuildMessage(string fieldName, System.Text.StringBuilder messageBuilder)
		{
			// The bullet prefix is chosen per platform, and the label follows after one extra
			// space.
			string item = CalbedexUtil.OnPlatform("• ", "\t\t• ", (string)null);
			messageBuilder.AppendLine(item + " " + fieldName);
		}

		public string ConvertMailSpanEnumToString(Field.Service.AutoMailMaximumTimeSpanEnum mailSpan)
		{
			switch (mailSpan)
			{
				case AutoMailMaximumTimeSpanEnum.NoEmail:
					return T("Never");
				case AutoMailMaximumTimeSpanEnum.Maximum3Hours:
					return T("Every 3 hours");
				case AutoMailMaximumTimeSpanEnum.Maximum24Hours:
					return T("Daily");
				case AutoMailMaximumTimeSpanEnum.Maximum168Hours:
					return T("Weekly");
				default:
					throw new ArgumentOutOfRangeException("Unknown type: mailSpan");
			}
		}

		private bool ValidatePhoneNumber()
		{
			// Every non-digit is removed before matching: "+45 12-34" becomes "451234", so the
			// pattern is matched against digits alone.
			string phoneNumber = System.Text.RegularExpressions.Regex.Replace(Data.Phone, @"[^\d]", "");
			// An empty string or a single digit fails, because the pattern needs at least two
			// digits.
			return System.Text.RegularExpressions.Regex.IsMatch(phoneNumber, @"^(?:(?:\+|00)([1-9]\d{0,2})[-\s.]?)?(?:(?:\(\d{1,4}\))|\d{1,4})?[-\s.]?(?:\d{1,4}[-\s.]?){1,8}\d{1,4}$");
		}
	}
}

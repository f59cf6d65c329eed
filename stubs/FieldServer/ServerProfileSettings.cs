// Stands in for the app's servers: the settings a user keeps on their profile (CommitUserProfile) besides name,
// company, phone and language: project language, e-mails, marketing consent.
using Field.Service;

namespace FieldServer
{
	public class ServerProfileSettings
	{
		public bool LanguagePerProject;
		public bool NewTaskEmail = true;
		public bool DailyTaskSummaryEmail;
		public AutoMailMaximumTimeSpanEnum BoxFileChangesSummaryEmail = AutoMailMaximumTimeSpanEnum.Maximum24Hours;
		public bool MarketingConsent;
	}
}

// Stands in for the app's servers: a registration on points of an inspection or test plan
// (CommitControlPlanRegistration), kept as the app sent it; its ID is that of the checklist it is reflected in.
using System;
using Field.Service;

namespace FieldServer
{
	public class ServerControlPlanRegistration
	{
		public int ID;
		public APP_ControlPlan Plan;
		public int Number;
		public APP_PostControlPlanRegistration Post;
		public ProjectMember Author;
		public DateTime Created;
		public DateTime Modified;

		public string Title => Plan.ReflectedChecklistPrefix + "-" + Number;
	}
}

/*
 * Holds a display name and a detail line for one checklist identifier, and renders them as a gray
 * two-line formatted string. From picks where the text comes from by template kind: control plan
 * information, hold-point roles, or the template's own work packages. For the last kind it falls
 * back to the project task configuration.
 */
using System.Linq;
using Common.Utilities;
using Field.Caching;
using Field.CustomRendererClasses;
using Field.Models.Checklist;
using Field.Service;
using Xamarin.Forms;

namespace Field.Utilities
{
    public class ChecklistWorkPackage
    {
        public ChecklistTypeIdentifier Identifier;

        public string Name;
        public string Detail;
        public ChecklistWorkPackage(string name, string detail, ChecklistTypeIdentifier identifier)
        {
            Identifier = identifier;
            Name = name;
            Detail = detail;
        }

        public static ChecklistWorkPackage From(ChecklistTemplate template, ChecklistTypeIdentifier identifier)
        {
            string name = null;
            string detail = null;

            if (template.IsAttachedToControlPlan())
            {
                // A missing control plan item ID is passed as 0.
                var (plan, _, _, item) = ProjectCache.Instance.ControlPlanConfiguration.GetControlPlanInformationFromItem(identifier.ControlPlanItemID ?? default(int));

                name = plan?.Name;
                detail = item?.GetSubjectWithNumber();
            }
			else if (template.IsHoldPointsChecklist)
			{
                name = ProjectCache.Instance.ChecklistConfiguration.HoldPointRoles.FirstOrDefault(r => r.WorkPackageID == identifier.WorkPackageID)?.WorkPackageName;
            }
            else
            {
                var wp = template.WorkPackages.SingleOrDefault(wp => wp.ID == identifier.WorkPackageID);
                var wf = wp?.Workflows?.SingleOrDefault(wf => wf.ID == identifier.WorkFlowID);
                // When an ID is set but is not found among the template's own work packages or
                // workflows, both are looked up again in the project task configuration.
                if ((identifier.WorkPackageID != null && wp == null) || 
                    (identifier.WorkFlowID != null && wf == null))
                {
                    wp = ProjectCache.Instance.TaskConfiguration.GetWorkPackageByID(identifier.WorkPackageID ?? default(int));
                    wf = wp?.Workflows?.SingleOrDefault(wf => wf.ID == identifier.WorkFlowID);
                }
                name = wp?.Name;
                detail = wf?.Name;
            }

            // A workflow whose name resolved empty still gets a translated placeholder, except on
            // hold-point checklists.
            if (identifier.WorkFlowID != null && detail.IsNullOrEmpty() && !template.IsHoldPointsChecklist)
            {
                detail = "Unnamed workflow".T();
            }

            return new ChecklistWorkPackage(name, detail, identifier);
        }

        public FormattedString GetFormattedString()
        {
            // Name and detail share the small label size, with the detail at 85% on its own line.
            // Blank parts are left out, so an instance with no text yields an empty string.
            double fontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            FormattedString s = new FormattedString();
            if (!Name.IsNullOrWhiteSpace())
                s.Spans.Add(new Span { Text = Name, FontSize = fontSize, ForegroundColor = CalbedexColors.Gray });
            if (!Detail.IsNullOrWhiteSpace())
                s.Spans.Add(new Span { Text = "\n" + Detail, FontSize = fontSize * 0.85, ForegroundColor = CalbedexColors.Gray });
            return s;
        }
    }
}

/*
 * Represents one task-type choice in a filter: either a wrapped task template or a marker for the
 * hold point checklist, built only through From or HoldPointChecklist.
 */
using Common.Utilities;
using Field.Service;

namespace Field.Models
{
    public class FilterTaskTemplate
    {
        public APP_TaskTemplate Template { get; private set; }
        public bool IsHoldPointChecklist { get; private set; }

        /// <summary>
        /// The hold point marker has no Template, so its name comes from translation instead.
        /// </summary>
        public string Name => IsHoldPointChecklist ? L.T("Hold point checklist") : Template.Name;

        private FilterTaskTemplate() { }

        public static FilterTaskTemplate HoldPointChecklist => new FilterTaskTemplate { IsHoldPointChecklist = true };

        public static FilterTaskTemplate From(APP_TaskTemplate template)
        {
            if (template == null)
            {
                return null;
            }

            return new FilterTaskTemplate { Template = template };
        }
    }
}

/*
 * Bundles a control plan registration, a task and a planned item, with separate flags marking
 * whether the registration or the task changed.
 */
using Field.Service;

namespace Field.Utilities
{
    public class ControlPlanTaskContainer
    {
        public APP_PostControlPlanRegistration ControlPlanRegistration;
        public APP_PostTask Task;
        public bool IsTaskChanged;
        public bool IsControlPlanRegistrationChanged;
        public PlannedItem PlannedItem;
    }
}

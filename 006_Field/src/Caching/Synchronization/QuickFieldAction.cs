/*
 * Queues a quick field subject change and sends it through a callback-based service call. The
 * outcome is reported only through the failed or succeeded event.
 */
using Common.Caching.Synchronization;
using Field.Service;
using Field.Services;
using Field.Utilities;

namespace Field.Caching.Synchronization
{
    public class QuickFieldAction : SyncAction<ViewQuickField>
    {
        public QuickFieldAction()
        {

        }

        public QuickFieldAction(ViewQuickField quickField)
        {
            Data = quickField;
            ObjectID = quickField.ID;
        }

        public override void Process()
        {
            // Uses the current WS project and sold unit, because this action stores none of its
            // own.
            var service = WS.GetFieldService(Auth, WS.ProjectID, WS.SoldUnitID);

            service.BeginUpdateQuickField2(Data.ID, Data.Subject, (ex, xml) =>
            {
                DispatchProcessFailedEvent(ex);
            },
            (r) =>
            {
				DispatchProcessSucceededEvent();
            });
        }
    }
}

/*
 * Fetches the drawing markups of the selected drawing from the field service into an in-memory
 * list. Only remote loading fills Markups: saving writes nothing, and loading from cache reports
 * success without reading any table.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Field.Service;
using Field.Models;
using Common.Caching;
using RalsaRo.Logging;

namespace Field.Caching
{
    class DrawingMarkupsCache : FieldAsyncProgramCacheBase
    {
        private BimSelection Selection;

        public List<APP_DrawingMarkup> Markups;

        public DrawingMarkupsCache(
            int projectID,
            BimSelection selection,
            ExtendedSQLiteConnection database)
            : base(projectID, database)
        {
            this.Selection = selection;
        }

        protected override async Task LoadRemoteData()
        {
            // For a selection that is not a drawing, Markups is left untouched and keeps whatever
            // value it held before.
            if (!Selection.BimDrawing.IsDrawing) return;

            int drawingID = Selection.Drawing.ID;
            // An ID of zero or below skips the service call entirely.
            if (drawingID > 0)
            {
            	ResponseListAPP_DrawingMarkup markupsResponse = await GetFieldService().GetDrawingMarkupsByDrawingIDAsync(drawingID);
            	this.Markups = markupsResponse.Value;
            }
        }

        protected override Task SaveToCache()
        {
            return Task.CompletedTask;
        }

        protected override Task<bool> LoadFromCache()
        {
			Task<bool> task = Database.Execute(async db => {
                return true;
            });
            return task;
        }
    }
}

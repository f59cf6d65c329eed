/*
 * Photo manager capped at 20 photos. It adds field-specific action sheet items unless
 * IncludeFieldActions is turned off, in which case GetAdditionalActions returns null.
 */
using Common.Models;
using System.Collections.Generic;
using Common.Controls;
using Common.Utilities;
using Field.Models;
using RalsaRo.Extensions;
using Field.Utilities;

namespace Field.Models
{
    public class PhotoManager : PhotoManagerBase
    {
        public bool IncludeFieldActions { get; set; } = true;

        public override int MaxPhotoCount => 20;

        public override List<ActionSheetItem> GetAdditionalActions()
        {
            if (!IncludeFieldActions) return null;

            return FieldUtilities.GetPhotoFormActions();
        }
    }
}

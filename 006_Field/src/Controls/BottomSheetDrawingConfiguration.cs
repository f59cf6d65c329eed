/*
 * Holds settings for a drawing bottom sheet: callout item lists grouped by kind, mode and
 * permission flags, and commands. Callers set the public fields directly, and the class adds only
 * a check of whether the sheet has nothing to show.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Controls;
using Field.Models;
using Field.ViewModels;
using Field.Utilities;
using System.Windows.Input;

namespace Field.Controls
{
    public class BottomSheetDrawingConfiguration : BottomSheetConfiguration
    {
        public BimSelection Selection;
        public Mode Mode;
        public bool IsSoldUnitProject;
        /// <summary>
        /// Any of these lists may be left null, and BottomSheetIsEmpty treats null the same as
        /// empty.
        /// </summary>
        public List<DrawingCalloutItem> RegistrationItems;
        public List<DrawingCalloutItem> ZoneAndRoomItems;
        public List<DrawingLinkDrawingCalloutItem> DrawingLinkItems;
        public List<DrawingCalloutItem> PlannedItems;
        public List<GisDrawingCalloutItem> GisGroupItems;
        public RegistrationMode RegistrationMode;
        public bool Show3DButton;
        public bool CanCreateRegistrations;
        public string PunchlistTaskTemplateName;
        public ICommand Open3DCommand;
        public ICommand SelectLocationCommand;

        /// <summary>
        /// True only if every list is null or empty, the mode is not SelectLocation, and both
        /// CanCreateRegistrations and Show3DButton are false.
        /// </summary>
        public bool BottomSheetIsEmpty => (RegistrationItems == null || !RegistrationItems.Any())
                                          && (ZoneAndRoomItems == null || !ZoneAndRoomItems.Any())
                                          && (DrawingLinkItems == null || !DrawingLinkItems.Any())
                                          && (PlannedItems == null || !PlannedItems.Any())
                                          && (GisGroupItems == null || !GisGroupItems.Any())
                                          && Mode != Mode.SelectLocation
                                          && !CanCreateRegistrations
                                          && !Show3DButton;
    }
}

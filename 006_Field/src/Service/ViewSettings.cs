/*
 * Bundles how one view is set up: its ID, its columns, per-field settings, chart and dashboard
 * settings, and the enums choosing display mode, view type and content type. Each ViewColumn
 * carries its own SortOrder.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewSettings
    {
        public int ViewId { get; set; }
        public List<ViewColumn> ViewColumns { get; set; }
        public List<FieldSetting> FieldSettings { get; set; }
        public ViewChartSettings ChartSettings { get; set; }
        public ViewDisplayModeEnum DisplayMode { get; set; }
        public ViewTypeEnum ViewType { get; set; }
        public ViewContentTypeEnum ViewContentType { get; set; }
        public DashboardSettings DashboardSettings { get; set; }
    }
}

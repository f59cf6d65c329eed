/*
 * Row model for a daily log entry, holding its ID, optional creator role, entry date, and the
 * status colour and text shown beside it.
 */
using System;
using Common.ViewModels;
using Xamarin.Forms;

namespace Field.ViewModels
{
    public class DashboardDailyLogItem : DashboardItem
    {
        public int DailyLogID { get; set; }

        public int? CreatorRoleID { get; set; }

        public DateTime EntryDate { get; set; }

        public Color StatusColor { get; set; }

        public string StatusText { get; set; }
    }
}

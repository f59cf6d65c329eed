/*
 * Groups settings for an external report service: server, database, project and login, plus a
 * report ID, a field name and a report URL each for rooms and for articles. Every value, IDs
 * included, is kept as a string.
 */
using System;
using System.Reflection;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewDRofusSettings
    {
        public string ReportServer { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string ProjectID { get; set; }
        public string Server { get; set; }
        public string Database { get; set; }
        public string RoomReportID { get; set; }
        public string RoomField { get; set; }
        public string ArticleReportID { get; set; }
        public string ArticleField { get; set; }
        public String RoomReportURL { get; set; }
        public String ArticleReportURL { get; set; }
    }
}

/*
 * Reads capture metadata for a site walk from a JSON string, an XML string or a legacy key-value
 * list, and writes it back out as JSON. FromString picks the parser by the first character of the
 * text. Nearly every field is a string kept exactly as read, with no parsing of numbers, flags or
 * dates. Options and State are the exception: they go through TryDeserializeJson, which parses
 * them, repairs some unquoted object text with regexes, or keeps the raw string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Xml.Linq;

namespace MiraTro.Shared
{
    /// <summary>
    /// Contains data of when a sitewalk was captured that can be read upon import 
    /// </summary>
    public class SiteWalkMetadata
    {
        public string FileExtension { get; set; }

        public string FileCreationTime { get; set; }
        
        public string Fps { get; set; }
        
        public string IsStitched { get; set; }
        
        public string Height { get; set; }
        
        public string Width { get; set; }
        
        public string IsProcessedByFFmpeg { get; set; }
        
        public string DurationSeconds { get; set; }
        
        public string RemainingVideoSecondsOnCamera { get; set; }
        
        public string FilesForProcessing { get; set; }
        
        /// <summary>
        /// Options and State hold whatever TryDeserializeJson returned: a Json.NET token, a token
        /// parsed from repaired text, or the original string, which may be null.
        /// </summary>
        public Object Options { get; set; }
        
        public Object State { get; set; }

        public String DeviceOS { get; set; }

        public String AppVersion { get; set; }

        public String Manufacturer { get; set; }

        public String ModelName { get; set; }

        public String SerialNumber { get; set; }

        public String FirmwareVersion { get; set; }

        public string StartLocation { get; set; }

        public string EndLocation { get; set; }

        public string StartWorldLocation { get; set; }

        public string EndWorldLocation { get; set; }
        
        public string SiteID { get; set; }
        
        public string SiteRightsID { get; set; }
        
        public string Frozen { get; set; }
        
        public string DrawingExternalID { get; set; }

        public string LevelExternalID { get; set; }

        public string BuildingBaseID { get; set; }
        
        public string CalbedexUserID { get; set; }
        
        public string DrawingAreaID { get; set; }

        /// <summary>
        /// Uses Json.NET defaults, so every public property is written, nulls included. A token in
        /// Options or State is written as nested JSON, while a fallback string is written as a JSON
        /// string.
        /// </summary>
        public string SerializeToJson() 
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(this);
        }

        public static SiteWalkMetadata FromJson(string jsonString)
        {
            // Only a leading '{' is checked, with no trimming, so text that starts with whitespace
            // is rejected here. Malformed JSON that does start with '{' is not rejected:
            // DeserializeObject throws instead of returning null.
            if (string.IsNullOrEmpty(jsonString) || !jsonString.StartsWith("{"))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<SiteWalkMetadata>(jsonString);
        }

        /// <summary>
        /// Each field comes from the root element's attribute of the same name, and child elements
        /// are ignored. A missing attribute leaves the property null. Malformed XML that starts
        /// with '&lt;' makes XElement.Parse throw.
        /// </summary>
        private static SiteWalkMetadata FromXml(string xmlString)
        {
            if (string.IsNullOrEmpty(xmlString) || !xmlString.StartsWith("<"))
            {
                return null;
            }

            SiteWalkMetadata siteWalkMetadata = new SiteWalkMetadata();
            XElement root = XElement.Parse(xmlString);

            siteWalkMetadata.FileExtension = root.Attribute("FileExtension")?.Value;
            siteWalkMetadata.FileCreationTime = root.Attribute("FileCreationTime")?.Value;
            siteWalkMetadata.Fps = root.Attribute("Fps")?.Value;
            siteWalkMetadata.IsStitched = root.Attribute("IsStitched")?.Value;
            siteWalkMetadata.Height = root.Attribute("Height")?.Value;
            siteWalkMetadata.Width = root.Attribute("Width")?.Value;
            siteWalkMetadata.IsProcessedByFFmpeg = root.Attribute("IsProcessedByFFmpeg")?.Value;
            siteWalkMetadata.DurationSeconds = root.Attribute("DurationSeconds")?.Value;
            siteWalkMetadata.RemainingVideoSecondsOnCamera = root.Attribute("RemainingVideoSecondsOnCamera")?.Value;
            siteWalkMetadata.FilesForProcessing = root.Attribute("FilesForProcessing")?.Value;

            // Only these two attribute values are parsed as JSON. Text that cannot be parsed or
            // repaired is kept as the raw attribute string.
            siteWalkMetadata.Options = TryDeserializeJson(root.Attribute("Options")?.Value);
            siteWalkMetadata.State = TryDeserializeJson(root.Attribute("State")?.Value);
            siteWalkMetadata.DeviceOS = root.Attribute("DeviceOS")?.Value;
            siteWalkMetadata.AppVersion = root.Attribute("AppVersion")?.Value;
            siteWalkMetadata.Manufacturer = root.Attribute("Manufacturer")?.Value;
            siteWalkMetadata.ModelName = root.Attribute("ModelName")?.Value;
            siteWalkMetadata.SerialNumber = root.Attribute("SerialNumber")?.Value;
            siteWalkMetadata.FirmwareVersion = root.Attribute("FirmwareVersion")?.Value;
            siteWalkMetadata.StartLocation = root.Attribute("StartLocation")?.Value;
            siteWalkMetadata.EndLocation = root.Attribute("EndLocation")?.Value;
            siteWalkMetadata.StartWorldLocation = root.Attribute("StartWorldLocation")?.Value;
            siteWalkMetadata.EndWorldLocation = root.Attribute("EndWorldLocation")?.Value;
            siteWalkMetadata.SiteID = root.Attribute("SiteID")?.Value;
            siteWalkMetadata.SiteRightsID = root.Attribute("SiteRightsID")?.Value;
            siteWalkMetadata.Frozen = root.Attribute("Frozen")?.Value;
            siteWalkMetadata.DrawingExternalID = root.Attribute("DrawingExternalID")?.Value;
            siteWalkMetadata.LevelExternalID = root.Attribute("LevelExternalID")?.Value;
            siteWalkMetadata.BuildingBaseID = root.Attribute("BuildingBaseID")?.Value;
            siteWalkMetadata.CalbedexUserID = root.Attribute("CalbedexUserID")?.Value;
            siteWalkMetadata.DrawingAreaID = root.Attribute("DrawingAreaID")?.Value;
            
            return siteWalkMetadata;
        }
        
        [Obsolete("This is used for backwards compatibility for the old app and will be removed in 2 releases")]
        public static SiteWalkMetadata FromKeyValue(List<KeyValuePair<string, string>> keyValuePairs) 
        {
            var siteWalkMetadata = new SiteWalkMetadata();

            var dictionary = keyValuePairs.ToDictionary(pair => pair.Key, pair => pair.Value);

            siteWalkMetadata.FileExtension = dictionary["FileExtension"];
            siteWalkMetadata.FileCreationTime = dictionary["FileCreationTime"];
            siteWalkMetadata.Fps = dictionary["Fps"];
            siteWalkMetadata.IsStitched = dictionary["IsStitched"];
            siteWalkMetadata.Height = dictionary["Height"];
            siteWalkMetadata.Width = dictionary["Width"];
            siteWalkMetadata.IsProcessedByFFmpeg = dictionary["IsProcessedByFFmpeg"];
            siteWalkMetadata.DurationSeconds = dictionary["DurationSeconds"];
            siteWalkMetadata.RemainingVideoSecondsOnCamera = dictionary["RemainingVideoSecondsOnCamera"];
            siteWalkMetadata.FilesForProcessing = dictionary["FilesForProcessing"];
            siteWalkMetadata.Options = TryDeserializeJson(dictionary["Options"]);
            siteWalkMetadata.State = TryDeserializeJson(dictionary["State"]);
            // DeviceOS and AppVersion are the only optional keys outside the location block. When
            // absent they become an empty string, whereas FromXml leaves a missing value null.
            siteWalkMetadata.DeviceOS = dictionary.ContainsKey("DeviceOS")? dictionary["DeviceOS"]:"";
            siteWalkMetadata.AppVersion = dictionary.ContainsKey("AppVersion") ? dictionary["AppVersion"] : "";
            siteWalkMetadata.Manufacturer = dictionary["Manufacturer"];
            siteWalkMetadata.ModelName = dictionary["ModelName"];
            siteWalkMetadata.SerialNumber = dictionary["SerialNumber"];
            siteWalkMetadata.FirmwareVersion = dictionary["FirmwareVersion"];

            // StartLocation gates the whole block. If it is present, all twelve keys from
            // StartLocation to DrawingAreaID must exist or the indexer throws. If it is absent,
            // all twelve properties stay null.
            if (dictionary.ContainsKey("StartLocation")) {
                siteWalkMetadata.StartLocation = dictionary["StartLocation"];
                siteWalkMetadata.EndLocation = dictionary["EndLocation"];
                siteWalkMetadata.StartWorldLocation = dictionary["StartWorldLocation"];
                siteWalkMetadata.EndWorldLocation = dictionary["EndWorldLocation"];
                siteWalkMetadata.SiteID = dictionary["SiteID"];
                siteWalkMetadata.SiteRightsID = dictionary["SiteRightsID"];
                siteWalkMetadata.Frozen = dictionary["Frozen"];
                siteWalkMetadata.DrawingExternalID = dictionary["DrawingExternalID"];
                siteWalkMetadata.LevelExternalID = dictionary["LevelExternalID"];
                siteWalkMetadata.BuildingBaseID = dictionary["BuildingBaseID"];
                siteWalkMetadata.CalbedexUserID = dictionary["CalbedexUserID"];
                siteWalkMetadata.DrawingAreaID = dictionary["DrawingAreaID"];
            }
            return siteWalkMetadata;
        }

        /// <summary>
        /// JSON is tried first. FromJson returns null for text not starting with '{', and FromXml
        /// returns null for text not starting with '&lt;', so the first character alone picks the
        /// parser. Null, empty or any other text yields null. Exceptions thrown inside either
        /// parser are not caught here.
        /// </summary>
        public static SiteWalkMetadata FromString(string metaDataString)
        {
            var siteWalkMetadataJson = SiteWalkMetadata.FromJson(metaDataString);
            if (siteWalkMetadataJson != null)
            {
                return siteWalkMetadataJson; 
            }
            
            var siteWalkMetadataXml = SiteWalkMetadata.FromXml(metaDataString);
            if (siteWalkMetadataXml != null)
            {
                return siteWalkMetadataXml; 
            }

            return null; 
        }

        /// <summary>
        /// Null or empty input is returned unchanged. Otherwise an untyped parse into a Json.NET
        /// token is attempted. On failure, one of three repairs is chosen by the exact leading
        /// text, including the two spaces after the brace. If no prefix matches, the original
        /// string is returned. A repair that fails itself throws out of the catch block.
        /// </summary>
        private static object TryDeserializeJson(string jsonString)
        {
            if (!string.IsNullOrEmpty(jsonString))
            {
                try
                {
                    return JsonConvert.DeserializeObject(jsonString);
                }
                catch
                {
                    // Handles JSON whose quotes were left XML-escaped, for example {
                    // &quot;a&quot;: 1}.
                    if (jsonString.StartsWith("{  &quot;"))
                    {
                        return JsonConvert.DeserializeObject(jsonString.Replace("&quot;", "\""));
                    }

                    if (jsonString.StartsWith("{  options:"))
                    {
                        // Only the inner "options" member is returned, not the wrapping object.
                        return JObject.Parse(AddQuotationsToOptions(jsonString))["options"];
                    }

                    if (jsonString.StartsWith("{_ApiVersion:"))
                    {
                        // The repaired state text is parsed as a whole. After quoting, every value
                        // is a string.
                        return JsonConvert.DeserializeObject(AddQuotationsToState(jsonString));
                    }
                }
            }

            return jsonString; 
        }

        private static string AddQuotationsToOptions(string jsonString)
        {
            // Quotes each key and the value after it; the value is a run without , { [ ] }. For a
            // nested object the value can only be a single space, so the second pass turns ': "
            // "{' back into ': {'. Trace: {  options: {a: 1}} first becomes {  "options": " "{"a":
            // "1"}}, then {  "options": {"a": "1"}}. Numbers end up as strings.
            var keyReplaced = Regex.Replace(
                jsonString,
                @"(?<key>\w+):\s*(?<value>[^,{\[\]}]+)",
                @"""${key}"": ""${value}""");

            var valueReplaced = Regex.Replace(
                keyReplaced,
                @": "" ""(?<bracket>[{\[])",
                @": ${bracket}");

            return valueReplaced;
        }

        private static string AddQuotationsToState(string jsonString)
        {
            // Wraps every run of characters other than , { : [ ] } in quotes, so keys and values
            // alike become strings. For example, {_ApiVersion:2} becomes {"_ApiVersion":"2"}.
            // Spaces inside a run stay inside the quotes, so ": 2" would yield " 2".
            var keyReplaced = Regex.Replace(
                jsonString,
                @"(\w*[^,{\:[\]}]+)",
                @"""$1""");

            return keyReplaced;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace RalsaRo.Util
{
    public class XmlUtilities
    {
        /// <summary>
        /// Entries apply in array order. newLineIdentifier is a const, so using it above its
        /// declaration is fine.
        /// </summary>
        private static readonly KeyValuePair<string, string>[] search2Replacement = new KeyValuePair<string, string>[]{
                                                                                    /*Internal*/ new KeyValuePair<string, string>("\x0b", newLineIdentifier), // 0x0b (\v) is a vertical tabulator (VT)
                                                                                    /*Double decimal*/ new KeyValuePair<string, string>("&#xB;", newLineIdentifier), // 0x0b is a vertical tabulator (VT)
                                                                                    /*Strong double quote*/ new KeyValuePair<string, string>("”", "\""),
                                                                                    /*Strong double quote start*/ new KeyValuePair<string, string>("“", "\""),
                                                                                    /*Device control 4*/ new KeyValuePair<string, string>("\x13", " "), // 0x13 is a device control 4 (DC4)
                                                                                    /* Start of heading character */ new KeyValuePair<string, string>("\x01", ""), // 0x01 is SOH (StartOfHeading)
                                                                                    /* Enquirt */ new KeyValuePair<string, string>("\x05", ""), // 0x05 is enquirt (ENQ)
                                                                                    /* Start of text */ new KeyValuePair<string, string>("\x02", ""), // 0x02 is STX, start of text
                                                                                    /* Bell */ new KeyValuePair<string, string>("\x07", ""), // 0x07 is a bell
                                                                                    /*Null character*/ new KeyValuePair<string, string>("\0", ""),
                                                                                };


        public const string newLineIdentifier = "\r\n";

        /// <summary>
        /// A character XML does not allow, or half of a surrogate pair that stands alone.
        /// </summary>
        private const string InvalidXmlCharactersPattern = @"[^\x09\x0A\x0D\x20-\uD7FF\uE000-\uFFFD\uD800-\uDFFF]|[\uD800-\uDBFF](?![\uDC00-\uDFFF])|(?<![\uD800-\uDBFF])[\uDC00-\uDFFF]";

        /// <summary>
        /// Any table key, including curly quotes, makes this return false even where XML itself
        /// would accept that character. A null value throws.
        /// </summary>
        public static bool IsXmlSafe(string value)
        {
            foreach (var item in search2Replacement)
            {
                if (value.Contains(item.Key))
                {
                    return false;
                }
            }

            return !Regex.IsMatch(value, InvalidXmlCharactersPattern);
        }

        /// <summary>
        /// Remove all invalid characters from a string to make it safe for xml representation
        /// Note: Unless custom custom xml encoding is done, characters that are in the search2Replacement array should be replaced before set in a node since the XML
        /// as default encode characters and break xml validation in cross platforms after localdb is being update to server. If the values are in the XML as CDATA, it
        /// will fix the localdb/server update issue
        /// </summary>

        public static string MakeXmlSafe(string value, string customNewLine = null)
        {
            // Null is returned unchanged.
            if (value == null)
            {
                return value;
            }

            foreach (var item in search2Replacement)
            {
                var replacement = item.Value;
                if (customNewLine != null && replacement == newLineIdentifier)
                {
                    replacement = customNewLine;
                }

                var val = item.Key;
                value = value.Replace(val, replacement);
            }

            // Runs after the table so that vertical tab and DC4 are turned into their replacements
            // instead of being stripped here.
            return Regex.Replace(value, InvalidXmlCharactersPattern, "");
        }

        public static string GetHtmlNewLine()
        {
            return "<br>";
        }

        /// <summary>
        /// SecurityElement.Escape escapes &amp; &lt; &gt; " and '.
        /// </summary>
        public static string EscapeXmlString(string value)
        {
            return SecurityElement.Escape(value);
        }
    }
}

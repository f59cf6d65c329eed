using System;
using System.Collections.Generic;
using System.Linq;
using BimServer.Shared.Lucene;

namespace Common.Caching
{
    /// <summary>
    /// Looks up model elements in a building's element index for display. The site settings
    /// (units, and the parameter that carries an element's BIM id) are shared by all lookups.
    /// </summary>
    public static class LuceneElementBase
    {
        public static bool IsMetric { get; set; } = true;

        /// <summary>
        /// The element parameter holding the element's id in the BIM tool.
        /// </summary>
        public static string BimIDProperty { get; set; }

        static LuceneElement GetElement(string elementsDirName, int elementID)
        {
            LuceneElement element;
            LuceneAccess.GetIndex(elementsDirName).TryGetValue(elementID, out element);
            return element;
        }

        /// <summary>
        /// The element with that ID for display (an empty list if there is none), with its
        /// built-in values when includeNative is set. On a read error, errorHandler gets the
        /// exception and the result is null.
        /// </summary>
        public static List<ViewElementUI> GetBimElementProperties(string elementsDirName, int elementID, Action<Exception> errorHandler, bool includeNative)
        {
            try
            {
                var element = GetElement(elementsDirName, elementID);
                if (element == null)
                {
                    return new List<ViewElementUI>();
                }

                var view = new ViewElementUI
                {
                    ID = element.ElementID,
                    UniqueID = element.UniqueID,
                    Name = element.Name,
                    Properties = element.Properties.Select(p => new ViewElementUI.KeyValue { Key = p.Key, Value = p.Value }).ToList(),
                    NativesProperties = includeNative
                        ? element.NativeProperties.Select(p => new ViewElementUI.KeyValue { Key = p.Key, Value = p.Value }).ToList()
                        : new List<ViewElementUI.KeyValue>()
                };
                return new List<ViewElementUI> { view };
            }
            catch (Exception e)
            {
                errorHandler?.Invoke(e);
                return null;
            }
        }

        /// <summary>
        /// A parameter (or else built-in value) of an element; null when it has none.
        /// </summary>
        public static string GetFieldValue(string elementsDirName, int elementID, string propertyName)
        {
            var element = GetElement(elementsDirName, elementID);
            if (element == null || propertyName == null)
            {
                return null;
            }
            if (element.Properties.TryGetValue(propertyName, out var value) || element.NativeProperties.TryGetValue(propertyName, out value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Where the element sits in the model tree, its name and unique ID; nulls when it is not
        /// found or the index cannot be read (errorHandler gets the exception).
        /// </summary>
        public static (string hierarchy, string name, string uniqueID) GetBimElementName(string elementsDirName, int elementID, Action<Exception> errorHandler)
        {
            try
            {
                var element = GetElement(elementsDirName, elementID);
                return (element?.Hierarchy, element?.Name, element?.UniqueID);
            }
            catch (Exception e)
            {
                errorHandler?.Invoke(e);
                return (null, null, null);
            }
        }
    }
}

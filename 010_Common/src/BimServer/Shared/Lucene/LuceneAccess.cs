using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace BimServer.Shared.Lucene
{
    /// <summary>
    /// Reads a building's element index: the file elements.xml in the elements directory,
    /// downloaded with the 3D model. Its root Elements holds one Element per model element (ID,
    /// UniqueID, Name, Category, Hierarchy, CenterX/Y/Z, SizeX/Y/Z, Rotation) with Property
    /// children (Name, Value, and Native="true" for built-in values). An index is read once per
    /// directory and kept until the file changes.
    /// </summary>
    public static class LuceneAccess
    {
        public const string IndexFileName = "elements.xml";

        static readonly ConcurrentDictionary<string, (DateTime stamp, Dictionary<int, LuceneElement> elements)> s_indexes =
            new ConcurrentDictionary<string, (DateTime, Dictionary<int, LuceneElement>)>();

        /// <summary>
        /// All elements of the index by ID; throws FileNotFoundException when there is no index.
        /// </summary>
        public static Dictionary<int, LuceneElement> GetIndex(string elementsDirName)
        {
            var path = Path.Combine(elementsDirName, IndexFileName);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No element index", path);
            }

            var stamp = File.GetLastWriteTimeUtc(path);
            if (s_indexes.TryGetValue(path, out var cached) && cached.stamp == stamp)
            {
                return cached.elements;
            }

            var elements = new Dictionary<int, LuceneElement>();
            foreach (var xe in XElement.Load(path).Elements("Element"))
            {
                var element = new LuceneElement
                {
                    ElementID = (int)xe.Attribute("ID"),
                    UniqueID = (string)xe.Attribute("UniqueID"),
                    Name = (string)xe.Attribute("Name"),
                    CategoryName = (string)xe.Attribute("Category"),
                    Hierarchy = (string)xe.Attribute("Hierarchy"),
                    CenterX = ReadDouble(xe, "CenterX"),
                    CenterY = ReadDouble(xe, "CenterY"),
                    CenterZ = ReadDouble(xe, "CenterZ"),
                    SizeX = ReadDouble(xe, "SizeX"),
                    SizeY = ReadDouble(xe, "SizeY"),
                    SizeZ = ReadDouble(xe, "SizeZ"),
                    Rotation = ReadDouble(xe, "Rotation")
                };
                foreach (var property in xe.Elements("Property"))
                {
                    var name = (string)property.Attribute("Name");
                    if (name == null)
                    {
                        continue;
                    }
                    var target = (bool?)property.Attribute("Native") == true ? element.NativeProperties : element.Properties;
                    target[name] = (string)property.Attribute("Value") ?? string.Empty;
                }
                elements[element.ElementID] = element;
            }

            s_indexes[path] = (stamp, elements);
            return elements;
        }

        static double ReadDouble(XElement xe, string name)
        {
            var value = (string)xe.Attribute(name);
            return value == null ? 0 : double.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The elements with the given unique IDs, in index order. With a field name, only elements
        /// that have that property are returned; with includeNative that property may also be a
        /// built-in value. Null when the index cannot be read.
        /// </summary>
        public static List<LuceneElement> GetElements(string elementsDirName, IEnumerable<string> uniqueIDs, string field = "", bool includeNative = false)
        {
            try
            {
                var wanted = new HashSet<string>(uniqueIDs ?? Enumerable.Empty<string>());
                return GetIndex(elementsDirName).Values
                    .Where(e => e.UniqueID != null && wanted.Contains(e.UniqueID))
                    .Where(e => string.IsNullOrEmpty(field) || e.Properties.ContainsKey(field) || (includeNative && e.NativeProperties.ContainsKey(field)))
                    .OrderBy(e => e.ElementID)
                    .ToList();
            }
            catch (Exception e) when (e is IOException || e is System.Xml.XmlException || e is FormatException)
            {
                return null;
            }
        }

        /// <summary>
        /// The property fields of the index, parameters and/or built-in values, keyed "P:" or
        /// "N:" and the property name (a parameter and a built-in value may share a name), each
        /// with the distinct values the elements have for it.
        /// </summary>
        public static Dictionary<string, LuceneField> GetAllFieldNames(string elementsDirName, bool includeProperties, bool includeNative)
        {
            var values = new SortedDictionary<string, (string name, SortedSet<string> values)>(StringComparer.Ordinal);
            void Add(string prefix, Dictionary<string, string> properties)
            {
                foreach (var property in properties)
                {
                    var key = prefix + property.Key;
                    if (!values.TryGetValue(key, out var field))
                    {
                        values[key] = field = (property.Key, new SortedSet<string>(StringComparer.Ordinal));
                    }
                    if (property.Value != null)
                    {
                        field.values.Add(property.Value);
                    }
                }
            }
            foreach (var element in GetIndex(elementsDirName).Values)
            {
                if (includeProperties)
                {
                    Add("P:", element.Properties);
                }
                if (includeNative)
                {
                    Add("N:", element.NativeProperties);
                }
            }
            return values.ToDictionary(v => v.Key, v => new LuceneField { Name = v.Value.name, Values = v.Value.values.ToList() });
        }
    }
}

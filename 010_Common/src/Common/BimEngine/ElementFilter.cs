using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using BimServer.Shared.Lucene;
using BIMProxy;
using Common.Models;
using RalsaRo.Geometry2D;

namespace Common.BimEngine
{
    /// <summary>
    /// Decides which elements of the loaded model the 3D viewer shows. A filter is described in
    /// XML: Property (Key, with Value children: the element's parameter or built-in value equals
    /// one of them), Zone (contours in plan, x along X and y along Z, and a height range along Y),
    /// Ids (Values: BIM ids, read from the site's element ID parameter, or unique IDs), and Filter
    /// or And (all children hold) and Or (one child holds). An empty descriptor lets every element
    /// through. An element is shown when it passes the base filter, any one of the chosen saved
    /// filters (if any are chosen) and every property filter, and is not hidden.
    /// </summary>
    public class ElementFilter
    {
        public enum FilterKind
        {
            /// <summary>
            /// Contours in plan with a height range.
            /// </summary>
            FolderZ,

            /// <summary>
            /// Contours in plan at any height.
            /// </summary>
            Folder
        }

        public enum ContourCriteria
        {
            /// <summary>
            /// The element's centre (its anchor) must lie in the zone.
            /// </summary>
            AnchorDefinesLocation,

            /// <summary>
            /// Any part of the element's box must reach into the zone.
            /// </summary>
            BoundsIntersect
        }

        readonly Engine _engine;

        public ElementFilter(Engine engine)
        {
            _engine = engine ?? new Engine();
        }

        public int BaseFilterID { get; private set; }

        public List<int> FilterIDs { get; private set; } = new List<int>();

        public void SetMarked(int elementID)
        {
            _engine.MarkedID = elementID;
        }

        public void AddHidden(int elementID)
        {
            _engine.Hide(elementID);
        }

        /// <summary>
        /// The unique ID of an element of the loaded model; null when unknown.
        /// </summary>
        public string Lookup(int elementID)
        {
            var dir = _engine.Scene?.ElementsDirName;
            if (string.IsNullOrEmpty(dir))
            {
                return null;
            }
            LuceneAccess.GetIndex(dir).TryGetValue(elementID, out var element);
            return element?.UniqueID;
        }

        /// <summary>
        /// Shows the elements passing one saved filter (as base filter) and the extra filters.
        /// </summary>
        public int ApplyFilter(bool reset, int filterID, Loader.LoadedModelData data, string elementIDProperty, List<XElement> filters)
        {
            return ApplyFilters(reset, filterID, new List<int>(), data, elementIDProperty, filters);
        }

        /// <summary>
        /// Shows the elements passing the site's base filter, the given filter descriptor and the
        /// extra filters.
        /// </summary>
        public int ApplyFilter(string elementsDirName, int maxID, string elementIDProperty, ViewElementFilter siteBaseFilter, int? filterID, int? revision, string descriptor, List<XElement> filters)
        {
            var conditions = new List<XElement>();
            AddDescriptor(conditions, siteBaseFilter?.Descriptor);
            AddDescriptor(conditions, descriptor);
            conditions.AddRange(filters ?? new List<XElement>());

            var visible = Evaluate(elementsDirName, conditions, new List<XElement>(), elementIDProperty);
            visible.RemoveWhere(id => id > maxID && maxID > 0);
            BaseFilterID = filterID ?? 0;
            FilterIDs = new List<int>();
            _engine.VisibleIDs = visible;
            return visible.Count;
        }

        /// <summary>
        /// Shows the elements passing the base filter, any of the saved filters and all property
        /// filters; with reset, hidden and marked elements are cleared first. Returns how many are
        /// shown.
        /// </summary>
        public int ApplyFilters(bool reset, int baseFilterID, List<int> filterIDs, Loader.LoadedModelData data, string elementIDProperty, List<XElement> propertyFilterDescriptors)
        {
            if (reset)
            {
                _engine.HiddenIDs.Clear();
                _engine.MarkedID = 0;
            }
            BaseFilterID = baseFilterID;
            FilterIDs = filterIDs?.ToList() ?? new List<int>();

            var visible = GetVisibleElements(baseFilterID, FilterIDs, data, elementIDProperty, propertyFilterDescriptors);
            _engine.VisibleIDs = visible;
            return visible.Count(id => !_engine.HiddenIDs.Contains(id));
        }

        public static int GetVisibleElementCount(int baseFilterID, List<int> filterIDs, Loader.LoadedModelData data, string elementIDProperty, List<XElement> propertyFilterDescriptors)
        {
            return GetVisibleElements(baseFilterID, filterIDs, data, elementIDProperty, propertyFilterDescriptors).Count;
        }

        static HashSet<int> GetVisibleElements(int baseFilterID, List<int> filterIDs, Loader.LoadedModelData data, string elementIDProperty, List<XElement> propertyFilterDescriptors)
        {
            if (data?.ElementsDirName == null)
            {
                return new HashSet<int>();
            }

            var saved = ElementFilterGroup.Flatten(data.FilterGroups).GroupBy(f => f.ID).ToDictionary(g => g.Key, g => g.First().Descriptor);

            var conditions = new List<XElement>();
            string baseDescriptor = null;
            if (baseFilterID > 0 && saved.TryGetValue(baseFilterID, out var found))
            {
                baseDescriptor = found;
            }
            else if (data.SiteBaseFilter != null && (baseFilterID <= 0 || baseFilterID == data.SiteBaseFilter.ID))
            {
                baseDescriptor = data.SiteBaseFilter.Descriptor;
            }
            AddDescriptor(conditions, baseDescriptor);
            conditions.AddRange(propertyFilterDescriptors ?? new List<XElement>());

            var alternatives = new List<XElement>();
            foreach (var id in filterIDs ?? new List<int>())
            {
                if (saved.TryGetValue(id, out var descriptor))
                {
                    alternatives.Add(ParseDescriptor(descriptor) ?? new XElement("And"));
                }
            }

            return Evaluate(data.ElementsDirName, conditions, alternatives, elementIDProperty);
        }

        static HashSet<int> Evaluate(string elementsDirName, List<XElement> conditions, List<XElement> alternatives, string elementIDProperty)
        {
            var result = new HashSet<int>();
            foreach (var element in LuceneAccess.GetIndex(elementsDirName).Values)
            {
                if (conditions.All(c => Matches(c, element, elementIDProperty))
                    && (alternatives.Count == 0 || alternatives.Any(a => Matches(a, element, elementIDProperty))))
                {
                    result.Add(element.ElementID);
                }
            }
            return result;
        }

        static void AddDescriptor(List<XElement> conditions, string descriptor)
        {
            var parsed = ParseDescriptor(descriptor);
            if (parsed != null)
            {
                conditions.Add(parsed);
            }
        }

        static XElement ParseDescriptor(string descriptor)
        {
            return string.IsNullOrWhiteSpace(descriptor) ? null : XElement.Parse(descriptor);
        }

        /// <summary>
        /// Whether an element passes a filter descriptor; an unknown element name throws
        /// NotSupportedException.
        /// </summary>
        public static bool Matches(XElement filter, LuceneElement element, string elementIDProperty)
        {
            switch (filter.Name.LocalName)
            {
                case "Filter":
                case "And":
                    return filter.Elements().All(f => Matches(f, element, elementIDProperty));
                case "Or":
                    return filter.Elements().Any(f => Matches(f, element, elementIDProperty));
                case "Property":
                    return MatchesProperty(filter, element);
                case "Zone":
                    return MatchesZone(filter, element);
                case "Ids":
                    var ids = ((string)filter.Attribute("Values") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    string bimID = null;
                    if (!string.IsNullOrEmpty(elementIDProperty))
                    {
                        element.Properties.TryGetValue(elementIDProperty, out bimID);
                    }
                    return ids.Contains(bimID ?? element.UniqueID);
                default:
                    throw new NotSupportedException("Unknown element filter " + filter.Name.LocalName);
            }
        }

        static bool MatchesProperty(XElement filter, LuceneElement element)
        {
            var key = (string)filter.Attribute("Key") ?? string.Empty;
            if (!element.Properties.TryGetValue(key, out var value) && !element.NativeProperties.TryGetValue(key, out value))
            {
                return false;
            }
            return filter.Elements("Value").Any(v => v.Value == value);
        }

        static bool MatchesZone(XElement filter, LuceneElement element)
        {
            var kind = (FilterKind)Enum.Parse(typeof(FilterKind), (string)filter.Attribute("Kind") ?? nameof(FilterKind.FolderZ));
            var criteria = (ContourCriteria)Enum.Parse(typeof(ContourCriteria), (string)filter.Attribute("Criteria") ?? nameof(ContourCriteria.AnchorDefinesLocation));
            double minY = ReadDouble(filter, "MinY", double.NegativeInfinity);
            double maxY = ReadDouble(filter, "MaxY", double.PositiveInfinity);

            var contours = filter.Elements("Contour")
                .Select(c => c.Elements("Point").Select(p => new Double2(ReadDouble(p, "X", 0), ReadDouble(p, "Y", 0))).ToList())
                .Where(c => c.Count >= 3)
                .ToList();

            if (criteria == ContourCriteria.AnchorDefinesLocation)
            {
                if (kind == FilterKind.FolderZ && (element.CenterY < minY || element.CenterY > maxY))
                {
                    return false;
                }
                var anchor = new Double2(element.CenterX, element.CenterZ);
                return contours.Any(c => new Polygon2D(c).ContainsPoint(anchor));
            }

            if (kind == FilterKind.FolderZ && (element.MaxY < minY || element.MinY > maxY))
            {
                return false;
            }
            var box = new AABS(new Double2(element.CenterX - element.SizeX / 2, element.CenterZ - element.SizeZ / 2),
                new Double2(element.CenterX + element.SizeX / 2, element.CenterZ + element.SizeZ / 2));
            return contours.Any(c =>
            {
                var contourBox = new AABS();
                c.ForEach(contourBox.Update);
                return box.Intersects(contourBox)
                    && (c.Any(box.Contains) || new Polygon2D(c).ContainsPoint(box.Center));
            });
        }

        static double ReadDouble(XElement xe, string name, double fallback)
        {
            var value = (string)xe.Attribute(name);
            return value == null ? fallback : double.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A zone filter: the contours in plan (x along X, y along Z) between heights minY and
        /// maxY.
        /// </summary>
        public static XElement GetFilterDescriptorForZone(IEnumerable<List<Double2>> contours, double minY, double maxY, FilterKind kind, ContourCriteria criteria)
        {
            return new XElement("Zone",
                new XAttribute("Kind", kind),
                new XAttribute("Criteria", criteria),
                new XAttribute("MinY", minY.ToString("R", CultureInfo.InvariantCulture)),
                new XAttribute("MaxY", maxY.ToString("R", CultureInfo.InvariantCulture)),
                (contours ?? Enumerable.Empty<List<Double2>>()).Select(c => new XElement("Contour",
                    c.Select(p => new XElement("Point",
                        new XAttribute("X", p.X.ToString("R", CultureInfo.InvariantCulture)),
                        new XAttribute("Y", p.Y.ToString("R", CultureInfo.InvariantCulture)))))));
        }

        /// <summary>
        /// A property filter for each property filter of the user; empty keys are left out.
        /// </summary>
        public static List<XElement> GetFilterDescriptorsForProperties(IEnumerable<Property3DFilter> propertyFilters)
        {
            return (propertyFilters ?? Enumerable.Empty<Property3DFilter>())
                .Where(f => !string.IsNullOrEmpty(f?.PropertyKey))
                .Select(f => new XElement("Property",
                    new XAttribute("Key", f.PropertyKey),
                    f.ValueKeys.Select(v => new XElement("Value", v ?? string.Empty))))
                .ToList();
        }
    }
}

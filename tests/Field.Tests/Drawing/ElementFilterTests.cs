/*
 * Writes a small elements.xml into a fresh temp folder for each test and builds a model over it,
 * with saved filters 7 and 8 in a nested group. The tests then check how ElementFilter counts
 * visible elements. Saved filter IDs add their elements together, while property and zone
 * descriptors narrow the set. The last test applies the filters to an Engine scene and reads back
 * what is shown. Dispose deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using BIMProxy;
using Common.BimEngine;
using Common.Models;
using RalsaRo.Geometry2D;
using Xunit;

namespace Field.Tests.Drawing
{
    public class ElementFilterTests : IDisposable
    {
        /// <summary>
        /// A unique folder for each instance keeps tests from sharing or deleting each other's
        /// files.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "a5-elements-" + Guid.NewGuid().ToString("N"));

        public ElementFilterTests()
        {
            Directory.CreateDirectory(_dir);
            // Element writes one box of size 1 at a centre point, with a Level property and a
            // native Category property.
            XElement Element(int id, string category, double x, double y, double z, string level) =>
                new XElement("Element",
                    new XAttribute("ID", id), new XAttribute("UniqueID", "u" + id), new XAttribute("Name", category + id),
                    new XAttribute("Category", category),
                    new XAttribute("CenterX", x), new XAttribute("CenterY", y), new XAttribute("CenterZ", z),
                    new XAttribute("SizeX", 1), new XAttribute("SizeY", 1), new XAttribute("SizeZ", 1),
                    new XElement("Property", new XAttribute("Name", "Level"), new XAttribute("Value", level)),
                    new XElement("Property", new XAttribute("Name", "Category"), new XAttribute("Value", category), new XAttribute("Native", true)));

            // Walls 1 and 2 are on L1, with wall 2 at x=10; door 3 is on L1 at the same centre as
            // wall 1; wall 4 is on L2 at y=5.
            new XElement("Elements",
                Element(1, "Wall", 0, 1, 0, "L1"),
                Element(2, "Wall", 10, 1, 0, "L1"),
                Element(3, "Door", 0, 1, 0, "L1"),
                Element(4, "Wall", 0, 5, 0, "L2")).Save(Path.Combine(_dir, "elements.xml"));
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// MaxID matches the highest element ID written above.
        /// </summary>
        Loader.LoadedModelData Model() => new Loader.LoadedModelData
        {
            ElementsDirName = _dir,
            MaxID = 4,
            FilterGroups = new List<ElementFilterGroup>
            {
                new ElementFilterGroup
                {
                    Name = "Work package",
                    Children = new List<ElementFilterGroup>
                    {
                        new ElementFilterGroup { Filters = new List<ElementFilter3D>
                        {
                            new ElementFilter3D { Filter = new ViewElementFilter { ID = 7, Descriptor = "<Property Key=\"Category\"><Value>Door</Value></Property>" } },
                            new ElementFilter3D { Filter = new ViewElementFilter { ID = 8, Descriptor = "<Property Key=\"Level\"><Value>L2</Value></Property>" } }
                        } }
                    }
                }
            }
        };

        [Fact]
        public void PropertyFiltersKeepTheElementsWithOneOfTheValues()
        {
            var descriptors = ElementFilter.GetFilterDescriptorsForProperties(new[] { new Property3DFilter("Level", new List<string> { "L1" }) });

            // Elements 1, 2 and 3 are on L1, so 3. With no saved filters chosen, every element is
            // a candidate.
            Assert.Equal(3, ElementFilter.GetVisibleElementCount(0, new List<int>(), Model(), "", descriptors));
        }

        [Fact]
        public void ChosenSavedFiltersAddUpAndPropertyFiltersNarrowThem()
        {
            var descriptors = ElementFilter.GetFilterDescriptorsForProperties(new[] { new Property3DFilter("Category", new List<string> { "Wall" }) });

            // Filter 7 keeps the door, filter 8 the element on L2: two elements together.
            Assert.Equal(2, ElementFilter.GetVisibleElementCount(0, new List<int> { 7, 8 }, Model(), "", new List<XElement>()));
            // Only the wall on L2 is also a wall.
            Assert.Equal(1, ElementFilter.GetVisibleElementCount(0, new List<int> { 7, 8 }, Model(), "", descriptors));
        }

        [Fact]
        public void AZoneKeepsTheElementsAnchoredInsideItsContourAndHeight()
        {
            // The contour is the square from -1 to 1, with heights from 0 to 3. The kind and
            // criteria are passed as given.
            var zone = ElementFilter.GetFilterDescriptorForZone(new[]
            {
                new List<Double2> { new Double2(-1, -1), new Double2(1, -1), new Double2(1, 1), new Double2(-1, 1) }
            }, 0, 3, ElementFilter.FilterKind.FolderZ, ElementFilter.ContourCriteria.AnchorDefinesLocation);

            // Element 2 lies outside the contour, element 4 above the height range.
            Assert.Equal(2, ElementFilter.GetVisibleElementCount(0, new List<int>(), Model(), "", new List<XElement> { zone }));
        }

        [Fact]
        public void AppliedFiltersDecideWhatTheEngineShows()
        {
            var engine = new Engine();
            var filter = new ElementFilter(engine);
            // The scene must be set before filters are applied, so that the engine knows the
            // elements to show or hide.
            engine.SetScene(Model());

            // Filter 7 keeps only the door, so the count is 1 and wall 1 is hidden.
            var count = filter.ApplyFilters(true, 0, new List<int> { 7 }, Model(), "", new List<XElement>());
            // Hiding element 3 afterwards removes the door as well, so nothing checked stays
            // shown.
            filter.AddHidden(3);

            Assert.Equal(1, count);
            Assert.False(engine.IsShown(3));
            Assert.False(engine.IsShown(1));
            // Lookup maps an element ID to its UniqueID.
            Assert.Equal("u3", filter.Lookup(3));
        }
    }
}

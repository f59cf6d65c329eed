/*
 * Tests ElementFilterGroup.Flatten. It walks the groups and their nested children and returns the
 * ViewElementFilters in order, with their fields intact.
 */
using System.Collections.Generic;
using BIMProxy;
using Common.BimEngine;
using Xunit;

namespace Field.Tests.Drawing
{
    public class DrawingHierarchyTests
    {
        [Fact]
        public void FlatteningFilterGroupsVisitsNestedGroupsAndToleratesAFailedLoad()
        {
            var groups = new List<ElementFilterGroup>
            {
                new ElementFilterGroup { Filters = new List<ElementFilter3D> { new ElementFilter3D { Filter = new ViewElementFilter { ID = 1, Revision = 2 } } } },
                new ElementFilterGroup
                {
                    Children = new List<ElementFilterGroup>
                    {
                        new ElementFilterGroup { Filters = new List<ElementFilter3D> { new ElementFilter3D { Filter = new ViewElementFilter { ID = 5 } } } }
                    }
                }
            };

            // The second group has no filters of its own, only a child group, and that child's
            // filter 5 follows filter 1.
            Assert.Equal(new[] { 1, 5 }, ElementFilterGroup.Flatten(groups).ConvertAll(f => f.ID));
            Assert.Equal(2, ElementFilterGroup.Flatten(groups)[0].Revision);
            // A null list gives an empty result rather than an exception.
            Assert.Empty(ElementFilterGroup.Flatten((List<ElementFilterGroup>)null));
        }
    }
}

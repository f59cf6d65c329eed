/*
 * Tests how ChecklistManagerBase decides which checklist items are visible and how it shows a list
 * value. It uses a minimal subclass whose load and save overrides do nothing, so only the template
 * and checklist passed in matter. The template holds a list item "defect", whose child "describe"
 * is conditional on the value "yes", and a dynamic item "rooms", whose child "room" repeats once
 * per instance. The test checks the visible order, a list label, and that visibility follows a
 * later change of value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Models;
using Common.Models.Checklist;
using Xunit;

namespace Field.Tests.Caching
{
    public class ChecklistManagerTests
    {
        /// <summary>
        /// Template and Checklist are set directly, so nothing is ever loaded. SaveRecovery ignores
        /// its arguments.
        /// </summary>
        class Manager : ChecklistManagerBase
        {
            public Manager(ChecklistTemplateBase template, ChecklistBase checklist)
            {
                Template = template;
                Checklist = checklist;
            }

            public override Task LoadChecklistAsync(bool getFromCache) => Task.CompletedTask;
            public override Task LoadTemplateAsync() => Task.CompletedTask;
            public override ChecklistItemBase CreateNewChecklistItem() => new ChecklistItemBase();
            public override void SaveRecovery(BimSelectionBase locationBase, bool savePhotos, bool isCreatedFromPlanned2D3DRegistration = false) { }
        }

        /// <summary>
        /// Each call builds a new tree, so a test can mutate one copy without affecting another.
        /// </summary>
        static ChecklistTemplateBase Template() => new ChecklistTemplateBase
        {
            Items =
            {
                new ChecklistTemplateItemBase
                {
                    Key = "defect", Name = "Defect found", Type = TemplateItemType.Value, ValueType = TemplateValueType.List,
                    ListItems = new List<KeyValue> { new KeyValue { Key = "yes", Value = "Yes" }, new KeyValue { Key = "no", Value = "No" } },
                    Children = { new ChecklistTemplateItemBase { Key = "describe", Name = "Describe it", Type = TemplateItemType.Value, ConditionValues = new List<string> { "yes" } } }
                },
                new ChecklistTemplateItemBase
                {
                    Key = "rooms", Name = "Rooms", Type = TemplateItemType.Value, ValueType = TemplateValueType.Dynamic,
                    Children = { new ChecklistTemplateItemBase { Key = "room", Name = "Room", Type = TemplateItemType.Value } }
                }
            }
        };

        [Fact]
        public void ConditionalItemShowsOnlyForItsValueAndDynamicItemsOncePerCopy()
        {
            // The items are matched to the template by Key. Instance "b" of "room" is marked as a
            // deleted dynamic instance.
            var checklist = new ChecklistBase
            {
                Items =
                {
                    new ChecklistItemBase { Key = "defect", Value = "no" },
                    new ChecklistItemBase { Key = "room", DynamicInstanceID = "a", Value = "Kitchen" },
                    new ChecklistItemBase { Key = "room", DynamicInstanceID = "b", Value = "Bath", IsDeletedDynamicInstance = true },
                    new ChecklistItemBase { Key = "room", DynamicInstanceID = "c", Value = "Hall" }
                }
            };
            var manager = new Manager(Template(), checklist);

            // Keys are concatenated with DynamicInstanceID, so "rooma" is room instance a. Items
            // without an instance get an empty string, as in "defect" and "rooms". Traced: defect
            // ("no" hides describe), the rooms header, then rooma and roomc; b is left out as
            // deleted.
            var keys = manager.GetVisibleItems().Select(x => x.TemplateItem.Key + x.ChecklistItem.DynamicInstanceID).ToList();
            Assert.Equal(new[] { "defect", "rooms", "rooma", "roomc" }, keys);
            // The stored key "no" is expected to show as its ListItems value "No".
            Assert.Equal("No", manager.GetDisplayValue(Template().Items[0], checklist.Items[0]));

            // The value is changed in place. GetVisibleItems is expected to recompute on each call
            // and now include "describe".
            checklist.Items[0].Value = "yes";
            Assert.Contains("describe", manager.GetVisibleItems().Select(x => x.TemplateItem.Key));
        }
    }
}

/*
 * Checks that IndexedObservableList keeps its lookup by ID in step with each way items come and go
 * (Update, Add, setting by index and Clear), and which collection events ObservableList raises for
 * ranges, single refreshes and whole refreshes.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using AlviVik.XAMLUtilities;
using Xunit;

namespace AlviVik.XAMLUtilities.Tests
{
    public class Spell : IDataItem
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }

    public class ListTests
    {
        /// <summary>
        /// Traced: Update creates "fire" and "ice" through the callback. Adding storm with the ID
        /// "fire" removes the old fire, giving ice then fire. Update to fire and wind drops ice,
        /// keeps the storm instance and creates wind. Setting index 0 replaces storm with frost, so
        /// "fire" is gone. After Clear the lookup is empty and a new "wind" gives one item.
        /// </summary>
        [Fact]
        public void AnIndexedListFindsItsItemsByID()
        {
            var spells = new IndexedObservableList<Spell>();

            spells.Update<Spell>(new[] { "fire", "ice" }, (s, id) => { s.ID = id; s.Name = id + " bolt"; });
            Assert.Equal("ice bolt", spells.FindByID("ice").Name);

            var storm = new Spell { ID = "fire", Name = "fire storm" };
            spells.Add(storm);
            Assert.Equal(new[] { "ice", "fire" }, spells.Select(s => s.ID));
            Assert.Same(storm, spells.FindByID("fire"));

            spells.Update<Spell>(new[] { "fire", "wind" }, (s, id) => s.ID = id);
            Assert.Null(spells.FindByID("ice"));
            Assert.Same(storm, spells.FindByID("fire"));
            Assert.NotNull(spells.FindByID("wind"));

            var frost = new Spell { ID = "frost" };
            spells[0] = frost;
            Assert.Null(spells.FindByID("fire"));
            Assert.Same(frost, spells.FindByID("frost"));

            spells.Clear();
            Assert.Null(spells.FindByID("frost"));
            spells.Add(new Spell { ID = "wind" });
            Assert.Single(spells);
        }

        /// <summary>
        /// AddRange raises one Add per item, the second starting at index 1. RefreshItem("b")
        /// raises a Replace at index 1 with the same object as old and new item, RefreshItem("c")
        /// raises nothing because "c" is not in the list, and Refresh raises Reset.
        /// </summary>
        [Fact]
        public void AnObservableListTellsOfRefreshesAndAddedRanges()
        {
            var names = new ObservableList<string>();
            var events = new List<NotifyCollectionChangedEventArgs>();
            names.CollectionChanged += (s, e) => events.Add(e);

            names.AddRange(new[] { "a", "b" });
            names.RefreshItem("b");
            names.RefreshItem("c");
            names.Refresh();

            Assert.Equal(new[] { "a", "b" }, names);
            Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Replace, NotifyCollectionChangedAction.Reset }, events.Select(e => e.Action));
            Assert.Equal(1, events[1].NewStartingIndex);
            Assert.Same(events[2].OldItems[0], events[2].NewItems[0]);
            Assert.Equal(1, events[2].NewStartingIndex);
        }
    }
}

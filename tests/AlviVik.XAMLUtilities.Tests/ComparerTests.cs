/*
 * Checks the comparers. ChainedComparer tries each comparer in turn, PropertyComparer compares
 * items by a named property in a set direction, and the generic PropertyComparer also works as the
 * equality comparer of a HashSet. Monster is a plain object with a string, an int and an optional
 * string to sort by.
 */
using System;
using System.ComponentModel;
using System.Linq;
using AlviVik.XAMLUtilities;
using Xunit;

namespace AlviVik.XAMLUtilities.Tests
{
    public class Monster
    {
        public string Name { get; set; }
        public int Level { get; set; }
        public string Lair { get; set; }
    }

    public class ComparerTests
    {
        /// <summary>
        /// Level descending puts dragon (9) first; orc and goblin tie at 1 and fall through to Name
        /// ascending, giving goblin before orc.
        /// </summary>
        [Fact]
        public void AChainedComparerSortsByEachPropertyInItsDirection()
        {
            var comparer = new ChainedComparer
            {
                Comparers =
                {
                    new PropertyComparer<Monster> { PropertyName = "Level", SortDirection = ListSortDirection.Descending },
                    new PropertyComparer<Monster> { PropertyName = "Name" }
                }
            };
            var monsters = new[] { new Monster { Name = "orc", Level = 1 }, new Monster { Name = "dragon", Level = 9 }, new Monster { Name = "goblin", Level = 1 } };

            Array.Sort(monsters, comparer);

            Assert.Equal(new[] { "dragon", "goblin", "orc" }, monsters.Select(m => m.Name));
        }

        /// <summary>
        /// With ElementType object or left unset, Name is still found on the Monster items. Level 2
        /// against 1 is positive. A null Lair sorts before "cave" in either argument order. A null
        /// PropertyName compares everything equal, and a chain with a null entry then also gives 0.
        /// </summary>
        [Fact]
        public void APropertyComparerFindsThePropertyOnTheItemsAndFollowsANewName()
        {
            var cave = new Monster { Name = "bat", Level = 2, Lair = "cave" };
            var homeless = new Monster { Name = "rat", Level = 1 };
            var comparer = new PropertyComparer { ElementType = typeof(object), PropertyName = "Name" };

            Assert.True(comparer.Compare(cave, homeless) < 0);
            Assert.True(new PropertyComparer { PropertyName = "Name" }.Compare(cave, homeless) < 0);

            comparer.PropertyName = "Level";
            Assert.True(comparer.Compare(cave, homeless) > 0);

            comparer.PropertyName = "Lair";
            Assert.True(comparer.Compare(homeless, cave) < 0);
            Assert.True(comparer.Compare(cave, homeless) > 0);

            comparer.PropertyName = null;
            Assert.Equal(0, comparer.Compare(cave, homeless));
            Assert.Equal(0, new ChainedComparer { Comparers = { null, comparer } }.Compare(cave, homeless));
        }

        /// <summary>
        /// The set hashes and matches both monsters by Lair (one "cave", one null) before any
        /// Compare has been called, so both are kept and the one without a lair is found.
        /// </summary>
        [Fact]
        public void AGenericPropertyComparerHashesByThePropertyBeforeAnyCompare()
        {
            var comparer = new PropertyComparer<Monster> { PropertyName = "Lair" };
            var homeless = new Monster { Name = "rat" };
            var seen = new System.Collections.Generic.HashSet<Monster>(comparer) { new Monster { Name = "bat", Lair = "cave" }, homeless };

            Assert.Contains(homeless, seen);
            Assert.Equal(2, seen.Count);
        }
    }
}

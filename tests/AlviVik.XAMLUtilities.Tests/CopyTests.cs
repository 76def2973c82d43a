/*
 * Covers copying and ordering. ViewModelBase.Clone wraps a copy of its model, and
 * ListHelpers.Clone copies writable properties into a new or a given object. A view model's
 * IComparable places it among empty view models and plain models. Quest is a user data object
 * ordered by Reward, and Scroll mixes settable, computed and indexed properties.
 */
using System;
using AlviVik.XAMLUtilities;
using Xunit;

namespace AlviVik.XAMLUtilities.Tests
{
    public class Adventure : ModelRoot
    {
    }

    public class Quest : BaseUserDataObject<Adventure>, IComparable
    {
        public static PropertyUpdatePropertyData RewardProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Quest), "Reward");
        private int _Reward;
        public int Reward { get { return RewardProperty.GetPropertyValue(this, ref _Reward); } set { RewardProperty.UpdatePropertyValue(this, ref _Reward, value); } }

        public override string DefaultExtension { get { return ".quest"; } }

        /// <summary>
        /// Orders quests by Reward; the view model comparisons below give 0 for equal rewards and a
        /// negative result for 50 against 80, in step with this.
        /// </summary>
        public int CompareTo(object other) { return Reward.CompareTo(((Quest)other).Reward); }
    }

    public class Scroll
    {
        public string Title { get; set; }
        public int Pages { get; set; }
        public string Label { get { return Title + " (" + Pages + ")"; } }
        /// <summary>
        /// An indexer that has a setter; Clone still succeeds on Scroll, so an indexed property
        /// does not stop the copy.
        /// </summary>
        public char this[int i] { get { return Title[i]; } set { } }
    }

    public class CopyTests
    {
        /// <summary>
        /// The clone's model is a new Quest with the same ID, Name and Reward and the same Owner,
        /// but OwningIndexable is not carried over. Equal rewards compare 0; after the clone rises
        /// to 80 the original (50) sorts first, and cloning the copy back into the original brings
        /// over the 80.
        /// </summary>
        [Fact]
        public void AClonedViewModelWrapsACopyOfItsModel()
        {
            var adventure = new Adventure();
            var quest = new Quest { Owner = adventure, ID = "q1", Name = "Tomb", Reward = 50, OwningIndexable = new Quest() };
            var view = new ViewModelBase<Quest>(quest);

            var clone = (ViewModelBase<Quest>)view.Clone();

            Assert.NotSame(quest, clone.Model);
            Assert.Equal(("q1", "Tomb", 50), (clone.Model.ID, clone.Model.Name, clone.Model.Reward));
            Assert.Same(adventure, clone.Model.Owner);
            Assert.Null(clone.Model.OwningIndexable);
            Assert.Equal(0, ((IComparable)view).CompareTo(clone));

            clone.Model.Reward = 80;
            Assert.True(((IComparable)view).CompareTo(clone) < 0);
            ListHelpers.Clone(clone.Model, quest);
            Assert.Equal(80, quest.Reward);
        }

        /// <summary>
        /// Label is computed, so it reads "Fireball (3)" on both copies only because Title and
        /// Pages were copied. Cloning null gives null, a string comes back as the same instance,
        /// and an int comes back with the same value.
        /// </summary>
        [Fact]
        public void CloneKeepsValuesAndCopiesOnlyTheWritableProperties()
        {
            var scroll = new Scroll { Title = "Fireball", Pages = 3 };

            var copy = (Scroll)ListHelpers.Clone(scroll);
            var target = new Scroll();

            Assert.NotSame(scroll, copy);
            Assert.Equal("Fireball (3)", copy.Label);
            Assert.Same(target, ListHelpers.Clone(scroll, target));
            Assert.Equal("Fireball (3)", target.Label);
            Assert.Null(ListHelpers.Clone(null));
            Assert.Same(scroll.Title, ListHelpers.Clone(scroll.Title));
            Assert.Equal(3, ListHelpers.Clone(scroll.Pages));
        }

        /// <summary>
        /// A view model holding a model sorts after an empty one (1, and -1 the other way) and
        /// after a plain model (1); two view models over the same Scroll compare 0.
        /// </summary>
        [Fact]
        public void AViewModelSortsAfterAnEmptyOneAndByHashOverAPlainModel()
        {
            var quest = new Quest();
            var view = new ViewModelBase<Quest>(quest);
            var empty = new ViewModelBase<Quest>();

            Assert.Equal(1, ((IComparable)view).CompareTo(empty));
            Assert.Equal(1, ((IComparable)view).CompareTo(quest));
            Assert.Equal(-1, ((IComparable)empty).CompareTo(view));
            var scroll = new Scroll();
            Assert.Equal(0, ((IComparable)new ViewModelBase<Scroll>(scroll)).CompareTo(new ViewModelBase<Scroll>(scroll)));
        }
    }
}

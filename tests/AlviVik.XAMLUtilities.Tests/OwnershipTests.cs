/*
 * Checks object ownership. A property marked OwnedObject makes its owner the owner of the value
 * put into it and lets go of that value again, while a weak one leaves an existing owner alone.
 * The owner-change hooks run in a set order, and an owner of another type is resolved by climbing
 * the owner chain. Member logs every hook it gets so the order can be asserted.
 */
using System.Collections.Generic;
using AlviVik.XAMLUtilities;
using Xunit;

namespace AlviVik.XAMLUtilities.Tests
{
    /// <summary>
    /// Leader is a strong owned property and Guest a weak one.
    /// </summary>
    public class Party : BaseOwnedObject
    {
        public static PropertyUpdatePropertyData LeaderProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Party), "Leader");
        private Member _Leader;
        [OwnedObject]
        public Member Leader { get { return LeaderProperty.GetPropertyValue(this, ref _Leader); } set { LeaderProperty.UpdatePropertyValue(this, ref _Leader, value); } }

        public static PropertyUpdatePropertyData GuestProperty = PropertyUpdateData.GetPropertyUpdateData(typeof(Party), "Guest");
        private Member _Guest;
        [OwnedObject(Weak = true)]
        public Member Guest { get { return GuestProperty.GetPropertyValue(this, ref _Guest); } set { GuestProperty.UpdatePropertyValue(this, ref _Guest, value); } }
    }

    public class Squad : BaseOwnedObject<Party>
    {
    }

    public class Member : BaseOwnedObject<Party>
    {
        public List<string> Calls = new List<string>();

        /// <summary>
        /// The tests expect this entry ahead of "attach" or "detach" and ahead of "changed", so
        /// this hook runs first on each change of owner.
        /// </summary>
        protected override void OnOwnerChanged(Party oldValue)
        {
            Calls.Add("changed from " + (oldValue == null ? "nothing" : "a party"));
            base.OnOwnerChanged(oldValue);
        }

        protected override void AttachToOwner() { Calls.Add("attach"); }

        protected override void DetachFromOwner(Party oldOwner) { Calls.Add("detach"); }

        protected override void OnOwnerChanged() { Calls.Add("changed"); }
    }

    public class OwnershipTests
    {
        /// <summary>
        /// Assigning the member as Leader makes the party its owner, with no previous owner.
        /// Setting Leader to null clears the owner and logs detach in place of attach.
        /// </summary>
        [Fact]
        public void AnOwnedObjectFollowsItsProperty()
        {
            var party = new Party();
            var member = new Member();

            party.Leader = member;
            Assert.Same(party, member.Owner);
            Assert.Equal(new[] { "changed from nothing", "attach", "changed" }, member.Calls);

            member.Calls.Clear();
            party.Leader = null;
            Assert.Null(member.Owner);
            Assert.Equal(new[] { "changed from a party", "detach", "changed" }, member.Calls);
        }

        /// <summary>
        /// The second party has taken the member, so clearing the first party's Leader leaves the
        /// second party as owner: only the current owner lets go.
        /// </summary>
        [Fact]
        public void ARemovedValueKeepsAnOwnerThatIsNotThisOne()
        {
            var first = new Party();
            var second = new Party();
            var member = new Member();
            first.Leader = member;
            second.Leader = member;
            first.Leader = null;
            Assert.Same(second, member.Owner);
        }

        /// <summary>
        /// The guest property is weak, so the member keeps the party it already had.
        /// </summary>
        [Fact]
        public void AWeakOwnedObjectKeepsItsOwner()
        {
            var first = new Party();
            var member = new Member { Owner = first };
            new Party().Guest = member;
            Assert.Same(first, member.Owner);
        }

        /// <summary>
        /// Member wants a Party owner, so being given holder resolves up the chain holder, squad,
        /// party. GetOwner climbs the same chain to the nearest owner of the type, returns null
        /// when none exists, and with a filter skips owners that fail it, here the only party.
        /// </summary>
        [Fact]
        public void AnOwnerOfAnotherTypeResolvesToTheNearestOfTheType()
        {
            var party = new Party();
            var squad = new Squad { Owner = party };
            var holder = new BaseOwnedObject { Owner = squad };
            var member = new Member();

            ((IOwnedObject)member).Owner = holder;

            Assert.Same(party, member.Owner);
            Assert.Same(squad, holder.GetOwner<Squad>());
            Assert.Same(party, holder.GetOwner<Party>());
            Assert.Null(holder.GetOwner<Member>());
            Assert.Null(holder.GetOwner<Party>(p => p != party));
        }
    }
}

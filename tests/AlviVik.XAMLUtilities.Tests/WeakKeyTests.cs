/*
 * Checks EventKey and WeakReference lifetimes by forcing garbage collection. Helpers marked
 * NoInlining create objects inside their own frames, so once they return nothing on the caller's
 * stack keeps those objects alive. Collect then runs a full collection and finalizer pass, and the
 * tests check which targets survived.
 */
using System;
using System.Runtime.CompilerServices;
using AlviVik.XAMLUtilities;
using Xunit;

namespace AlviVik.XAMLUtilities.Tests
{
    public class WeakKeyTests
    {
        /// <summary>
        /// The listener Spell is created here and not kept anywhere else, so only the key still
        /// refers to it after return.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static EventKey KeyOfALostListener(Spell owner)
        {
            return new EventKey(true, owner, new Spell());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference<Spell> ReferenceToALostSpell()
        {
            return new WeakReference<Spell>(new Spell());
        }

        /// <summary>
        /// The second collection reclaims objects that only became unreachable after their
        /// finalizers ran.
        /// </summary>
        private static void Collect()
        {
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();
        }

        [Fact]
        public void AnEventKeyMatchesOnItsValuesAndDiesWithThem()
        {
            var owner = new Spell();
            // The first argument plays no part in equality or hashing: a key made with false
            // equals one made with true. Each value, and how many values there are, does count.
            var key = new EventKey(true, owner, "Name", true);
            var lost = KeyOfALostListener(owner);

            Assert.Equal(new EventKey(false, owner, "Name", true), key);
            Assert.Equal(new EventKey(false, owner, "Name", true).GetHashCode(), key.GetHashCode());
            Assert.NotEqual(new EventKey(true, new Spell(), "Name", true), key);
            Assert.NotEqual(new EventKey(true, owner, "Name", false), key);
            Assert.NotEqual(new EventKey(true, owner, "Name"), key);

            Collect();

            // GetValue indexes the stored values in order, so 0 is the owner and 2 is the trailing
            // bool.
            Assert.Same(owner, key.GetValue<Spell>(0));
            Assert.True(key.GetValue<bool>(2));
            Assert.True(key.IsAlive);
            Assert.False(lost.IsAlive);
            // Once its target has been collected, GetValueOrNull returns null instead of failing.
            Assert.Null(lost.GetValueOrNull<Spell>(1));
            // Keeps owner reachable until this point, so the collection above cannot take it.
            GC.KeepAlive(owner);
        }

        [Fact]
        public void AWeakReferenceHoldsOnlyAValueTypeTargetAndIsNotWrappedAgain()
        {
            var lost = ReferenceToALostSpell();
            var typed = new WeakReference<int>(7);

            Collect();

            Assert.Null(lost.Target);
            Assert.False(((IWeakReference)lost).IsAlive);
            // A value-type target such as 7 is expected to survive collection.
            Assert.Equal(7, typed.Target);
            // ToWeakReference hands back a value that is already a weak reference as it is, rather
            // than wrapping it again.
            Assert.Same(lost, ((object)lost).ToWeakReference());
        }

        [Fact]
        public void AKeyHoldingAStorageAttributeFindsItsListenerAfterTheAttributeChanges()
        {
            var owner = new Spell();
            var attribute = new AttachedListAttribute();
            var listeners = new System.Collections.Generic.Dictionary<EventKey, int> { { new EventKey(true, attribute, owner), 1 } };

            // Changing the attribute after the key is stored must leave the key's hash and
            // equality unchanged, or the lookup below would miss.
            attribute.Weak = true;

            Assert.True(listeners.ContainsKey(new EventKey(true, attribute, owner)));
        }
    }
}

/*
 * Tests each mage's ability in two- or three-mage Rageborne games. A test charges the mage through
 * AdjustCharges, reaches the point where the ability is offered, uses it and checks the outcome.
 * Answer must be set before UseAbility or RunUntil, because Resolve answers exclusive choices from
 * its queue. A pick can be a controller, the None sentinel, a Type or a predicate. Helpers Prep,
 * Hit and Charge push actions through gc.DoAction or DealDamage and run each one to completion
 * with TestGame.Exhaust.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Engine.Tests
{
    /// <summary>
    /// Each mage's ability: charged in a set-up game, offered at its timing, used, and its result checked.
    /// </summary>
    public class MageAbilityTests
    {
        [Fact]
        public void BramaHealsTheChosenMage()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Brama", "Mist" });
            var brama = Charged(gc, "Brama");
            var mist = Mage(gc, "Mist");
            Hit(gc, brama, 3);
            // Brama drops to 7 and Mist to 5. Only Mist is healed, by 4 to 9, and all charges are
            // spent.
            Hit(gc, mist, 5);
            Answer(gc, mist);
            UseAbility(gc);
            Assert.Equal(7, brama.Life);
            Assert.Equal(9, mist.Life);
            Assert.Equal(0, brama.Charges);
        }

        [Fact]
        public void MistHasAnAllyDrawFour()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Mist", "Brama" });
            var mist = Charged(gc, "Mist");
            var brama = Mage(gc, "Brama");
            int hand = brama.Hand.NumberOfCards;
            UseAbility(gc);
            Assert.Equal(hand + 4, brama.Hand.NumberOfCards);
        }

        [Fact]
        public void JianCastsAnAllysPreppedSpellTwice()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Jian", "Brama" });
            var jian = Charged(gc, "Jian");
            var brama = Mage(gc, "Brama");
            // Jian preps a Spark too, so the assertion shows the ability used Brama's spell and
            // left Jian's prepped.
            Prep(gc, jian, "Spark");
            var spark = Prep(gc, brama, "Spark");
            int life = gc.NemesisController.Life.Value;
            Answer(gc, Casting(spark));
            UseAbility(gc);
            // A drop of 2 means Brama's Spark was cast twice at 1 each before going to the
            // discard.
            Assert.Equal(life - 2, gc.NemesisController.Life);
            Assert.True(spark.OwnerLocationController.IsDiscard);
            Assert.Equal(1, jian.NumberOfPreppedSpells);
        }

        [Fact]
        public void KadirReturnsSpellsAndOpenBreachesHoldTwo()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Kadir", "Brama" });
            var kadir = Charged(gc, "Kadir");
            var blaze = TestGame.GiveCard(gc, kadir, "Blaze");
            TestGame.Exhaust(gc.DiscardCard(kadir, blaze));
            Answer(gc, blaze);
            UseAbility(gc);
            Assert.True(blaze.OwnerLocationController.IsHand);
            var open = kadir.BreachControllers.First(b => b.IsOpen);
            Prep(gc, kadir, "Spark", open);
            // The open breach already holds Spark and is still offered for Blaze, which shows it
            // takes two spells.
            Assert.Contains(TestGame.Offers<PrepSpellActivation>(gc), a => a.SpellToPrep == blaze && a.IsValidBreachPlacement(open));
        }

        [Fact]
        public void KadirMayReturnNoSpell()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Kadir", "Brama" });
            var kadir = Charged(gc, "Kadir");
            var blaze = TestGame.GiveCard(gc, kadir, "Blaze");
            TestGame.Exhaust(gc.DiscardCard(kadir, blaze));
            // None maps to index -1, which declines the selection and leaves Blaze in the discard.
            Answer(gc, None);
            UseAbility(gc);
            Assert.True(blaze.OwnerLocationController.IsDiscard);
        }

        [Fact]
        public void LashShufflesBackAMageTurnOrderCardAndHurtsThatMage()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Lash", "Brama" });
            var brama = Mage(gc, "Brama");
            // Runs to a main phase of Lash's in which the MageTwo turn order card has been played,
            // so there is one to shuffle back.
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Main) && g.MageController?.Identifier == "Lash"
                && g.TurnOrderDiscard.TurnOrderCardControllers.Any(t => t.TurnOrder == TurnOrder.MageTwo));
            var lash = gc.MageController;
            Charge(gc, lash);
            var card = gc.TurnOrderDiscard.TurnOrderCardControllers.First(t => t.TurnOrder == TurnOrder.MageTwo);
            int life = brama.Life.Value;
            Answer(gc, card);
            UseAbility(gc);
            Assert.True(card.OwnerLocationController == gc.TurnOrderDeck);
            // Brama is the mage hurt, by 1, which makes Brama the MageTwo card's mage in this
            // setup.
            Assert.Equal(life - 1, brama.Life);
        }

        [Fact]
        public void MalastarGainsASpellIntoAnAllysOpenBreach()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Malastar", "Brama" });
            var malastar = Charged(gc, "Malastar");
            var breach = Mage(gc, "Brama").BreachControllers.First(b => b.IsOpen);
            Answer(gc, breach);
            UseAbility(gc);
            // Exactly one spell lands in Brama's first open breach, and Malastar pays no aether.
            Assert.Single(breach.PlayerCardControllers, c => c.IsSpell);
            Assert.Equal(0, malastar.AetherTotal);
        }

        [Fact]
        public void XaxosFillsTheAllysChargesAndReordersTheTurnOrderDeck()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Xaxos", "Brama" });
            Charged(gc, "Xaxos");
            var brama = Mage(gc, "Brama");
            var cards = gc.TurnOrderDeck.CardControllers.ToList();
            // The cards are picked in the deck's current order. The final assertion shows that
            // order comes back reversed.
            Answer(gc, cards.ToArray());
            UseAbility(gc);
            Assert.Equal(4, brama.Charges);
            Assert.Equal(cards.AsEnumerable().Reverse(), gc.TurnOrderDeck.CardControllers);
        }

        [Fact]
        public void XaxosSplitsFourChargesWhenAlliesNeedMore()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Xaxos", "Brama", "Mist" });
            Charged(gc, "Xaxos");
            var brama = Mage(gc, "Brama");
            var mist = Mage(gc, "Mist");
            Func<Activation, bool> toMist = a => a is GainChargeActivation g && g.MageToCharge == mist;
            Func<Activation, bool> toBrama = a => a is GainChargeActivation g && g.MageToCharge == brama;
            // Each predicate picks the GainChargeActivation for one mage, so the four charges go
            // one at a time: Mist 3, Brama 1.
            Answer(gc, toMist, toBrama, toMist, toMist);
            UseAbility(gc);
            Assert.Equal(1, brama.Charges);
            Assert.Equal(3, mist.Charges);
        }

        [Fact]
        public void PhaedraxaShieldsGraveholdAndMagesForTheTurnDrawn()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Phaedraxa", "Brama" });
            var phaedraxa = Mage(gc, "Phaedraxa");
            Charge(gc, phaedraxa);
            // The ability is taken when the choice arises, which RunUntil reaches on the way to
            // the next turn's start.
            Answer(gc, typeof(AbilityActivation));
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.StartOfTurn));
            Assert.Equal(0, phaedraxa.Charges);
            TestGame.Exhaust(gc.DealDamage(gc.NemesisController, gc.NemesisController, 5, gc.GraveholdController));
            Hit(gc, phaedraxa, 3);
            // After the shield, 5 damage to Gravehold and 3 to Phaedraxa leave both at full life
            // (30 and 10).
            Assert.Equal(30, gc.GraveholdController.Life);
            Assert.Equal(10, phaedraxa.Life);
        }

        [Fact]
        public void PhaedraxaMayKeepHerCharges()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Phaedraxa", "Brama" });
            var phaedraxa = Mage(gc, "Phaedraxa");
            Charge(gc, phaedraxa);
            // Choosing Continue keeps all 4 charges, so the later 3 damage lands (10 → 7).
            Answer(gc, typeof(ContinueActivation));
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.StartOfTurn));
            Assert.Equal(4, phaedraxa.Charges);
            Hit(gc, phaedraxa, 3);
            Assert.Equal(7, phaedraxa.Life);
        }

        [Fact]
        public void AdelheimCancelsAndDiscardsTheNemesisAttack()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Adelheim", "Brama" }, nemesisCards: new[] { "Devastate" });
            var adelheim = Mage(gc, "Adelheim");
            Charge(gc, adelheim);
            Answer(gc, typeof(AbilityActivation));
            TestGame.RunUntil(gc, g => g.NemesisController.Discard.NumberOfCards > 0);
            // Devastate is cancelled, so Gravehold stays at 30. The 25 in the next test shows the
            // 5 it deals when it resolves.
            Assert.Equal(30, gc.GraveholdController.Life);
            Assert.Equal(0, adelheim.Charges);
        }

        [Fact]
        public void AdelheimMayLetTheAttackResolve()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Adelheim", "Brama" }, nemesisCards: new[] { "Devastate" });
            var adelheim = Mage(gc, "Adelheim");
            Charge(gc, adelheim);
            Answer(gc, typeof(ContinueActivation));
            TestGame.RunUntil(gc, g => g.NemesisController.Discard.NumberOfCards > 0);
            Assert.Equal(25, gc.GraveholdController.Life);
            Assert.Equal(4, adelheim.Charges);
        }

        [Fact]
        public void XaeCastsAPreppedVortexSpellThriceThenDestroysIt()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Xae", "Brama" });
            var xae = Charged(gc, "Xae");
            // The ability is not offered until a vortex spell is prepped.
            Assert.Empty(TestGame.Offers<AbilityActivation>(gc));
            // The last spell in Xae's own card area is taken as the vortex spell and moved to hand
            // so Prep can use it.
            var vortex = xae.MageSpecificLocation.PlayerCardControllers.OfType<SpellPlayerCardController>().Last();
            TestGame.Exhaust(gc.DoAction(gc.MoveCard(xae, vortex, xae.Hand, MoveCardReason.MoveCardToHand)));
            Prep(gc, xae, vortex.Identifier);
            int casts = 0;
            // Only casts of this vortex spell trigger the did-perform callback, so casts counts
            // exactly those.
            gc.OnShouldNotifyDidPerformActionInvoker = a => a is CastSpellAction cast && cast.SpellBeingCast == vortex;
            gc.OnDidPerformActionInvoker = a => { casts++; return Enumerable.Empty<object>().GetEnumerator(); };
            UseAbility(gc);
            Assert.Equal(3, casts);
            // After its third cast the spell is in neither the discard nor a breach.
            Assert.False(vortex.OwnerLocationController.IsDiscard || vortex.OwnerLocationController.IsBreach);
        }

        [Fact]
        public void XaeVortexBreachTakesAFocusPrepAndAddsOneDamage()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Xae", "Brama" });
            var xae = TestGame.RunToMain(gc, "Xae");
            var blaze = TestGame.GiveCard(gc, xae, "Blaze").ToSpell();
            // The first two offered cards are played, before the breach is focused.
            TestGame.Use(TestGame.Offers<PlayCardActivation>(gc).First());
            TestGame.Use(TestGame.Offers<PlayCardActivation>(gc).First());
            var focus = TestGame.Offers<BreachActivation>(gc).Single(b => b.BreachToActivate is VortexBreachController);
            // The vortex breach cannot be opened, so false focuses it instead.
            Assert.False(focus.IsValidOpen());
            focus.GiveInfo(false);
            TestGame.Use(focus);
            var prep = TestGame.Offers<PrepSpellActivation>(gc).Single(a => a.SpellToPrep == blaze);
            prep.GiveInfo(focus.BreachToActivate);
            TestGame.Use(prep);
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == xae);
            int life = gc.NemesisController.Life.Value;
            var cast = TestGame.Offers<CastSpellActivation>(gc).Single(a => a.SpellToCast == blaze);
            cast.GiveInfo(gc.NemesisController);
            TestGame.Use(cast);
            // Blaze's 2 plus the vortex breach's 1 gives 3.
            Assert.Equal(life - 3, gc.NemesisController.Life);
        }

        private static MageController Mage(GameController gc, string id)
        {
            // Single also asserts that exactly one mage has the identifier.
            return gc.MageControllers.Single(m => m.Identifier == id);
        }

        /// <summary>
        /// Runs to the mage's main phase and fills its charges the engine's way.
        /// </summary>
        private static MageController Charged(GameController gc, string id)
        {
            var mage = TestGame.RunToMain(gc, id);
            Charge(gc, mage);
            return mage;
        }

        private static void Charge(GameController gc, MageController mage)
        {
            // Adds exactly AbilityRequiredCharges, which is only full charges when the mage starts
            // at 0.
            TestGame.Exhaust(gc.DoAction(gc.AdjustCharges(mage, mage, mage.AbilityRequiredCharges)));
        }

        private static void Hit(GameController gc, MageController mage, int amount)
        {
            TestGame.Exhaust(gc.DealDamage(gc.NemesisController, gc.NemesisController, amount, mage));
        }

        /// <summary>
        /// Preps a spell from the mage's hand (or the supply) into its first breach that takes it.
        /// </summary>
        private static SpellPlayerCardController Prep(GameController gc, MageController mage, string id, BreachController breach = null)
        {
            // Reuses a matching card from hand. Only when none is there is a new one given, so a
            // starting Spark is prepped rather than an extra copy.
            var spell = (mage.Hand.PlayerCardControllers.FirstOrDefault(c => c.Identifier == id) ?? TestGame.GiveCard(gc, mage, id)).ToSpell();
            // Without a breach argument, the first breach that can legally hold the spell is used.
            breach = breach ?? mage.BreachControllers.First(b => gc.CanSpellBePreppedToBreach(spell, b));
            TestGame.Exhaust(gc.DoAction(gc.PrepSpell(mage, mage, spell, breach)));
            return spell;
        }

        private static Func<Activation, bool> Casting(SpellPlayerCardController spell)
        {
            return a => a is CastSpellActivation cast && cast.SpellToCast == spell;
        }

        private static void UseAbility(GameController gc)
        {
            // Single requires exactly one ability activation on offer.
            TestGame.Use(TestGame.Offers<AbilityActivation>(gc).Single());
        }

        /// <summary>Picked to select nothing in an optional choice.</summary>
        private static readonly object None = new object();

        /// <summary>
        /// Answers the next exclusive choices in order: a controller selects that choice, None selects none,
        /// a Type uses the first usable activation of that type; once the picks run out the first choice is taken.
        /// </summary>
        private static void Answer(GameController gc, params object[] picks)
        {
            var queue = new Queue<object>(picks);
            gc.OnExclusiveActivationInvoker = (activations, group) => Resolve(gc, group, queue);
        }

        private static IEnumerator Resolve(GameController gc, ActivationGroup group, Queue<object> queue)
        {
            while (!group.IsFinished && !gc.IsGameOver)
            {
                var usable = group.Activations.Where(a => a.CanBeUsedByView).ToList();
                if (usable.Count == 0)
                {
                    break;
                }
                // When the queue runs out, pick is null, which takes the first usable activation
                // and the first choice.
                var pick = queue.Count > 0 ? queue.Dequeue() : null;
                // First throws when no usable activation fits a Type or predicate, which fails the
                // test instead of picking something else.
                var activation = pick is Type type ? usable.First(type.IsInstanceOfType)
                    : pick is Func<Activation, bool> match ? usable.First(match) : usable.First();
                if (activation is ISelectionActivation selection)
                {
                    // Choices are read by reflection through a public GetChoices method, because
                    // the selection interface is used here only for GiveInfo.
                    var choices = ((IEnumerable)activation.GetType().GetMethod("GetChoices").Invoke(activation, null)).Cast<object>().ToList();
                    // A controller pick becomes its index in the choices, and IndexOf gives -1 if
                    // it is absent. None gives -1. Any other pick takes index 0, or -1 when the
                    // list is empty.
                    selection.GiveInfo(pick == None ? -1 : pick is BaseController ? choices.IndexOf(pick) : choices.Count > 0 ? 0 : -1);
                }
                else if (activation is SupplyPileActivation pile && pick is LocationController destination)
                {
                    // A LocationController pick tells a purchase where the gained card goes.
                    pile.GiveInfo(destination);
                }
                else if (activation is CastSpellActivation cast && !cast.DelayedTargeting)
                {
                    // Unlike GemRelicTests, a spell with no allowed target throws here instead of
                    // being used untargeted.
                    cast.GiveInfo(cast.FindValidDamageTargets().First(cast.IsTargetAllowed));
                }
                TestGame.Use(activation);
            }
            // There is no earlier yield, so all of this runs when the engine first advances the
            // enumerator.
            yield break;
        }
    }
}

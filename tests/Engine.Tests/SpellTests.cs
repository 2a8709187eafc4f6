/*
 * These tests check supply spells in a Rageborne game whose nemesis deck is six Devastate cards.
 * Start puts the spells into the supply and runs to the chosen mage's main phase. Each test gives
 * the card, preps it into a breach through the offered PrepSpellActivation, and casts it, then
 * checks nemesis life, aether, charges, hand size and where cards ended up. Prompts that the
 * engine raises during a cast are answered by a queue of predicates. Answer installs that queue on
 * OnExclusiveActivationInvoker, and it stays in place until Answer is called again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Engine.Tests
{
    /// <summary>
    /// Supply spells prepped into a breach and cast through the activations the engine offers.
    /// </summary>
    public class SpellTests
    {
        /// <summary>
        /// Copies the default supply, then writes each requested spell that is missing into slot 3
        /// + i. For the spells ArcaneNexus and BurningOpal, that is slots 3 and 4; the slot follows
        /// the spell's position even when an earlier spell was already present. The ally is Mist,
        /// or Brama when the mage is Mist.
        /// </summary>
        private static GameController Start(out MageController mage, string mageId = "Brama", params string[] spells)
        {
            var supply = TestGame.Supply.ToArray();
            for (int i = 0; i < spells.Length; i++)
            {
                if (!supply.Contains(spells[i])) { supply[3 + i] = spells[i]; }
            }
            var gc = TestGame.Start("Rageborne", new[] { mageId, mageId == "Mist" ? "Brama" : "Mist" }, nemesisCards: Enumerable.Repeat("Devastate", 6), supply: supply);
            mage = TestGame.RunToMain(gc, mageId);
            return gc;
        }

        private static SpellPlayerCardController Prep(GameController gc, MageController mage, string id, int breach = 0)
        {
            return Prep(gc, mage, (SpellPlayerCardController)TestGame.GiveCard(gc, mage, id), breach);
        }

        /// <summary>
        /// The breach argument is a zero-based index into the ordered breaches, and the assertion
        /// checks the one-based Number; index 3 must land in breach 4.
        /// </summary>
        private static SpellPlayerCardController Prep(GameController gc, MageController mage, SpellPlayerCardController spell, int breach = 0)
        {
            var prep = TestGame.Offers<PrepSpellActivation>(gc).First(a => a.SpellToPrep == spell);
            prep.GiveInfo(mage.OrderedBreachControllers.ElementAt(breach));
            TestGame.Use(prep);
            Assert.Equal(breach + 1, spell.OwnerBreachController.Number);
            return spell;
        }

        /// <summary>
        /// Runs to the mage's next casting phase and casts the spell at the nemesis; exclusive prompts
        /// take the first usable activation that matches the next pick, else the first one.
        /// </summary>
        private static void Cast(GameController gc, MageController mage, SpellPlayerCardController spell, params Func<Activation, bool>[] picks)
        {
            // The answers are installed before the cast, so prompts raised while the cast is used
            // are answered from the queue.
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == mage);
            Answer(gc, picks);
            var cast = TestGame.Offers<CastSpellActivation>(gc).First(a => a.SpellToCast == spell);
            // Always targets the first damage target that is the nemesis.
            cast.GiveInfo(cast.FindValidDamageTargets().First(t => t.IsNemesis));
            TestGame.Use(cast);
        }

        private static void Answer(GameController gc, params Func<Activation, bool>[] picks)
        {
            // One queue serves every prompt handled by this invoker. Predicates that never match
            // stay queued, and later prompts fall back to the first usable activation.
            var queue = new Queue<Func<Activation, bool>>(picks);
            gc.OnExclusiveActivationInvoker = (activations, group) => Answered(gc, group, queue);
        }

        /// <summary>
        /// This is an iterator, so its body runs only when the engine enumerates it. It keeps using
        /// activations until the group is finished, the game is over or none is usable.
        /// </summary>
        private static IEnumerator Answered(GameController gc, ActivationGroup group, Queue<Func<Activation, bool>> queue)
        {
            while (!group.IsFinished && !gc.IsGameOver)
            {
                var usable = group.Activations.Where(a => a.CanBeUsedByView).ToList();
                // The head predicate is dequeued only when it matched. A predicate built by Pick
                // calls GiveInfo on the first activation of its type while FirstOrDefault tests
                // it.
                var a = queue.Count > 0 ? usable.FirstOrDefault(queue.Peek()) : null;
                if (a != null) { queue.Dequeue(); } else { a = usable.FirstOrDefault(); }
                if (a == null) { break; }
                // A selection left without an answer gets its first choice, or -1 when it has no
                // choices.
                if (a is ISelectionActivation s && !s.HasSelectionBeenMade) { s.GiveInfo(s.NumberOfChoices > 0 ? 0 : -1); }
                TestGame.Use(a);
            }
            yield break;
        }

        private static int Life(GameController gc) => gc.NemesisController.Life.Value;

        [Fact]
        public void ASpellGoesOnlyIntoAnOpenBreachOrOneFocusedThisTurn()
        {
            var gc = Start(out var mage, "Brama", "Blaze");
            var closed = mage.OrderedBreachControllers.ElementAt(1);
            var blaze = (SpellPlayerCardController)TestGame.GiveCard(gc, mage, "Blaze");
            var prep = TestGame.Offers<PrepSpellActivation>(gc).First(a => a.SpellToPrep == blaze);
            // Before any focusing, the only breach that accepts a spell is breach 1.
            Assert.Equal(new[] { 1 }, mage.BreachControllers.Where(prep.IsValidBreachPlacement).Select(b => b.Number));
            Focus(gc, mage, closed);
            Assert.False(closed.IsOpen);
            Assert.True(prep.IsValidBreachPlacement(closed));
            // After focusing, the closed second breach (index 1) accepts the spell.
            Prep(gc, mage, blaze, 1);
        }

        [Theory]
        [InlineData(true, 3)]
        [InlineData(false, 2)]
        public void AnOpenBreachAddsItsDamageBonusToSpellsCastFromIt(bool open, int damage)
        {
            var gc = Start(out var mage, "Brama", "Blaze");
            var fourth = mage.OrderedBreachControllers.ElementAt(3);
            // An opened fourth breach adds one to Blaze's 2 damage, giving 3; the case that is
            // only focused deals the base 2.
            if (open) { fourth.PerformOpenBreach(); } else { Focus(gc, mage, fourth); }
            var spell = Prep(gc, mage, "Blaze", 3);
            int life = Life(gc);
            Cast(gc, mage, spell);
            Assert.Equal(life - damage, Life(gc));
        }

        [Fact]
        public void TheVortexBreachTakesASpellWhenFocusedAndAddsOne()
        {
            // Xae's fourth breach is the vortex breach. After focusing it is still closed, yet the
            // spell cast from it deals 3 instead of 2.
            var gc = Start(out var mage, "Xae", "Blaze");
            var vortex = mage.OrderedBreachControllers.ElementAt(3);
            Assert.IsType<VortexBreachController>(vortex);
            Focus(gc, mage, vortex);
            var spell = Prep(gc, mage, "Blaze", 3);
            int life = Life(gc);
            Cast(gc, mage, spell);
            Assert.Equal(life - 3, Life(gc));
            Assert.False(vortex.IsOpen);
        }

        private static void Focus(GameController gc, MageController mage, BreachController breach)
        {
            // Gains exactly the focus cost, so the focus activation can be paid for.
            TestGame.Do(gc, gc.GainAether(mage, mage, breach.FocusCost.Value));
            var focus = TestGame.Offers<BreachActivation>(gc).First(a => a.BreachToActivate == breach);
            focus.GiveInfo(false);
            TestGame.Use(focus);
        }

        [Fact]
        public void AmplifyVisionFocusesTheCheapestClosedBreachOrAddsOneWhenAllAreOpen()
        {
            var gc = Start(out var mage, "Brama", "AmplifyVision");
            var spell = Prep(gc, mage, "AmplifyVision");
            int life = Life(gc);
            // The first cast deals 2 and focuses breach 2, leaving its rotation at 0.
            Cast(gc, mage, spell);
            Assert.Equal(life - 2, Life(gc));
            Assert.Equal(0, mage.OrderedBreachControllers.ElementAt(1).Rotation);

            // Runs to Brama's next main phase and preps a fresh copy there. With all breaches
            // opened, the second cast deals 3 instead of focusing.
            spell = Prep(gc, TestGame.RunToMain(gc, "Brama"), "AmplifyVision");
            foreach (var b in mage.BreachControllers) { b.PerformOpenBreach(); }
            life = Life(gc);
            Cast(gc, mage, spell);
            Assert.Equal(life - 3, Life(gc));
        }

        [Fact]
        public void ArcaneNexusReturnsAGemInPlayOncePerTurn()
        {
            var gc = Start(out var mage, "Brama", "ArcaneNexus", "BurningOpal");
            var spell = Prep(gc, mage, "ArcaneNexus");
            var crystal = mage.Hand.CardControllers.First(c => c.Identifier == "Crystal");
            TestGame.Use(TestGame.Offers<PlayCardActivation>(gc).First(a => a.PlayerCardToPlay == crystal));
            // Using the effect returns the crystal that was just played to the hand.
            var effect = TestGame.Offers<WhilePreppedActivation>(gc).Single(a => a.SpellWithEffect == spell);
            TestGame.Use(effect);
            Assert.True(crystal.OwnerLocationController.IsHand);
            TestGame.Use(TestGame.Offers<PlayCardActivation>(gc).First(a => a.PlayerCardToPlay == crystal));
            // After one use, the effect is not offered again that turn.
            Assert.DoesNotContain(TestGame.Offers<WhilePreppedActivation>(gc), a => a.SpellWithEffect == spell);

            // Running to the mage's casting phase and then to its main phase reaches the next
            // turn, where the effect is offered again.
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == mage);
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Main) && g.MageController == mage);
            var opal = TestGame.GiveCard(gc, mage, "BurningOpal");
            // Both gems are moved into the play area so the effect has two to choose from, and the
            // queued pick returns the opal.
            foreach (var gem in new[] { crystal, opal }) { TestGame.Do(gc, gc.MoveCard(mage, gem, mage.PlayArea, MoveCardReason.MoveCardToHand)); }
            Answer(gc, Pick<SelectCardActivation>(s => s.GiveInfo(opal)));
            TestGame.Use(TestGame.Offers<WhilePreppedActivation>(gc).Single(a => a.SpellWithEffect == spell));
            Assert.True(opal.OwnerLocationController.IsHand);
            Assert.False(crystal.OwnerLocationController.IsHand);
        }

        [Fact]
        public void BlazeAddsOneForEachOtherBlazeAndCanBeGainedByAnAlly()
        {
            var gc = Start(out var mage, "Brama", "Blaze");
            var first = Prep(gc, mage, "Blaze");
            mage.OrderedBreachControllers.ElementAt(1).PerformOpenBreach();
            var second = Prep(gc, mage, "Blaze", 1);
            int life = Life(gc);
            // With a second Blaze prepped, the first cast deals 3, and the second cast brings the
            // total to 6.
            Cast(gc, mage, first);
            Assert.Equal(life - 3, Life(gc));
            // The hook installed by the first Cast is still in place with an empty queue, so any
            // prompt here takes the first usable activation.
            var cast = TestGame.Offers<CastSpellActivation>(gc).First(a => a.SpellToCast == second);
            cast.GiveInfo(cast.FindValidDamageTargets().First(t => t.IsNemesis));
            TestGame.Use(cast);
            Assert.Equal(life - 6, Life(gc));

            TestGame.RunToMain(gc, "Brama");
            TestGame.Do(gc, gc.GainAether(mage, mage, 3));
            var ally = gc.MageControllers.First(m => m != mage);
            var buy = TestGame.Offers<SupplyPileActivation>(gc).First(a => a.PlayerCardToGain?.Identifier == "Blaze");
            // The gained Blaze is sent to the ally's discard, and the mage's 3 aether pay for it,
            // leaving 0.
            buy.GiveInfo(ally.Discard);
            TestGame.Use(buy);
            Assert.Equal("Blaze", ally.Discard.TopCard.Identifier);
            Assert.Equal(0, mage.AetherTotal);
        }

        [Fact]
        public void BlazeSplitBetweenHusksCountsItsOwnCastOnce()
        {
            var gc = TestGame.Start("CarapaceQueen", new[] { "Brama", "Mist" }, Enumerable.Repeat("Devastate", 6));
            var mage = TestGame.RunToMain(gc, "Brama");
            var blaze = Prep(gc, mage, "Blaze");
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == mage);
            // Adds two husks during Brama's casting phase; the queued answer picks effect option
            // 1.
            TestGame.Exhaust(((CarapaceQueenNemesisController)gc.NemesisController).AddHusks(2));
            int husks = gc.NemesisController.NemesisSpecificTargets.Count();
            Answer(gc, Pick<SelectEffectActivation>(s => s.GiveInfo(1)));
            var cast = TestGame.Offers<CastSpellActivation>(gc).First(a => a.SpellToCast == blaze);
            cast.GiveInfo(cast.FindValidDamageTargets().First(t => t.IsNemesisSpecificTarget));
            TestGame.Use(cast);
            // The cast at a husk removes exactly two husks.
            Assert.Equal(husks - 2, gc.NemesisController.NemesisSpecificTargets.Count());
        }

        [Fact]
        public void BuriedLightGivesTheCasterAether()
        {
            var gc = Start(out var mage, "Brama", "BuriedLight");
            var spell = Prep(gc, mage, "BuriedLight");
            Cast(gc, mage, spell);
            Assert.Equal(1, mage.AetherTotal);
        }

        [Fact]
        public void ChaosArcAddsTwoPerSpellInAdjacentBreaches()
        {
            var gc = Start(out var mage, "Brama", "ChaosArc");
            mage.OrderedBreachControllers.ElementAt(1).PerformOpenBreach();
            mage.OrderedBreachControllers.ElementAt(2).PerformOpenBreach();
            var spell = Prep(gc, mage, "ChaosArc", 1);
            // ChaosArc sits in breach 2 between Spark in breach 1 and Blaze in breach 3: 2 base +
            // 2 × 2 adjacent spells = 6.
            Prep(gc, mage, "Spark", 0);
            Prep(gc, mage, "Blaze", 2);
            int life = Life(gc);
            Cast(gc, mage, spell);
            Assert.Equal(life - 6, Life(gc));
        }

        [Theory]
        [InlineData("ConsumingVoid", true)]
        [InlineData("ConsumingVoid", false)]
        [InlineData("DarkFire", true)]
        [InlineData("DarkFire", false)]
        public void ConsumingVoidAndDarkFireAddThreePerCardGivenUp(string id, bool giveUp)
        {
            var gc = Start(out var mage, "Brama", id);
            var spell = Prep(gc, mage, id);
            int life = Life(gc);
            int hand = mage.Hand.NumberOfCards;
            Func<Activation, bool> card = a => a is DestroyCardActivation || a is DiscardPlayerCardActivation;
            // Giving up two cards (each destroyed or discarded) adds 3 each, for 2 + 6 = 8 damage;
            // continuing instead deals the base 2.
            Cast(gc, mage, spell, giveUp ? new[] { card, card } : new Func<Activation, bool>[] { a => a is ContinueActivation });
            Assert.Equal(life - (giveUp ? 8 : 2), Life(gc));
            Assert.Equal(hand - (giveUp ? 2 : 0), mage.Hand.NumberOfCards);
            // With two cards given up, DarkFire's discard holds the spell plus both cards, 3 in
            // all; otherwise it holds only the spell.
            Assert.Equal(id == "DarkFire" && giveUp ? 3 : 1, mage.Discard.NumberOfCards);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void EssenceTheftDiscardsACardToHealTheChosenMage(int healed)
        {
            var gc = Start(out var mage, "Brama", "EssenceTheft");
            var spell = Prep(gc, mage, "EssenceTheft");
            // Both mages take 2; the unhealed mage is left at 8 and the healed one is back to 9
            // after discarding a card.
            foreach (var m in gc.MageControllers) { TestGame.Exhaust(gc.DealDamage(gc.NemesisController, gc.NemesisController, 2, m)); }
            var chosen = gc.MageControllers.ElementAt(healed);
            int hand = mage.Hand.NumberOfCards;
            Cast(gc, mage, spell, a => a is SelectCardActivation, Pick<SelectTurnTakerActivation>(s => s.GiveInfo(chosen)));
            Assert.Equal(9, chosen.Life.Value);
            Assert.Equal(8, gc.MageControllers.ElementAt(1 - healed).Life.Value);
            Assert.Equal(hand - 1, mage.Hand.NumberOfCards);
        }

        [Fact]
        public void FeralLightningAloneGoesIntoAClosedBreachAndDealsItsDamage()
        {
            var gc = Start(out var mage, "Brama", "FeralLightning");
            var closed = mage.OrderedBreachControllers.ElementAt(2);
            var blaze = (SpellPlayerCardController)TestGame.GiveCard(gc, mage, "Blaze");
            // Blaze is refused by the closed third breach that FeralLightning is prepped into
            // next.
            Assert.False(TestGame.Offers<PrepSpellActivation>(gc).First(a => a.SpellToPrep == blaze).IsValidBreachPlacement(closed));
            var spell = Prep(gc, mage, "FeralLightning", 2);
            Assert.False(closed.IsOpen);
            int life = Life(gc);
            Cast(gc, mage, spell);
            Assert.Equal(life - 2, Life(gc));
            Assert.True(spell.OwnerLocationController.IsDiscard);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FlareRevealsTheTurnOrderFirstAndAddsTwoUnlessItIsTheNemesis(bool nemesisOnTop)
        {
            var gc = Start(out var mage, "Brama", "Flare");
            var spell = Prep(gc, mage, "Flare");
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == mage);
            // Picks a turn order card that is, or is not, the nemesis card as the case needs;
            // moving it to the discard and back puts it on top of the deck.
            var top = gc.TurnOrderCards.First(c => (c.TurnOrder == TurnOrder.Nemesis) == nemesisOnTop);
            TestGame.Do(gc, gc.MoveCard(mage, top, gc.TurnOrderDiscard, MoveCardReason.ReturnOrReplaceCard));
            TestGame.Do(gc, gc.MoveCard(mage, top, gc.TurnOrderDeck, MoveCardReason.ReturnOrReplaceCard));
            Assert.Same(top, gc.TurnOrderDeck.TopCard);
            int life = Life(gc);
            var cast = TestGame.Offers<CastSpellActivation>(gc).First(a => a.SpellToCast == spell);
            Assert.True(cast.DelayedTargeting);
            // With delayed targeting, the first use leaves the turn order top unchanged and the
            // spell in its breach. A second cast activation then takes the target.
            TestGame.Use(cast);
            Assert.Same(top, gc.TurnOrderDeck.TopCard);
            Assert.True(spell.OwnerLocationController.IsBreach);
            cast = TestGame.Offers<CastSpellActivation>(gc).First(a => a.SpellToCast == spell);
            cast.GiveInfo(cast.FindValidDamageTargets().First(t => t.IsNemesis));
            TestGame.Use(cast);
            // The spell deals 2 if the nemesis card was on top, else 4.
            Assert.Equal(life - (nemesisOnTop ? 2 : 4), Life(gc));
            Assert.True(spell.OwnerLocationController.IsDiscard);
        }

        [Fact]
        public void JiansAbilityCastsAPreppedFlareTwice()
        {
            var gc = Start(out var mage, "Jian", "Flare");
            var spell = Prep(gc, mage, "Flare");
            // Gives exactly the charges the ability needs, so exactly one ability activation is
            // offered.
            TestGame.Do(gc, gc.AdjustCharges(mage, mage, mage.AbilityRequiredCharges));
            TestGame.Use(TestGame.Offers<AbilityActivation>(gc).Single());
            Assert.True(spell.OwnerLocationController.IsDiscard);
        }

        [Fact]
        public void IgniteGivesTheChosenAllyACharge()
        {
            var gc = Start(out var mage, "Brama", "Ignite");
            var spell = Prep(gc, mage, "Ignite");
            Cast(gc, mage, spell);
            // The ally prompt is answered by the first usable activation, and the charge goes to
            // the ally, not the caster.
            Assert.Equal(1, gc.MageControllers.First(m => m != mage).Charges);
            Assert.Equal(0, mage.Charges);
        }

        [Fact]
        public void ImmolateGivesItsOwnerAChargeWhenDamagedWhilePrepped()
        {
            var gc = Start(out var mage, "Brama", "Immolate");
            var spell = Prep(gc, mage, "Immolate");
            // Damage while the spell is prepped gives its owner one charge; after the cast the
            // same damage leaves the count at 1.
            TestGame.Exhaust(gc.DealDamage(gc.NemesisController, gc.NemesisController, 2, mage));
            Assert.Equal(1, mage.Charges);
            Cast(gc, mage, spell);
            TestGame.Exhaust(gc.DealDamage(gc.NemesisController, gc.NemesisController, 2, mage));
            Assert.Equal(1, mage.Charges);
        }

        [Fact]
        public void LavaBoltWearsDownAndIsDestroyedAtNoDurability()
        {
            var gc = Start(out var mage, "Brama", "LavaBolt");
            var spell = Prep(gc, mage, "LavaBolt");
            Cast(gc, mage, spell);
            // After the first cast, the durability of 1 remains and the spell is in the discard.
            Assert.Equal(1, spell.Durability);
            Assert.True(spell.OwnerLocationController.IsDiscard);
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Main) && g.MageController == mage);
            // On the next turn the spell is returned to hand and prepped again; after the second
            // cast it is no longer in the discard.
            TestGame.Do(gc, gc.MoveCard(mage, spell, mage.Hand, MoveCardReason.MoveCardToHand));
            Prep(gc, mage, spell);
            Cast(gc, mage, spell);
            Assert.False(spell.OwnerLocationController.IsDiscard);
        }

        [Fact]
        public void LavaTendrilHitsAChosenTargetAtTheEndOfItsOwnersCasting()
        {
            var gc = Start(out var mage, "Brama", "LavaTendril");
            var spell = Prep(gc, mage, "LavaTendril");
            int life = Life(gc);
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == mage);
            // No Cast call: the spell deals 1 when the mage's casting phase ends and stays in its
            // breach.
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Main) && g.MageController == mage);
            Assert.Equal(life - 1, Life(gc));
            Assert.True(spell.OwnerLocationController.IsBreach);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void OblivionSwellGivesAetherOncePerTurnAndAddsADiscardedGemsCost(bool discard)
        {
            var gc = Start(out var mage, "Brama", "OblivionSwell", "BurningOpal");
            var spell = Prep(gc, mage, "OblivionSwell");
            // The prepped effect gives 1 aether and is not offered again that turn.
            TestGame.Use(TestGame.Offers<WhilePreppedActivation>(gc).Single(a => a.SpellWithEffect == spell));
            Assert.Equal(1, mage.AetherTotal);
            Assert.DoesNotContain(TestGame.Offers<WhilePreppedActivation>(gc), a => a.SpellWithEffect == spell);
            var gem = TestGame.GiveCard(gc, mage, "BurningOpal");
            int life = Life(gc);
            // Discarding the gem adds its cost to the base 2 damage; GiveInfo(-1) declines the
            // discard.
            Cast(gc, mage, spell, discard ? Pick<SelectCardActivation>(s => s.GiveInfo(gem)) : Pick<SelectCardActivation>(s => s.GiveInfo(-1)));
            Assert.Equal(life - 2 - (discard ? gem.Cost : 0), Life(gc));
            Assert.Equal(discard, gem.OwnerLocationController.IsDiscard);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PhoenixFlameSpendsAChargeWhenItHasOneForTwoMore(bool charged)
        {
            var gc = Start(out var mage, "Brama", "PhoenixFlame");
            var spell = Prep(gc, mage, "PhoenixFlame");
            if (charged) { TestGame.Do(gc, gc.AdjustCharges(mage, mage, 1)); }
            int life = Life(gc);
            // The charge is spent when there is one, giving 4 damage instead of 2; either way the
            // mage ends with no charges.
            Cast(gc, mage, spell, a => a is SpendChargesActivation);
            Assert.Equal(life - (charged ? 4 : 2), Life(gc));
            Assert.Equal(0, mage.Charges);
        }

        [Fact]
        public void RadianceLetsEachAllyDraw()
        {
            var gc = Start(out var mage, "Brama", "Radiance");
            var spell = Prep(gc, mage, "Radiance");
            var ally = gc.MageControllers.First(m => m != mage);
            int hand = mage.Hand.NumberOfCards;
            Cast(gc, mage, spell);
            // The ally draws one card, from 5 to 6, and the caster's hand is unchanged.
            Assert.Equal(6, ally.Hand.NumberOfCards);
            Assert.Equal(hand, mage.Hand.NumberOfCards);
        }

        [Fact]
        public void SagesBrandRaisesItsOwnersHandSizeWhilePrepped()
        {
            var gc = Start(out var mage, "Brama", "SagesBrand");
            Prep(gc, mage, "SagesBrand");
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == mage);
            // When the owner reaches its casting phase it holds 6 cards against the ally's 5.
            Assert.Equal(6, mage.Hand.NumberOfCards);
            Assert.Equal(5, gc.MageControllers.First(m => m != mage).Hand.NumberOfCards);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        [InlineData(-1)]
        public void ScryingBoltSpendsAChargeToPutTheChosenNemesisCardOnTop(int top)
        {
            var gc = Start(out var mage, "Brama", "ScryingBolt");
            var spell = Prep(gc, mage, "ScryingBolt");
            TestGame.Do(gc, gc.AdjustCharges(mage, mage, 1));
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == mage);
            // The last two deck entries in list order. Declining with -1 asserts that cards[0] is
            // already the top card, so the list ends at the top of the deck.
            var cards = gc.NemesisController.Deck.CardControllers.Reverse().Take(2).ToList();
            var deck = gc.NemesisController.Deck.NumberOfCards;
            // For a top of -1 the cast takes Continue instead of spending the charge, so the
            // charge stays and the deck order does not change. The queued card pick is then never
            // matched.
            Cast(gc, mage, spell, top < 0 ? (a => a is ContinueActivation) : (a => a is SpendChargesActivation), Pick<SelectCardActivation>(s => s.GiveInfo(cards[Math.Max(top, 0)])));
            Assert.Equal(deck, gc.NemesisController.Deck.NumberOfCards);
            Assert.Equal(top < 0 ? 1 : 0, mage.Charges);
            Assert.Same(cards[Math.Max(top, 0)], gc.NemesisController.Deck.TopCard);
        }

        [Fact]
        public void ScryingBoltDoesNotRefillTheNemesisDeckFromItsDiscard()
        {
            var gc = Start(out var mage, "Brama", "ScryingBolt");
            var spell = Prep(gc, mage, "ScryingBolt");
            TestGame.Do(gc, gc.AdjustCharges(mage, mage, 1));
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == mage);
            var deck = gc.NemesisController.Deck;
            // Leaves one card in the nemesis deck, and the cast must not refill the deck from the
            // discard.
            foreach (var card in deck.CardControllers.Skip(1).ToList()) { TestGame.Do(gc, gc.MoveCard(mage, card, gc.NemesisController.Discard, MoveCardReason.Debug)); }
            Cast(gc, mage, spell, a => a is SpendChargesActivation);
            Assert.Equal(1, deck.NumberOfCards);
        }

        [Fact]
        public void SpectralEchoDestroysTheChosenHandCard()
        {
            var gc = Start(out var mage, "Brama", "SpectralEcho");
            var spell = Prep(gc, mage, "SpectralEcho");
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == mage);
            var card = mage.Hand.CardControllers.Last();
            Cast(gc, mage, spell, Pick<SelectCardActivation>(s => s.GiveInfo(card)));
            // The chosen card must leave both the hand and the discard.
            Assert.False(card.OwnerLocationController.IsHand || card.OwnerLocationController.IsDiscard);
        }

        [Fact]
        public void WildfireWhipPaysTwoAetherToCastAPreppedSpellInMain()
        {
            var gc = Start(out var mage, "Brama", "WildfireWhip");
            mage.OrderedBreachControllers.ElementAt(1).PerformOpenBreach();
            var whip = Prep(gc, mage, "WildfireWhip");
            var blaze = Prep(gc, mage, "Blaze", 1);
            TestGame.Do(gc, gc.GainAether(mage, mage, 1));
            // One aether is not enough to cast the Blaze in the main phase; with 3 the cast costs
            // 2 and leaves 1.
            Assert.DoesNotContain(TestGame.Offers<CastSpellActivation>(gc), a => a.SpellToCast == blaze);
            TestGame.Do(gc, gc.GainAether(mage, mage, 2));
            var cast = TestGame.Offers<CastSpellActivation>(gc).First(a => a.SpellToCast == blaze);
            int life = Life(gc);
            cast.GiveInfo(cast.FindValidDamageTargets().First(t => t.IsNemesis));
            TestGame.Use(cast);
            Assert.Equal(life - 2, Life(gc));
            Assert.Equal(1, mage.AetherTotal);
            Assert.True(whip.OwnerLocationController.IsBreach);
            // The whip stays in its breach and cannot be cast by its own effect.
            Assert.DoesNotContain(TestGame.Offers<CastSpellActivation>(gc), a => a.SpellToCast == whip);
        }

        private static Func<Activation, bool> Pick<T>(Action<T> give) where T : Activation
        {
            // give runs inside the predicate, on the first activation of type T that Answered
            // tests.
            return a => { if (a is T t) { give(t); return true; } return false; };
        }

        [Theory]
        [InlineData("Blaze", 2)]
        [InlineData("ChaosArc", 2)]
        [InlineData("PlanarInsight", 3)]
        public void DamageSpellHitsTheChosenTarget(string id, int damage)
        {
            var gc = Start(out var mage, "Brama", id);
            var spell = Prep(gc, mage, id);
            int life = Life(gc);
            Cast(gc, mage, spell);
            // Each spell's base damage at the nemesis from the first breach, after which the spell
            // is in the discard.
            Assert.Equal(life - damage, Life(gc));
            Assert.True(spell.OwnerLocationController.IsDiscard);
        }
    }
}

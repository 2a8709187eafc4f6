/*
 * xUnit tests that each start a fresh Rageborne game for Brama and Mist, stack the card under test
 * on top of the nemesis deck, and drive the engine to the nemesis Draw or Main state where the
 * card acts. Prompts raised during that step are answered by temporarily replacing the
 * controller's exclusive activation invoker with Answer, which feeds scripted picks and then
 * zeros. Assertions then read fury (nemesis tokens), Gravehold life, mage life, charges, aether
 * and card counts. Mage-side tests reach a mage's Main and check when a power's discard activation
 * is offered and what paying it takes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Engine.Tests
{
    /// <summary>
    /// The 34 basic nemesis cards, each drawn and played on a nemesis turn of a Rageborne game
    /// (unleash = +1 fury), with its choices answered through the engine's own prompts.
    /// </summary>
    public class BasicNemesisCardTests
    {
        // ---------- helpers ----------

        private static readonly string[] Supply =
        {
            "AmethystShard", "BurningOpal", "CloudedSapphire", "BuriedLight", "Blaze", "AmplifyVision", "ChaosArc", "BlastingStaff", "BottledVortex"
        };

        /// <summary>
        /// The tested cards come before the Devastates, and the tests rely on them being drawn in
        /// the order given, e.g. Start("Needlemaw", "Awaken") plays Needlemaw on the first nemesis
        /// draw and Awaken on the second.
        /// </summary>
        private static GameController Start(params string[] cards)
        {
            // Devastate pads the deck so the game goes on after the tested card.
            return TestGame.Start("Rageborne", new[] { "Brama", "Mist" }, nemesisCards: cards.Concat(new[] { "Devastate", "Devastate", "Devastate" }), supply: Supply);
        }

        private static int Fury(GameController gc) => gc.NemesisController.Tokens;
        private static int Gravehold(GameController gc) => gc.GraveholdController.Life.Value;
        private static MageController Mage(GameController gc, string id) => gc.FindMageController(id);
        private static NemesisCardController Card(GameController gc, string id) => gc.NemesisCardControllers.First(c => c.Identifier == id);
        /// <summary>
        /// Hand, deck, discard and prepped spells together count every card a mage still owns, so
        /// discarding keeps the total unchanged and only destroying a card lowers it; the tests
        /// compare this total before and after to tell the two apart.
        /// </summary>
        private static int Owned(MageController m) => m.Hand.NumberOfCards + m.Deck.NumberOfCards + m.Discard.NumberOfCards + m.NumberOfPreppedSpells;


        /// <summary>
        /// Without a given mage the first mage is used for both mage arguments of DealDamage; the
        /// damage coroutine is run through TestGame.Exhaust so the hit has landed before the
        /// caller's next assertion.
        /// </summary>
        private static void Hurt(GameController gc, DamageTargetController target, int amount, MageController by = null)
        {
            by = by ?? gc.MageControllers.First();
            TestGame.Exhaust(gc.DealDamage(by, by, amount, target));
        }

        /// <summary>Runs the nemesis's next Main (ticks powers, runs minions) or Draw (plays the top card), answering its prompts with picks, then 0s.</summary>
        private static void Nemesis(GameController gc, StateType phase, params int[] picks)
        {
            // Stopping one state early means the single EnterNextState below enters exactly the
            // requested Draw or Main state.
            Reach(gc, phase);
            // The previous invoker is saved so it can be put back once this step is done; while
            // swapped, every exclusive prompt is answered from this call's queue.
            var original = gc.OnExclusiveActivationInvoker;
            var queue = new Queue<int>(picks);
            gc.OnExclusiveActivationInvoker = (activations, group) => Answer(gc, group, queue);
            TestGame.Exhaust(gc.EnterNextState());
            gc.OnExclusiveActivationInvoker = original;
            // Fails the test when a scripted pick was never asked for, so a card that offers fewer
            // choices than expected does not pass silently.
            Assert.Empty(queue);
        }

        /// <summary>Runs to just before the nemesis's next Main or Draw.</summary>
        private static void Reach(GameController gc, StateType phase)
        {
            // Main follows StartOfTurn and Draw follows Main, so for phase Draw the run stops in
            // the nemesis's Main, and for phase Main in its StartOfTurn.
            var before = phase == StateType.Main ? StateType.StartOfTurn : StateType.Main;
            TestGame.RunUntil(gc, g => g.TurnTakerController is NemesisController && g.IsCurrentState(before));
            Assert.True(gc.TurnTakerController is NemesisController && gc.IsCurrentState(before));
        }

        private static IEnumerator Answer(GameController gc, ActivationGroup group, Queue<int> queue)
        {
            // Keeps answering until the group is done; the game-over check stops the loop once the
            // game has ended.
            while (!group.IsFinished && !gc.IsGameOver)
            {
                var activation = group.Activations.FirstOrDefault(a => a.CanBeUsedByView);
                if (activation == null)
                {
                    // Nothing usable is left, so leaving here prevents spinning forever on a group
                    // that cannot finish.
                    break;
                }
                if (activation is ISelectionActivation selection)
                {
                    // Picks are consumed in order and default to 0 once exhausted, e.g. picks {2,
                    // 1} answer 2, then 1, then 0 for every later selection.
                    selection.GiveInfo(queue.Count > 0 ? queue.Dequeue() : 0);
                }
                TestGame.Use(activation);
            }
            // The method is an iterator only to fit the invoker's IEnumerator signature; as with
            // any iterator, the loop above runs when the engine first advances the returned
            // enumerator, not when Answer is called.
            yield break;
        }

        /// <summary>Runs to the next mage's Main phase.</summary>
        private static MageController MageMain(GameController gc)
        {
            // Stops at the first mage Main reached, whichever mage that is; the current mage is
            // returned so the test acts for that mage.
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Main) && g.TurnTakerController is MageController);
            return gc.MageController;
        }

        private static SpellPlayerCardController Prep(GameController gc, MageController mage, string spell)
        {
            // The spell is given straight to the mage through TestGame.GiveCard rather than drawn.
            var card = (SpellPlayerCardController)TestGame.GiveCard(gc, mage, spell);
            // An opened breach that holds no card is reused first; only when none exists is a
            // closed breach opened, and First throws if every breach is already open and full.
            var breach = mage.BreachControllers.FirstOrDefault(b => b.IsOpen && !b.CardControllers.Any());
            if (breach == null)
            {
                breach = mage.BreachControllers.First(b => !b.IsOpen);
                TestGame.Do(gc, gc.OpenBreach(mage, breach));
            }
            TestGame.Do(gc, gc.PrepSpell(mage, mage, card, breach));
            // Confirms the prep took effect before the test depends on it.
            Assert.Contains(card, mage.PreppedSpellPlayerCardControllers);
            return card;
        }

        /// <summary>Pays a power's to-discard cost through the activation its mage is offered in Main.</summary>
        private static void PayToDiscard(GameController gc, string power, params int[] picks)
        {
            // Single requires exactly one offered discard activation for this power, so it throws
            // both when the cost is not yet payable and when the power is offered twice.
            var activation = TestGame.Offers<DiscardPowerCardActivation>(gc).Single(a => a.PowerCardWithEffect.Identifier == power);
            var original = gc.OnExclusiveActivationInvoker;
            var queue = new Queue<int>(picks);
            gc.OnExclusiveActivationInvoker = (activations, group) => Answer(gc, group, queue);
            TestGame.Use(activation);
            gc.OnExclusiveActivationInvoker = original;
            // Paying the cost is expected to move the power to the discard pile at once.
            Assert.True(Card(gc, power).OwnerLocationController.IsDiscard);
        }

        private static void NotOffered(GameController gc, string power)
        {
            // Used just before the last resource is added, to show the cost gate holds until that
            // point.
            Assert.DoesNotContain(TestGame.Offers<DiscardPowerCardActivation>(gc), a => a.PowerCardWithEffect.Identifier == power);
        }

        // ---------- attacks ----------

        [Fact]
        public void PlainAttacks()
        {
            var gc = Start("Devastate");
            // Gravehold's starting life is read once and reused for the later games in this test,
            // which assumes every new game starts Gravehold at the same value.
            int g = Gravehold(gc);
            Nemesis(gc, StateType.Draw);
            // Devastate takes 5 from Gravehold and, as an attack, ends in the discard pile.
            Assert.Equal(g - 5, Gravehold(gc));
            Assert.True(Card(gc, "Devastate").OwnerLocationController.IsDiscard);

            gc = Start("Convoke");
            // Answering Convoke's prompt with 1 leaves Mist at 6 life.
            Nemesis(gc, StateType.Draw, 1);
            Assert.Equal(6, Mage(gc, "Mist").Life);

            gc = Start("Raze");
            Nemesis(gc, StateType.Draw, 1);
            Assert.Equal(g - 3, Gravehold(gc));
            Assert.Equal(9, Mage(gc, "Mist").Life);

            gc = Start("Slaughter");
            Nemesis(gc, StateType.Draw);
            Assert.Equal(g - 3, Gravehold(gc));
            Assert.Equal(2, Fury(gc));

            gc = Start("Topple");
            Nemesis(gc, StateType.Draw);
            Assert.Equal(g - 4, Gravehold(gc));
            Assert.Equal(3, Fury(gc));

            gc = Start("LayWaste");
            Nemesis(gc, StateType.Draw, 1);
            Assert.Equal(3, Fury(gc));
            Assert.Equal(8, Mage(gc, "Mist").Life);
        }

        [Fact]
        public void EviscerateHitsTheLowestLifeMage()
        {
            var gc = Start("Eviscerate");
            // One damage to Mist first makes her the lowest-life mage, so Eviscerate's whole hit
            // lands on her while Brama stays at 10.
            Hurt(gc, Mage(gc, "Mist"), 1);
            Nemesis(gc, StateType.Draw);
            Assert.Equal(10, Mage(gc, "Brama").Life);
            Assert.Equal(7, Mage(gc, "Mist").Life);
        }

        [Fact]
        public void FrenzyHitsTheMageWithMostOpenedBreaches()
        {
            var gc = Start("Frenzy");
            var mist = Mage(gc, "Mist");
            // Opening one more breach for Mist gives her the most opened breaches, making her
            // Frenzy's target.
            TestGame.Do(gc, gc.OpenBreach(mist, mist.BreachControllers.First(b => !b.IsOpen)));
            Nemesis(gc, StateType.Draw);
            Assert.Equal(10, Mage(gc, "Brama").Life);
            Assert.Equal(7, mist.Life);
        }

        [Fact]
        public void SkewerUnleashesDamagesAndDraws()
        {
            var gc = Start("Skewer");
            var mist = Mage(gc, "Mist");
            int hand = mist.Hand.NumberOfCards;
            Nemesis(gc, StateType.Draw, 1);
            Assert.Equal(2, Fury(gc));
            Assert.Equal(7, mist.Life);
            Assert.Equal(hand + 1, mist.Hand.NumberOfCards);
        }

        [Fact]
        public void SeizeDiscardsTheTwoCostliestPreppedSpells()
        {
            var gc = Start("Seize");
            var brama = Mage(gc, "Brama");
            var mist = Mage(gc, "Mist");
            // Brama preps Blaze and ChaosArc, Mist preps AmplifyVision; ChaosArc and AmplifyVision
            // are the two costliest and go to discard, even though they belong to different mages.
            var blaze = Prep(gc, brama, "Blaze");
            var nexus = Prep(gc, brama, "ChaosArc");
            var vision = Prep(gc, mist, "AmplifyVision");
            Nemesis(gc, StateType.Draw);
            Assert.Equal(new[] { blaze }, brama.PreppedSpellPlayerCardControllers);
            Assert.Empty(mist.PreppedSpellPlayerCardControllers);
            Assert.True(nexus.OwnerLocationController.IsDiscard && vision.OwnerLocationController.IsDiscard);

            // three tied at the top cost with two owed: the players choose
            gc = Start("Seize");
            brama = Mage(gc, "Brama");
            // Three Blazes tie at the top cost while two must go, so Seize asks; picks 2 then 1
            // leave only the first Blaze prepped.
            var spells = new[] { Prep(gc, brama, "Blaze"), Prep(gc, brama, "Blaze"), Prep(gc, brama, "Blaze") };
            Nemesis(gc, StateType.Draw, 2, 1);
            Assert.Equal(new[] { spells[0] }, brama.PreppedSpellPlayerCardControllers);
        }

        [Fact]
        public void DispelDiscardsTheCostliestSpellOfTheMageWithMostSpells()
        {
            var gc = Start("Dispel");
            var brama = Mage(gc, "Brama");
            // Brama has two prepped spells against Mist's one, so Dispel takes from Brama,
            // discarding the costlier ChaosArc and leaving Blaze and Mist's spell untouched.
            var blaze = Prep(gc, brama, "Blaze");
            var nexus = Prep(gc, brama, "ChaosArc");
            var vision = Prep(gc, Mage(gc, "Mist"), "AmplifyVision");
            Nemesis(gc, StateType.Draw);
            Assert.Equal(3, Fury(gc));
            Assert.True(nexus.OwnerLocationController.IsDiscard);
            Assert.Contains(blaze, brama.PreppedSpellPlayerCardControllers);
            Assert.Contains(vision, Mage(gc, "Mist").PreppedSpellPlayerCardControllers);

            // tied at the top cost: the players choose
            gc = Start("Dispel");
            brama = Mage(gc, "Brama");
            // Two equal Blazes tie, so the pick of 1 decides, and the first Blaze is the one left
            // prepped.
            var first = Prep(gc, brama, "Blaze");
            var second = Prep(gc, brama, "Blaze");
            Nemesis(gc, StateType.Draw, 1);
            Assert.Equal(new[] { first }, brama.PreppedSpellPlayerCardControllers);
        }

        [Fact]
        public void DecimateChoices()
        {
            var gc = Start("Decimate");
            int g = Gravehold(gc);
            // Picks 0 then 1 end with fury 3, Mist at 2 charges and Gravehold untouched, whereas
            // the single pick 1 below leaves fury at 1 and takes 4 from Gravehold.
            Nemesis(gc, StateType.Draw, 0, 1);
            Assert.Equal(3, Fury(gc));
            Assert.Equal(2, Mage(gc, "Mist").Charges);
            Assert.Equal(g, Gravehold(gc));

            gc = Start("Decimate");
            Nemesis(gc, StateType.Draw, 1);
            Assert.Equal(1, Fury(gc));
            Assert.Equal(g - 4, Gravehold(gc));
        }

        [Fact]
        public void UnrelentingIreUnleashesThriceWithBothNemesisTurnOrderCardsDiscarded()
        {
            // the first nemesis turn: the other nemesis turn order card is still in the deck
            var gc = Start("UnrelentingIre");
            // With the other nemesis turn order card still in the turn order deck, fury ends at 2.
            Nemesis(gc, StateType.Draw);
            Assert.Equal(2, Fury(gc));

            gc = Start("UnrelentingIre");
            Reach(gc, StateType.Draw);
            // ToList snapshots the matching cards first, so moving them can't change the sequence
            // being enumerated; after the move, both nemesis turn order cards are in the discard
            // and fury reaches 4.
            foreach (var t in gc.TurnOrderDeck.TurnOrderCardControllers.Where(t => t.TurnOrder == TurnOrder.Nemesis).ToList())
            {
                TestGame.Do(gc, gc.MoveCard(gc.NemesisController, t, gc.TurnOrderDiscard, MoveCardReason.Debug));
            }
            Nemesis(gc, StateType.Draw);
            Assert.Equal(4, Fury(gc));
        }

        [Fact]
        public void AwakenChoices()
        {
            var gc = Start("Awaken");
            int g = Gravehold(gc);
            Nemesis(gc, StateType.Draw);
            Assert.Equal(3, Fury(gc));
            Assert.Equal(g - 3, Gravehold(gc));

            // a slain minion in the nemesis discard comes back into play
            gc = Start("Needlemaw", "Awaken");
            Nemesis(gc, StateType.Draw);
            var maw = Card(gc, "Needlemaw");
            Hurt(gc, maw, 5);
            Assert.True(maw.OwnerLocationController.IsDiscard);
            Nemesis(gc, StateType.Draw, 1);
            Assert.True(maw.OwnerLocationController.IsPlayArea);
            Assert.Equal(5, maw.Life);
            Assert.Equal(1, Fury(gc));
        }

        [Fact]
        public void GatherDarknessDestroysFourFromTheShuffledDeckAndDiscard()
        {
            var gc = Start("GatherDarkness");
            var brama = Mage(gc, "Brama");
            // Brama's top deck card is discarded first so her discard pile is not empty;
            // afterwards the discard is empty and exactly four of her cards are gone.
            TestGame.Exhaust(gc.DiscardCard(brama, brama.Deck.TopCard));
            int owned = Owned(brama);
            Nemesis(gc, StateType.Draw);
            Assert.Equal(owned - 4, Owned(brama));
            Assert.Equal(0, brama.Discard.NumberOfCards);
            Assert.Equal(3, Fury(gc));
        }

        [Fact]
        public void ObliterateChoices()
        {
            var gc = Start("Obliterate");
            var mist = Mage(gc, "Mist");
            // With an extra breach opened for Mist and all prompts answered with 0, Mist loses
            // four hand cards that also leave Owned, so they are destroyed, and her life stays at
            // 10.
            TestGame.Do(gc, gc.OpenBreach(mist, mist.BreachControllers.First(b => !b.IsOpen)));
            int hand = mist.Hand.NumberOfCards;
            int owned = Owned(mist);
            Nemesis(gc, StateType.Draw);
            Assert.Equal(3, Fury(gc));
            Assert.Equal(hand - 4, mist.Hand.NumberOfCards);
            Assert.Equal(owned - 4, Owned(mist));
            Assert.Equal(10, mist.Life);

            gc = Start("Obliterate");
            // Picks 0 then 1 send Obliterate to Brama instead, leaving her at 6 life and 5 cards
            // in hand.
            Nemesis(gc, StateType.Draw, 0, 1);
            Assert.Equal(6, Mage(gc, "Brama").Life);
            Assert.Equal(5, Mage(gc, "Brama").Hand.NumberOfCards);
        }

        [Fact]
        public void SunderChoices()
        {
            var gc = Start("Sunder");
            int g = Gravehold(gc);
            Hurt(gc, Mage(gc, "Mist"), 1);
            // With Mist hurt by 1 and the default answer, Gravehold loses 4 and Mist ends at 5.
            Nemesis(gc, StateType.Draw);
            Assert.Equal(g - 4, Gravehold(gc));
            Assert.Equal(5, Mage(gc, "Mist").Life);

            gc = Start("Sunder");
            // The other answer spares Gravehold, and the turn order deck afterwards holds two
            // nemesis cards.
            Nemesis(gc, StateType.Draw, 1);
            Assert.Equal(g, Gravehold(gc));
            Assert.Equal(2, gc.TurnOrderDeck.TurnOrderCardControllers.Count(t => t.TurnOrder == TurnOrder.Nemesis));
        }

        [Fact]
        public void UnmakeDestroysThreeAndDamages()
        {
            var gc = Start("Unmake");
            var mist = Mage(gc, "Mist");
            int owned = Owned(mist);
            // Answering 1 destroys three of Mist's cards and leaves her at 7 life, with fury at 3.
            Nemesis(gc, StateType.Draw, 1);
            Assert.Equal(3, Fury(gc));
            Assert.Equal(owned - 3, Owned(mist));
            Assert.Equal(7, mist.Life);
        }

        // ---------- minions ----------

        [Fact]
        public void NeedlemawDamagesGraveholdAndDies()
        {
            var gc = Start("Needlemaw");
            Nemesis(gc, StateType.Draw);
            var maw = Card(gc, "Needlemaw");
            Assert.True(maw.OwnerLocationController.IsPlayArea);
            int g = Gravehold(gc);
            // A Main step after the draw lets Needlemaw hit Gravehold for 2; 4 damage leaves it at
            // 1 life still in play, and one more point sends it to the discard.
            Nemesis(gc, StateType.Main);
            Assert.Equal(g - 2, Gravehold(gc));
            Hurt(gc, maw, 4);
            Assert.Equal(1, maw.Life);
            Assert.True(maw.OwnerLocationController.IsPlayArea);
            Hurt(gc, maw, 1);
            Assert.True(maw.OwnerLocationController.IsDiscard);
        }

        [Fact]
        public void UnleashingMinions()
        {
            var gc = Start("BaneSire", "JaggedOne");
            Nemesis(gc, StateType.Draw);
            // Each minion's Main raises fury: 2 after BaneSire's first Main, 5 after both minions
            // are in play and a second Main runs.
            Nemesis(gc, StateType.Main);
            Assert.Equal(2, Fury(gc));
            Nemesis(gc, StateType.Draw);
            Nemesis(gc, StateType.Main);
            Assert.Equal(5, Fury(gc));
            var sire = Card(gc, "BaneSire");
            // Damage equal to BaneSire's current life is enough to discard it.
            Hurt(gc, sire, sire.Life.Value);
            Assert.True(sire.OwnerLocationController.IsDiscard);
        }

        [Fact]
        public void CauterizerTakesOneDamageAHitAndDealsItsLife()
        {
            var gc = Start("Cauterizer");
            Nemesis(gc, StateType.Draw);
            var cauterizer = Card(gc, "Cauterizer");
            // Four damage leaves Cauterizer at 5 life, and afterwards five single-point hits are
            // needed to discard it.
            Hurt(gc, cauterizer, 4);
            Assert.Equal(5, cauterizer.Life);
            // With the answer 1, Cauterizer's Main leaves Mist at 5 life.
            Nemesis(gc, StateType.Main, 1);
            Assert.Equal(5, Mage(gc, "Mist").Life);
            for (int i = 0; i < 5; i++)
            {
                Hurt(gc, cauterizer, 1);
            }
            Assert.True(cauterizer.OwnerLocationController.IsDiscard);
        }

        [Fact]
        public void HazeSpewerDamagesGraveholdByItsLifeThenItself()
        {
            var gc = Start("HazeSpewer");
            Nemesis(gc, StateType.Draw);
            var spewer = Card(gc, "HazeSpewer");
            Hurt(gc, spewer, 1);
            // Gravehold is read only after reaching the nemesis StartOfTurn, so damage from the
            // turns in between can't skew the comparison.
            Reach(gc, StateType.Main);
            int g = Gravehold(gc);
            Nemesis(gc, StateType.Main);
            // Gravehold loses 4 and the Haze Spewer, hurt by 1 earlier, ends at 3 life.
            Assert.Equal(g - 4, Gravehold(gc));
            Assert.Equal(3, spewer.Life);
        }

        [Fact]
        public void ScornChoices()
        {
            var gc = Start("Scorn");
            Nemesis(gc, StateType.Draw);
            Reach(gc, StateType.Main);
            int g = Gravehold(gc);
            // The first Main with default answers takes 3 from Gravehold with fury at 1; a later
            // Main answered with 1 raises fury to 3.
            Nemesis(gc, StateType.Main);
            Assert.Equal(g - 3, Gravehold(gc));
            Assert.Equal(1, Fury(gc));
            Nemesis(gc, StateType.Draw);
            Nemesis(gc, StateType.Main, 1);
            Assert.Equal(3, Fury(gc));
        }

        [Fact]
        public void VenomiteChoices()
        {
            var gc = Start("Venomite");
            Nemesis(gc, StateType.Draw);
            var mist = Mage(gc, "Mist");
            var blaze = Prep(gc, mist, "Blaze");
            Hurt(gc, mist, 1);
            // With the default answer Mist, already hurt by 1, ends at 7 and keeps Blaze prepped;
            // answering 1 on the next Main discards Blaze and costs no life.
            Nemesis(gc, StateType.Main);
            Assert.Equal(7, mist.Life);
            Assert.Contains(blaze, mist.PreppedSpellPlayerCardControllers);

            Nemesis(gc, StateType.Draw);
            Nemesis(gc, StateType.Main, 1);
            Assert.True(blaze.OwnerLocationController.IsDiscard);
            Assert.Equal(7, mist.Life);
        }

        // ---------- powers ----------

        [Fact]
        public void BleedStaticHitsTheMageWithMostPreppedSpells()
        {
            var gc = Start("BleedStatic");
            Nemesis(gc, StateType.Draw);
            var mist = Mage(gc, "Mist");
            // Mist preps two spells and Brama one, so Bleed Static's damage goes to Mist, who ends
            // at 6 while Brama keeps 10, and the power then goes to discard.
            Prep(gc, mist, "Blaze");
            Prep(gc, mist, "Spark");
            Prep(gc, Mage(gc, "Brama"), "Blaze");
            Nemesis(gc, StateType.Main);
            Assert.Equal(6, mist.Life);
            Assert.Equal(10, Mage(gc, "Brama").Life);
            Assert.True(Card(gc, "BleedStatic").OwnerLocationController.IsDiscard);
        }

        [Fact]
        public void EyeOfNothingPowerAndAetherCost()
        {
            var gc = Start("EyeOfNothing");
            Nemesis(gc, StateType.Draw);
            var eye = Card(gc, "EyeOfNothing");
            // The power enters at 2, drops to 1 after one Main and resolves on the next, leaving
            // fury at 3 with the card discarded.
            Assert.Equal(2, eye.PowerCount);
            Nemesis(gc, StateType.Main);
            Assert.Equal(1, eye.PowerCount);
            Nemesis(gc, StateType.Main);
            Assert.Equal(3, Fury(gc));
            Assert.True(eye.OwnerLocationController.IsDiscard);

            gc = Start("EyeOfNothing");
            Nemesis(gc, StateType.Draw);
            var mage = MageMain(gc);
            // Five aether is not enough for the activation to be offered, six is, and paying
            // spends exactly 6.
            TestGame.Do(gc, gc.GainAether(mage, mage, 5));
            NotOffered(gc, "EyeOfNothing");
            TestGame.Do(gc, gc.GainAether(mage, mage, 1));
            int aether = mage.AetherTotal;
            PayToDiscard(gc, "EyeOfNothing");
            Assert.Equal(aether - 6, mage.AetherTotal);
        }

        [Fact]
        public void DoomAegisPowerAndAetherCost()
        {
            var gc = Start("DoomAegis");
            Nemesis(gc, StateType.Draw);
            var mist = Mage(gc, "Mist");
            // Mist gets 3 charges and Brama 1; after three nemesis Mains, Mist has lost her
            // charges and is at 6 life while Brama still has his charge.
            TestGame.Do(gc, gc.AdjustCharges(mist, mist, 3));
            TestGame.Do(gc, gc.AdjustCharges(mist, Mage(gc, "Brama"), 1));
            Nemesis(gc, StateType.Main);
            Nemesis(gc, StateType.Main);
            Nemesis(gc, StateType.Main);
            Assert.Equal(6, mist.Life);
            Assert.Equal(0, mist.Charges);
            Assert.Equal(1, Mage(gc, "Brama").Charges);

            gc = Start("DoomAegis");
            Nemesis(gc, StateType.Draw);
            var mage = MageMain(gc);
            // Paying Doom Aegis's cost with exactly 7 aether leaves the mage at 0.
            TestGame.Do(gc, gc.GainAether(mage, mage, 7));
            PayToDiscard(gc, "DoomAegis");
            Assert.Equal(0, mage.AetherTotal);
        }

        [Fact]
        public void WovenSkyPowerAndDiscardCost()
        {
            var gc = Start("WovenSky");
            Nemesis(gc, StateType.Draw);
            Nemesis(gc, StateType.Main);
            // The second Main is answered with 1 and leaves Mist at 6 life.
            Nemesis(gc, StateType.Main, 1);
            Assert.Equal(6, Mage(gc, "Mist").Life);

            gc = Start("WovenSky");
            Nemesis(gc, StateType.Draw);
            var mage = MageMain(gc);
            int hand = mage.Hand.NumberOfCards;
            int discard = mage.Discard.NumberOfCards;
            // Paying Woven Sky moves three cards from hand to discard.
            PayToDiscard(gc, "WovenSky");
            Assert.Equal(hand - 3, mage.Hand.NumberOfCards);
            Assert.Equal(discard + 3, mage.Discard.NumberOfCards);
        }

        [Fact]
        public void AgonyFieldPowerAndDestroyCost()
        {
            var gc = Start("AgonyField");
            Nemesis(gc, StateType.Draw);
            var brama = Mage(gc, "Brama");
            Nemesis(gc, StateType.Main);
            Reach(gc, StateType.Main);
            int hand = brama.Hand.NumberOfCards;
            int discard = brama.Discard.NumberOfCards;
            // Reaching the next nemesis StartOfTurn before counting ensures only Agony Field's
            // second Main is measured: fury 2, a net hand change of three out and one in, and
            // three more cards in Brama's discard.
            Nemesis(gc, StateType.Main);
            Assert.Equal(2, Fury(gc));
            Assert.Equal(hand - 3 + 1, brama.Hand.NumberOfCards);
            Assert.Equal(discard + 3, brama.Discard.NumberOfCards);

            gc = Start("AgonyField");
            Nemesis(gc, StateType.Draw);
            var mage = MageMain(gc);
            // Agony Field is not offered until a BurningOpal is in hand; paying then destroys one
            // card, and the opal has left the hand.
            NotOffered(gc, "AgonyField");
            var opal = TestGame.GiveCard(gc, mage, "BurningOpal");
            int owned = Owned(mage);
            PayToDiscard(gc, "AgonyField");
            Assert.Equal(owned - 1, Owned(mage));
            Assert.False(opal.OwnerLocationController.IsHand);
        }

        [Fact]
        public void BanefulCruxPowerAndDiscardCost()
        {
            var gc = Start("BanefulCrux");
            Nemesis(gc, StateType.Draw);
            Nemesis(gc, StateType.Main);
            Reach(gc, StateType.Main);
            int g = Gravehold(gc);
            // The second Main, measured from the nemesis StartOfTurn, leaves fury at 3 and takes 3
            // from Gravehold.
            Nemesis(gc, StateType.Main);
            Assert.Equal(3, Fury(gc));
            Assert.Equal(g - 3, Gravehold(gc));

            gc = Start("BanefulCrux");
            Nemesis(gc, StateType.Draw);
            var mage = MageMain(gc);
            var opal = TestGame.GiveCard(gc, mage, "BurningOpal");
            // One gem in hand is not enough to offer Baneful Crux; with a second gem it is, and
            // paying discards both.
            NotOffered(gc, "BanefulCrux");
            var sapphire = TestGame.GiveCard(gc, mage, "CloudedSapphire");
            PayToDiscard(gc, "BanefulCrux");
            Assert.True(opal.OwnerLocationController.IsDiscard && sapphire.OwnerLocationController.IsDiscard);
        }

        [Fact]
        public void BloodCryPowerAndChargeCost()
        {
            var gc = Start("BloodCry");
            Nemesis(gc, StateType.Draw);
            Nemesis(gc, StateType.Main);
            Nemesis(gc, StateType.Main);
            // Two Mains of Blood Cry leave fury at 5.
            Assert.Equal(5, Fury(gc));

            gc = Start("BloodCry");
            Nemesis(gc, StateType.Draw);
            var mage = MageMain(gc);
            TestGame.Do(gc, gc.AdjustCharges(mage, mage, 3));
            // Three charges are not enough, four are, and paying spends all of them.
            NotOffered(gc, "BloodCry");
            TestGame.Do(gc, gc.AdjustCharges(mage, mage, 1));
            PayToDiscard(gc, "BloodCry");
            Assert.Equal(0, mage.Charges);
        }

        [Fact]
        public void PulverizingRayChoices()
        {
            var gc = Start("PulverizingRay");
            Nemesis(gc, StateType.Draw);
            Nemesis(gc, StateType.Main);
            Reach(gc, StateType.Main);
            int g = Gravehold(gc);
            int gems = gc.MageControllers.Sum(m => m.Hand.PlayerCardControllers.Count(c => c.IsGem));
            // round 1 discards a gem, rounds 2-6 damage Gravehold
            Nemesis(gc, StateType.Main, 1, 0);
            Assert.Equal(g - 15, Gravehold(gc));
            Assert.Equal(gems - 1, gc.MageControllers.Sum(m => m.Hand.PlayerCardControllers.Count(c => c.IsGem)));
        }

        [Fact]
        public void RealityRupturePowerAndDestroyCost()
        {
            var gc = Start("RealityRupture");
            Nemesis(gc, StateType.Draw);
            Nemesis(gc, StateType.Main);
            Nemesis(gc, StateType.Main);
            // Two Mains of Reality Rupture leave fury at 4.
            Assert.Equal(4, Fury(gc));

            gc = Start("RealityRupture");
            Nemesis(gc, StateType.Draw);
            var mage = MageMain(gc);
            var blaze = Prep(gc, mage, "Blaze");
            Prep(gc, mage, "Spark");
            // Blaze and Spark prepped are not enough to offer the power, but adding ChaosArc is;
            // paying destroys two spells and leaves only Spark prepped.
            NotOffered(gc, "RealityRupture");
            var nexus = Prep(gc, mage, "ChaosArc");
            int owned = Owned(mage);
            PayToDiscard(gc, "RealityRupture");
            Assert.Equal(owned - 2, Owned(mage));
            Assert.Equal(new[] { "Spark" }, mage.PreppedSpellPlayerCardControllers.Select(s => s.Identifier));
        }
    }
}

/*
 * Tests each supply gem, each relic and the starting Crystal in a Rageborne game with Brama and
 * Mist. Each card is played from Brama's hand during Brama's main phase, and the test then checks
 * aether, charges, life, card locations and breaches. Start builds the game with the requested
 * cards at the front of the supply. Answer must run before the play whose choices it answers,
 * because it installs the handler that Resolve runs for every exclusive activation group. Play,
 * Prep, ToHand and Hurt drive the engine through TestGame, and Play also asserts that no choice
 * was left pending.
 */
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
    /// Supply gems and relics (and the starting Crystal), each played from Brama's hand in Brama's main phase.
    /// </summary>
    public class GemRelicTests
    {
        /// <summary>
        /// Default supply. Start puts any requested cards ahead of these and keeps nine piles in
        /// all.
        /// </summary>
        private static readonly string[] Supply =
        {
            "LeechingAgate", "VriswoodAmber", "SearingRuby", "Blaze", "Ignite", "AmplifyVision", "BuriedLight", "FocusingOrb", "MagesTalisman"
        };

        /// <summary>
        /// A two-mage game in Brama's main phase, with the given cards in the supply.
        /// </summary>
        private static GameController Start(out MageController brama, out MageController mist, params string[] cards)
        {
            // Requested cards go first so Take(9) never drops them, and Except keeps a card from
            // appearing twice. For example, ("GarnetShard", "Blaze") yields GarnetShard, Blaze and
            // then the eight remaining defaults, which makes ten, so MagesTalisman is cut.
            var supply = cards.Concat(Supply.Except(cards)).Take(9).ToArray();
            var gc = TestGame.Start("Rageborne", new[] { "Brama", "Mist" }, supply: supply);
            brama = TestGame.RunToMain(gc, "Brama");
            // Mist is looked up by identifier so tests can inspect the ally's hand, deck, life and
            // charges.
            mist = gc.MageControllers.First(m => m.Identifier == "Mist");
            return gc;
        }

        /// <summary>
        /// Answers the exclusive choices in order: an index into a selection's choices (-1 for none)
        /// or into the usable activations of a group (-1 for the last, a Continue); the first choice once the picks run out.
        /// </summary>
        private static void Answer(GameController gc, params int[] picks)
        {
            // One queue is shared by every group raised until Answer is called again. Calling
            // Answer again replaces the handler, and any unused picks are dropped.
            var queue = new Queue<int>(picks);
            gc.OnExclusiveActivationInvoker = (activations, group) => Resolve(gc, group, queue);
        }

        private static IEnumerator Resolve(GameController gc, ActivationGroup group, Queue<int> picks)
        {
            // One group may need several activations, such as a discard followed by a Continue, so
            // each pass handles one step. The loop also stops if the game ends partway through.
            while (!group.IsFinished && !gc.IsGameOver)
            {
                var usable = group.Activations.Where(a => a.CanBeUsedByView).ToList();
                if (usable.Count == 0)
                {
                    break;
                }
                // An empty queue falls back to 0, so later groups take their first choice.
                int pick = picks.Count > 0 ? picks.Dequeue() : 0;
                var activation = usable[0];
                if (activation is ISelectionActivation selection)
                {
                    // A selection takes the pick as an index into its choices, and -1 is passed
                    // when it has nothing to choose. The selection itself is the activation that
                    // gets used.
                    selection.GiveInfo(selection.NumberOfChoices > 0 ? pick : -1);
                }
                else
                {
                    // With three usable activations, a pick of -1 takes index 2, the last one. A
                    // pick of 1 takes index 1.
                    activation = usable[pick < 0 ? usable.Count - 1 : pick];
                }
                if (activation is CastSpellActivation cast && !cast.DelayedTargeting)
                {
                    // Spells that are not delayed get the first allowed damage target. If none
                    // exists, the spell is used without a target.
                    var target = cast.FindValidDamageTargets().FirstOrDefault(cast.IsTargetAllowed);
                    if (target != null)
                    {
                        cast.GiveInfo(target);
                    }
                }
                TestGame.Use(activation);
            }
            // The iterator has no earlier yield, so the whole loop runs on the engine's first
            // MoveNext.
            yield break;
        }

        private static PlayerCardController Play(GameController gc, MageController mage, string id)
        {
            // Gives Brama the card and then plays it. The controller is returned so the test can
            // follow it.
            return Play(gc, TestGame.GiveCard(gc, mage, id));
        }

        private static PlayerCardController Play(GameController gc, PlayerCardController card)
        {
            // Plays through the PlayCardActivation offered for this exact card, so the card must
            // already be playable from hand.
            TestGame.Use(TestGame.Offers<PlayCardActivation>(gc).First(a => a.PlayerCardToPlay == card));
            // Any activation still tied to an unfinished group means Answer did not cover every
            // choice the card raised.
            Assert.DoesNotContain(gc.Activations, a => a.ActivationGroup != null && !a.ActivationGroup.IsFinished);
            // the main phase can end, unless a gem or relic drawn meanwhile waits to be played (BulkMoveCardsAction)
            Assert.True(TestGame.Offers<ContinueActivation>(gc).Any(a => a.ContinueReason == ContinueReason.FinishedMainPhase)
                || TestGame.Offers<PlayCardActivation>(gc).Any(a => !a.IsOptional));
            return card;
        }

        private static PlayerCardController ToHand(GameController gc, MageController mage, PlayerCardController card)
        {
            // Puts a played card back in hand so the same controller can be played again. This is
            // how GlassCore and StaffOfWonders wear down their durability.
            TestGame.Exhaust(gc.DoAction(gc.MoveCard(mage, card, mage.Hand, MoveCardReason.MoveCardToHand)));
            return card;
        }

        private static SpellPlayerCardController Prep(GameController gc, MageController mage, string id)
        {
            return Prep(gc, mage, TestGame.GiveCard(gc, mage, id));
        }

        private static SpellPlayerCardController Prep(GameController gc, MageController mage, PlayerCardController spell)
        {
            var prep = TestGame.Offers<PrepSpellActivation>(gc).First(a => a.SpellToPrep == spell);
            // Places the spell in the first of the mage's breaches that the activation accepts.
            prep.GiveInfo(mage.BreachControllers.First(prep.IsValidBreachPlacement));
            TestGame.Use(prep);
            return spell.ToSpell();
        }

        private static void Hurt(GameController gc, DamageTargetController target, int amount)
        {
            // Damage comes from the nemesis with no source card, and the action is run to
            // completion at once.
            TestGame.Exhaust(gc.DealDamage(null, gc.NemesisController, amount, target));
        }

        private static int Aether(MageController mage) => mage.AetherTotal;

        [Fact]
        public void CrystalGivesOneUnrestrictedAether()
        {
            var gc = Start(out var brama, out _);
            // The Crystal is taken from the starting hand, not given, so this also checks the
            // starting deal.
            var crystal = brama.Hand.PlayerCardControllers.First(c => c.Identifier == "Crystal");
            Play(gc, crystal);
            Assert.Equal(1, brama.AetherUnrestricted);
            Assert.True(crystal.OwnerLocationController.IsPlayArea);
        }

        [Fact]
        public void AmethystShardAllyDrawsThenDiscards()
        {
            var gc = Start(out var brama, out var mist, "AmethystShard");
            int hand = mist.Hand.NumberOfCards, discard = mist.Discard.NumberOfCards, deck = mist.Deck.NumberOfCards;
            // The first 0 picks Mist as the ally. The second 0 picks the card Mist discards, so
            // Mist's hand size is unchanged while the deck loses one card and the discard gains
            // one.
            Answer(gc, 0, 0);
            Play(gc, brama, "AmethystShard");
            Assert.Equal(2, brama.AetherUnrestricted);
            Assert.Equal(hand, mist.Hand.NumberOfCards);
            Assert.Equal(deck - 1, mist.Deck.NumberOfCards);
            Assert.Equal(discard + 1, mist.Discard.NumberOfCards);
        }

        [Fact]
        public void AmethystShardNoAllyDraws()
        {
            var gc = Start(out var brama, out var mist, "AmethystShard");
            int deck = mist.Deck.NumberOfCards;
            // With -1 no ally is chosen, so Mist's deck stays untouched and only the aether
            // arrives.
            Answer(gc, -1);
            Play(gc, brama, "AmethystShard");
            Assert.Equal(2, Aether(brama));
            Assert.Equal(deck, mist.Deck.NumberOfCards);
        }

        [Theory]
        [InlineData(true, 0)]
        [InlineData(true, 1)]
        [InlineData(false, 1)]
        public void BurningOpalDiscardLetsAPlayerDraw(bool discard, int drawer)
        {
            var gc = Start(out var brama, out var mist, "BurningOpal");
            int hand = brama.Hand.NumberOfCards, mistHand = mist.Hand.NumberOfCards;
            // a discard group: the hand cards then Continue; then the player to draw, Brama or Mist
            Answer(gc, discard ? 1 : 0, drawer);
            Play(gc, brama, "BurningOpal");
            Assert.Equal(2, Aether(brama));
            // A card moves from Brama to Mist only when Brama discarded (pick 1) and Mist drew. In
            // the other cases both hands keep their size.
            Assert.Equal(discard && drawer == 1 ? hand - 1 : hand, brama.Hand.NumberOfCards);
            Assert.Equal(discard && drawer == 1 ? mistHand + 1 : mistHand, mist.Hand.NumberOfCards);
        }

        [Fact]
        public void CloudedSapphireChargesAllyOnFirstPlayOnly()
        {
            var gc = Start(out var brama, out var mist, "CloudedSapphire");
            Play(gc, brama, "CloudedSapphire");
            Assert.Equal(1, mist.Charges);
            // The second play adds no charge to Mist or Brama. Aether adds up to 2 + 2 = 4.
            Play(gc, brama, "CloudedSapphire");
            Assert.Equal(1, mist.Charges);
            Assert.Equal(0, brama.Charges);
            Assert.Equal(4, Aether(brama));
        }

        [Fact]
        public void DiamondClusterGivesFourOnSecondPlay()
        {
            var gc = Start(out var brama, out _, "DiamondCluster");
            Play(gc, brama, "DiamondCluster");
            Assert.Equal(2, Aether(brama));
            // The aether totals go 2 after the first play and 2 + 4 = 6 after the second.
            Play(gc, brama, "DiamondCluster");
            Assert.Equal(6, Aether(brama));
        }

        [Fact]
        public void EmeraldShardAetherOrLife()
        {
            var gc = Start(out var brama, out var mist, "EmeraldShard");
            Play(gc, brama, "EmeraldShard");
            Assert.Equal(1, brama.AetherUnrestricted);
            // Mist is hurt by 2 so that gaining life becomes a real option on the second play.
            TestGame.Exhaust(gc.DealDamage(null, gc.NemesisController, 2, mist));
            int life = (int)mist.Life;
            Answer(gc, 1, 1);
            Play(gc, brama, "EmeraldShard");
            // The total stays at 1 from the first play, which shows the second play chose life
            // over aether.
            Assert.Equal(1, Aether(brama));
            Assert.Equal(life + 1, mist.Life);
        }

        [Fact]
        public void FlightGivesOneAetherAndOneVortexAether()
        {
            var gc = Start(out var brama, out _, "Flight");
            Play(gc, brama, "Flight");
            Assert.Equal(1, brama.AetherUnrestricted);
            Assert.Equal(1, brama.AetherForVortex);
            Assert.Equal(0, brama.AetherForGems);
            // Flight's vortex aether must not be offered as a way to gain a charge.
            Assert.Empty(TestGame.Offers<GainChargeActivation>(gc));
        }

        [Fact]
        public void GarnetShardAetherOrCastAnyPreppedSpell()
        {
            var gc = Start(out var brama, out var mist, "GarnetShard", "Blaze");
            Play(gc, brama, "GarnetShard");
            Assert.Equal(1, Aether(brama));
            var blaze = Prep(gc, brama, "Blaze");
            int life = (int)gc.NemesisController.Life;
            // Picks 1 then 0: take the casting option and then pick the first prepped spell, which
            // is Blaze.
            Answer(gc, 1, 0);
            Play(gc, brama, "GarnetShard");
            Assert.Equal(1, Aether(brama));
            // Casting sends Blaze to Brama's discard and damages the nemesis.
            Assert.True(blaze.OwnerLocationController.IsDiscard);
            Assert.True(gc.NemesisController.Life < life);
        }

        [Fact]
        public void GlassCoreWearsOutOnlyWhenTakingAether()
        {
            var gc = Start(out var brama, out _, "GlassCore");
            // Picks 1, 0, 0 answer the three plays in turn. The first play declines the aether and
            // the next two take it.
            Answer(gc, 1, 0, 0);
            var core = Play(gc, brama, "GlassCore");
            Assert.Equal(0, Aether(brama));
            // Declining aether leaves durability at 2. Each play that takes aether costs 1: aether
            // goes 0 → 1 → 2 while durability goes 2 → 1 → out of game.
            Assert.Equal(2, core.Durability);
            Play(gc, ToHand(gc, brama, core));
            Assert.Equal(1, Aether(brama));
            Assert.Equal(1, core.Durability);
            Play(gc, ToHand(gc, brama, core));
            Assert.Equal(2, Aether(brama));
            Assert.Contains(core, gc.FindPlayerCardControllers(c => c.OwnerLocationController.LocationType == LocationType.OutOfGame));
        }

        [Fact]
        public void LeechingAgateChargesItsBuyer()
        {
            var gc = Start(out var brama, out _);
            // Brama is given exactly 5 aether so the purchase can be afforded.
            TestGame.Exhaust(gc.DoAction(gc.GainAether(null, brama, 5)));
            var buy = TestGame.Offers<SupplyPileActivation>(gc).First(a => a.SupplyPile.Identifier == "LeechingAgate");
            TestGame.Use(buy);
            Assert.Equal(1, brama.Charges);
            // The purchase uses up all 5 aether, Brama gains a charge, and the gained card goes to
            // the discard. A later play from hand gives 2.
            Assert.Equal(0, Aether(brama));
            Assert.True(buy.CardThatWasGained.OwnerLocationController.IsDiscard);
            Play(gc, ToHand(gc, brama, buy.CardThatWasGained));
            Assert.Equal(2, Aether(brama));
        }

        [Fact]
        public void MoonstoneShardThirdAetherOnlyForGems()
        {
            var gc = Start(out var brama, out _, "MoonstoneShard", "AmethystShard");
            Play(gc, brama, "MoonstoneShard");
            Assert.Equal(2, brama.AetherUnrestricted);
            Assert.Equal(1, brama.AetherForGems);
            Assert.Equal(0, brama.AetherForSpells);
            // Blaze, a spell, is not offered while the extra aether is usable only on gems.
            Assert.DoesNotContain(TestGame.Offers<SupplyPileActivation>(gc), a => a.SupplyPile.Identifier == "Blaze");
            TestGame.Use(TestGame.Offers<SupplyPileActivation>(gc).First(a => a.SupplyPile.Identifier == "AmethystShard"));
            // Buying AmethystShard spends all 3, the 2 unrestricted plus the 1 for gems.
            Assert.Equal(0, Aether(brama));
        }

        [Fact]
        public void SearingRubyThirdAetherOnlyForSpells()
        {
            var gc = Start(out var brama, out _, "SearingRuby", "AmethystShard");
            Play(gc, brama, "SearingRuby");
            Assert.Equal(2, brama.AetherUnrestricted);
            Assert.Equal(1, brama.AetherForSpells);
            Assert.Equal(0, brama.AetherForGems);
            // This mirrors Moonstone: the extra aether is for spells, so the gem pile is not
            // offered.
            Assert.DoesNotContain(TestGame.Offers<SupplyPileActivation>(gc), a => a.SupplyPile.Identifier == "AmethystShard");
            TestGame.Use(TestGame.Offers<SupplyPileActivation>(gc).First(a => a.SupplyPile.Identifier == "Blaze"));
            Assert.Equal(0, Aether(brama));
        }
            [Theory]
        [InlineData(TurnOrder.Nemesis, 0)]
        [InlineData(TurnOrder.Nemesis, 1)]
        [InlineData(TurnOrder.MageOne, 1)]
        public void QuartzShardPlacesTurnOrderCardAndPaysIfNotNemesis(TurnOrder turnOrder, int place)
        {
            var gc = Start(out var brama, out _, "QuartzShard");
            var card = gc.TurnOrderCards.First(c => c.TurnOrder == turnOrder);
            // Forces the chosen turn order card to the top so QuartzShard reveals it.
            gc.TurnOrderDeck.DebugSetTopCard(card);
            int deck = gc.TurnOrderDeck.NumberOfCards;
            // Pick 0 places the card on top and pick 1 places it on the bottom.
            Answer(gc, place);
            Play(gc, brama, "QuartzShard");
            // Only a non-nemesis card adds the third aether (3 rather than 2). In every case the
            // deck size is unchanged and nothing is left in the reveal area.
            Assert.Equal(turnOrder == TurnOrder.Nemesis ? 2 : 3, Aether(brama));
            Assert.Equal(deck, gc.TurnOrderDeck.NumberOfCards);
            Assert.Equal(card, place == 0 ? gc.TurnOrderDeck.TopCard : gc.TurnOrderDeck.BottomCard);
            Assert.Empty(gc.RevealArea.CardControllers);
        }

        [Fact]
        public void SiftersPearlReturnsOrDiscardsEachDecksTopCard()
        {
            var gc = Start(out var brama, out var mist, "SiftersPearl");
            var bramaTop = brama.Deck.TopCard;
            var mistTop = mist.Deck.TopCard;
            // Pick 0 returns Brama's top card to the deck. Pick 1 discards Mist's top card.
            Answer(gc, 0, 1);
            Play(gc, brama, "SiftersPearl");
            Assert.Equal(2, Aether(brama));
            Assert.Equal(bramaTop, brama.Deck.TopCard);
            Assert.Equal(mistTop, mist.Discard.TopCard);
            Assert.Empty(gc.RevealArea.CardControllers);
        }

        [Fact]
        public void TourmalineShardHurtsAllyWhoDestroysAHandCard()
        {
            var gc = Start(out var brama, out var mist, "TourmalineShard");
            int life = (int)mist.Life, hand = mist.Hand.NumberOfCards;
            Play(gc, brama, "TourmalineShard");
            Assert.Equal(2, Aether(brama));
            Assert.Equal(life - 1, mist.Life);
            // Mist loses one life and one hand card.
            Assert.Equal(hand - 1, mist.Hand.NumberOfCards);
        }

        [Fact]
        public void TourmalineShardSparesAllyWithEmptyHand()
        {
            var gc = Start(out var brama, out var mist, "TourmalineShard");
            // The list is copied with ToList because moving cards changes the hand being read.
            foreach (var c in mist.Hand.CardControllers.ToList())
            {
                TestGame.Exhaust(gc.DoAction(gc.MoveCard(mist, c, mist.Discard, MoveCardReason.DiscardPlayerCard)));
            }
            int life = (int)mist.Life;
            Play(gc, brama, "TourmalineShard");
            Assert.Equal(2, Aether(brama));
            // With nothing in hand to destroy, Mist takes no damage.
            Assert.Equal(life, mist.Life);
        }
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void VriswoodAmberCanBeGainedOntoTheDeck(int destination)
        {
            var gc = Start(out var brama, out _);
            TestGame.Exhaust(gc.DoAction(gc.GainAether(null, brama, 5)));
            var buy = TestGame.Offers<SupplyPileActivation>(gc).First(a => a.SupplyPile.Identifier == "VriswoodAmber");
            var to = buy.DestinationChoices.ToList();
            // Destinations are offered in order: discard first, then deck. The theory's value
            // indexes into that list.
            Assert.Equal(new[] { brama.Discard, brama.Deck }, to);
            buy.GiveInfo(to[destination]);
            TestGame.Use(buy);
            var amber = buy.CardThatWasGained;
            Assert.Equal(destination == 0 ? brama.Discard : brama.Deck, amber.OwnerLocationController);
            if (destination == 1)
            {
                Assert.Equal(amber, brama.Deck.TopCard);
            }
            // Moving the amber to hand and playing it gives the usual 2 aether from either
            // destination.
            Play(gc, ToHand(gc, brama, amber));
            Assert.Equal(2, Aether(brama));
        }

        [Fact]
        public void BlastingStaffCastsSpellsPreppedThisTurnWithTwoMore()
        {
            var gc = Start(out var brama, out _, "BlastingStaff", "Blaze");
            var blaze = Prep(gc, brama, "Blaze");
            // Opening Brama's second breach lets Spark be prepped alongside Blaze.
            TestGame.Exhaust(gc.DoAction(gc.OpenBreach(null, brama.BreachControllers.ElementAt(1))));
            var spark = Prep(gc, brama, brama.Hand.PlayerCardControllers.First(c => c.Identifier == "Spark"));
            int life = (int)gc.NemesisController.Life;
            Play(gc, brama, "BlastingStaff");
            // Each spell prepped this turn is cast with 2 extra damage. Blaze gives 2 + 2 = 4 and
            // Spark gives 1 + 2 = 3, going by the 2 Blaze deals in TemporalHelix and Spark's 1 per
            // cast in the Jian test.
            Assert.Equal(life - 4 - 3, gc.NemesisController.Life);
            Assert.True(blaze.OwnerLocationController.IsDiscard);
            Assert.True(spark.OwnerLocationController.IsDiscard);
            life = (int)gc.NemesisController.Life;
            Play(gc, brama, "BlastingStaff");
            // Both spells are already in the discard, so the second play deals nothing.
            Assert.Equal(life, gc.NemesisController.Life);
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(-1)]
        public void BottledVortexDestroysItselfAndUpToTwoThenDraws(params int[] picks)
        {
            var gc = Start(out var brama, out _, "BottledVortex");
            int hand = brama.Hand.NumberOfCards, deck = brama.Deck.NumberOfCards;
            Answer(gc, picks);
            var vortex = Play(gc, brama, "BottledVortex");
            // (0, 0) destroys two hand cards and (-1) destroys none. Either way one card is drawn,
            // so with two destroyed the hand ends 2 − 1 = 1 card smaller.
            int destroyed = picks.Count(p => p >= 0);
            Assert.Equal(hand - destroyed + 1, brama.Hand.NumberOfCards);
            Assert.Equal(deck - 1, brama.Deck.NumberOfCards);
            // Everything out of game is counted: the destroyed cards plus the vortex itself.
            Assert.Equal(destroyed + 1, gc.FindPlayerCardControllers(c => c.OwnerLocationController.LocationType == LocationType.OutOfGame).Count());
            Assert.Equal(LocationType.OutOfGame, vortex.OwnerLocationController.LocationType);
        }

        [Fact]
        public void FlexingDaggerCutsNextBreachCostByThree()
        {
            var gc = Start(out var brama, out _, "FlexingDagger");
            var second = brama.BreachControllers.ElementAt(1);
            var third = brama.BreachControllers.ElementAt(2);
            int open = (int)second.OpenCost, thirdOpen = (int)third.OpenCost;
            var dagger = Play(gc, brama, "FlexingDagger");
            Assert.Equal(open - 3, second.OpenCost);
            // While the dagger is in play, every unopened breach costs 3 less.
            Assert.Equal(thirdOpen - 3, third.OpenCost);
            // Brama is given exactly the reduced cost so that opening the breach leaves 0 aether.
            TestGame.Exhaust(gc.DoAction(gc.GainAether(null, brama, open - 3)));
            var use = TestGame.Offers<BreachActivation>(gc).First(a => a.BreachToActivate == second);
            // The argument true asks the breach activation to open the breach.
            use.GiveInfo(true);
            TestGame.Use(use);
            Assert.True(second.IsOpen);
            Assert.Equal(0, Aether(brama));
            // After one breach opens, the third breach goes back to full cost. The dagger stays in
            // play.
            Assert.Equal(thirdOpen, third.OpenCost);
            Assert.True(dagger.OwnerLocationController.IsPlayArea);
        }

        [Fact]
        public void FlexingDaggerDestroyedForOneDamage()
        {
            var gc = Start(out var brama, out _, "FlexingDagger");
            int life = (int)gc.NemesisController.Life;
            // Pick 1 takes the destroy branch, which deals 1 damage to the nemesis and removes the
            // dagger from the game.
            Answer(gc, 1);
            var dagger = Play(gc, brama, "FlexingDagger");
            Assert.Equal(life - 1, gc.NemesisController.Life);
            Assert.Equal(LocationType.OutOfGame, dagger.OwnerLocationController.LocationType);
        }

        [Fact]
        public void FocusingOrbFocusesAnyBreachOrHealsGravehold()
        {
            var gc = Start(out var brama, out var mist, "FocusingOrb");
            var mistSecond = mist.BreachControllers.ElementAt(1);
            // with Gravehold unhurt, focusing is the only choice
            Answer(gc, 3);
            Play(gc, brama, "FocusingOrb");
            Assert.Equal(0, mistSecond.Rotation);
            Hurt(gc, gc.GraveholdController, 3);
            int life = (int)gc.GraveholdController.Life;
            // Gravehold was hurt by 3 first, so pick 1 heals it back by 3 and destroys the orb.
            Answer(gc, 1);
            var orb = Play(gc, brama, "FocusingOrb");
            Assert.Equal(life + 3, gc.GraveholdController.Life);
            Assert.Equal(LocationType.OutOfGame, orb.OwnerLocationController.LocationType);
        }

        [Fact]
        public void MagesTalismanChargesOwnerAndAlly()
        {
            var gc = Start(out var brama, out var mist, "MagesTalisman");
            Play(gc, brama, "MagesTalisman");
            Assert.Equal(1, brama.Charges);
            Assert.Equal(1, mist.Charges);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(5)]
        [InlineData(-1)]
        public void MoltenHammerChargesThenMayDestroyHandOrDiscardTop(int pick)
        {
            var gc = Start(out var brama, out var mist, "MoltenHammer");
            // Mist's top hand card is moved to Mist's discard so a discard top card is available
            // to destroy.
            var top = mist.Hand.TopCard;
            TestGame.Exhaust(gc.DoAction(gc.MoveCard(mist, top, mist.Discard, MoveCardReason.DiscardPlayerCard)));
            var hand = brama.Hand.CardControllers.ToList();
            Answer(gc, pick);
            Play(gc, brama, "MoltenHammer");
            Assert.Equal(1, brama.Charges);
            var destroyed = gc.FindCardControllers(c => c.OwnerLocationController.LocationType == LocationType.OutOfGame).ToList();
            // The assertion expects choices to list Brama's hand cards first and the discard top
            // card after them. A pick of -1 destroys nothing and leaves nothing out of game.
            Assert.Equal(pick < 0 ? new CardController[0] : new[] { pick < hand.Count ? hand[pick] : top }, destroyed);
        }

        [Fact]
        public void StaffOfWondersFocusesTwiceAndHealsWhenWornOut()
        {
            var gc = Start(out var brama, out _, "StaffOfWonders");
            var third = brama.BreachControllers.ElementAt(2);
            // Brama drops from 10 to 7, so later healing can be measured.
            Hurt(gc, brama, 3);
            // Picks 1 then 0: the first play focuses the third breach, leaving durability at 1 and
            // life at 7.
            Answer(gc, 1, 0);
            var staff = Play(gc, brama, "StaffOfWonders");
            Assert.Equal(0, third.Rotation);
            Assert.Equal(1, staff.Durability);
            Assert.Equal(7, brama.Life);
            Play(gc, ToHand(gc, brama, staff));
            Assert.True(brama.BreachControllers.ElementAt(1).IsOpen);
            // The second play wears the staff out. It opens the second breach, heals 2 (7 → 9) and
            // removes the staff from the game.
            Assert.Equal(9, brama.Life);
            Assert.Equal(LocationType.OutOfGame, staff.OwnerLocationController.LocationType);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(-1)]
        public void TemporalHelixCastsAnAllysPreppedSpell(int pick)
        {
            var gc = Start(out var brama, out var mist, "TemporalHelix", "Blaze");
            var blaze = TestGame.GiveCard(gc, mist, "Blaze").ToSpell();
            // Mist's Blaze is prepped directly through gc.PrepSpell rather than during Mist's
            // turn.
            TestGame.Exhaust(gc.DoAction(gc.PrepSpell(mist, mist, blaze, mist.BreachControllers.First())));
            int life = (int)gc.NemesisController.Life;
            Answer(gc, pick);
            Play(gc, brama, "TemporalHelix");
            // Pick 0 casts Blaze for 2 and pick -1 declines. The spell stays in Mist's breach in
            // both cases.
            Assert.Equal(pick < 0 ? life : life - 2, gc.NemesisController.Life);
            Assert.True(blaze.OwnerLocationController.IsBreach);
        }

        [Fact]
        public void UnstablePrismPlaysAGemTwiceThenDestroysIt()
        {
            var gc = Start(out var brama, out _, "UnstablePrism");
            var crystal = brama.Hand.PlayerCardControllers.First(c => c.Identifier == "Crystal");
            Play(gc, brama, "UnstablePrism");
            Assert.Equal(2, brama.AetherUnrestricted);
            // The first play uses the starting Crystal: it counts twice for 2 unrestricted aether
            // and is then destroyed.
            Assert.Equal(LocationType.OutOfGame, crystal.OwnerLocationController.LocationType);
            Answer(gc, 1);
            Play(gc, brama, "UnstablePrism");
            // The second play (pick 1) brings the total to 4, and three gems are still in Brama's
            // hand.
            Assert.Equal(4, Aether(brama));
            Assert.Equal(3, brama.Hand.PlayerCardControllers.Count(c => c.IsGem));
        }
    }
}

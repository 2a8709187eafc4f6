/*
 * Checks rules kept by the model classes by driving real games through the engine: how the nemesis
 * deck is built and stacked, that restarted games shuffle and draw random numbers the same way,
 * how given nemesis cards order the deck, how gem-only aether is spent, how breach costs change as
 * a breach turns, and how a spell's damage bonus is stored on its card. Each test starts its own
 * game through the TestGame helpers, so no state is shared between tests.
 */
using System.Linq;
using Xunit;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Engine.Tests
{
    /// <summary>
    /// The rules the model classes carry, run through the engine.
    /// </summary>
    public class ModelTests
    {
        [Fact]
        public void NemesisDeckHoldsItsOwnCardsAndBasicCardsPerTierStackedByTier()
        {
            var gc = TestGame.Start("CarapaceQueen", new[] { "Brama", "Mist" });
            var deck = gc.Game.Nemesis.Deck.Cards.Cast<NemesisCard>().ToList();
            // Cards is reversed so the list reads from the top; comparing it with its ascending
            // sort passes only if every tier 1 card lies above every tier 2 card, and tier 2 above
            // tier 3.
            var tiersFromTop = deck.Select(c => c.Tier).Reverse().ToList();

            Assert.Equal(tiersFromTop.OrderBy(t => t), tiersFromTop);
            Assert.Equal(9, deck.Count(c => c.NemesisIdentifier == "CarapaceQueen"));
            foreach (int tier in new[] { 1, 2, 3 })
            {
                // Basic cards have no NemesisIdentifier, which is how they are told apart from the
                // nine cards of the nemesis itself.
                Assert.Equal(3, deck.Count(c => c.Tier == tier && c.NemesisIdentifier == null));
            }
        }

        [Fact]
        public void EveryRestartRepeatsTheFirstMatch()
        {
            var first = new Game("Rageborne", new[] { "Brama", "Mist" }, TestGame.Supply, 5);
            // The match and the restart are both built from the same first game, so equal strings
            // mean a copy repeats the same shuffles; the last assertion checks that a copy of a
            // copy does too.
            string match = Shuffled(new Game(first, true));
            var restart = new Game(first, true);

            Assert.Equal(match, Shuffled(restart));
            Assert.Equal(match, Shuffled(new Game(restart, true)));
        }

        /// <summary>
        /// The shuffled decks of a game once started, and its next random number.
        /// </summary>
        private static string Shuffled(Game game)
        {
            var gc = TestGame.Start(game, false);
            // Joins the nemesis deck, the turn order deck and each mage's deck in that fixed
            // order, then appends the next random number, so two strings match only if every
            // shuffle and the random state after setup match.
            return string.Join(",", gc.Game.Nemesis.Deck.Cards.Concat(gc.Game.TurnOrderDeck.Cards).Concat(gc.Game.Mages.SelectMany(m => m.Deck.Cards)).Select(c => c.Identifier)) + " " + gc.Game.RNG.Next();
        }

        [Fact]
        public void GivenNemesisCardsMakeTheDeckInTheirOrder()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Brama" }, new[] { "Vex", "Devastate", "Needlemaw" });

            // Once the game has started, Vex, the first name given, is no longer in the deck; the
            // rest follow in the given order with the last element of Cards on top, as the TopCard
            // check confirms.
            Assert.Equal(new[] { "Needlemaw", "Devastate" }, gc.Game.Nemesis.Deck.Cards.Select(c => c.Identifier));
            Assert.Equal("Devastate", gc.Game.Nemesis.Deck.TopCard.Identifier);
        }

        [Fact]
        public void RestrictedAetherIsSpentOnlyOnItsTypeAndFirst()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Brama" });
            var mage = TestGame.RunToMain(gc, "Brama");
            // One gem-only aether and one unrestricted aether are kept in separate counts.
            TestGame.Do(gc, gc.GainAether(mage, mage, 1, AetherType.Gem));
            TestGame.Do(gc, gc.GainAether(mage, mage, 1));
            Assert.Equal(1, mage.AetherForGems);
            Assert.Equal(1, mage.AetherUnrestricted);

            // A spend limited to gems takes the gem-only aether first, leaving the unrestricted
            // unit untouched.
            TestGame.Do(gc, gc.SpendAether(mage, mage, 1, new[] { AetherType.Gem }));
            Assert.Equal(0, mage.AetherForGems);
            Assert.Equal(1, mage.AetherUnrestricted);

            TestGame.Do(gc, gc.GainAether(mage, mage, 1, AetherType.Gem));
            // With one gem-only and one unrestricted aether, a spell spend of 2 can use only the
            // unrestricted unit: the total drops from 2 to 1 and the gem-only unit stays.
            TestGame.Do(gc, gc.SpendAether(mage, mage, 2, new[] { AetherType.Spell }));
            Assert.Equal(1, mage.AetherTotal);
            Assert.Equal(1, mage.AetherForGems);
        }

        [Fact]
        public void BreachCostsFollowItsRotationUntilItIsOpened()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Brama" });
            var mage = TestGame.RunToMain(gc, "Brama");
            // Breach 2 starts at rotation 1, where focusing costs 2 and opening costs 4.
            var breach = mage.BreachControllers.Single(b => b.Number == 2);
            Assert.Equal(1, breach.Rotation);
            Assert.Equal(2, breach.FocusCost);
            Assert.Equal(4, breach.OpenCost);

            TestGame.Do(gc, gc.GainAether(mage, mage, 4));
            var focus = TestGame.Offers<BreachActivation>(gc).Single(a => a.BreachToActivate == breach);
            // false asks for a focus: it spends 2 of the 4 aether and turns the breach to rotation
            // 0, where focusing is no longer offered and opening costs 2.
            focus.GiveInfo(false);
            TestGame.Use(focus);
            Assert.Equal(0, breach.Rotation);
            Assert.Null(breach.FocusCost);
            Assert.Equal(2, breach.OpenCost);

            var open = TestGame.Offers<BreachActivation>(gc).Single(a => a.BreachToActivate == breach);
            // true asks for an open: the remaining 2 aether exactly pays the new open cost,
            // leaving 0.
            open.GiveInfo(true);
            TestGame.Use(open);
            Assert.True(breach.IsOpen);
            Assert.Null(breach.OpenCost);
            Assert.Equal(0, mage.AetherTotal);
        }

        [Fact]
        public void CardPropertyKeepsASpellsDamageBonus()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Brama" });
            var mage = TestGame.RunToMain(gc, "Brama");
            var spark = mage.Hand.PlayerCardControllers.First(c => c.Identifier == "Spark") as SpellPlayerCardController;

            // Two increases of 1 take Spark's damage to 3, and the card property keeps the running
            // bonus of 2.
            TestGame.Do(gc, gc.IncreaseSpellDamage(mage, spark, 1));
            TestGame.Do(gc, gc.IncreaseSpellDamage(mage, spark, 1));

            Assert.Equal(3, spark.Damage);
            Assert.Equal(2, spark.Card.GetPropertyInt("VortexDamageIncreaseKey", 0));
        }
    }
}

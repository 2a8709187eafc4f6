/*
 * Drives whole games through TestGame and the GameController. Each test starts from a nemesis and
 * a list of mages, and sometimes a list of nemesis card identifiers. It then runs states until a
 * predicate holds and checks life, card locations, tokens and the ending. NextTurn advances to the
 * next turn's start, and PutInPlay plays a nemesis card through the engine's own action. Record
 * and Answer replace callbacks on the controller, so they affect only states that run after they
 * are installed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Handelabra.AeonsEnd;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;

namespace Engine.Tests
{
    /// <summary>
    /// A whole game's flow: the turn order deck, the mage and nemesis turns, damage, exhaustion,
    /// the four endings and the difficulty life values. Only the starter cards and plain nemesis
    /// cards are used.
    /// </summary>
    public class GameFlowTests
    {
        /// <summary>
        /// The default two mages for tests that do not care about the party.
        /// </summary>
        private static readonly string[] Two = { "Brama", "Mist" };

        [Theory]
        [InlineData(1, "MageOne,MageOne,MageOne,MageOne,Nemesis,Nemesis")]
        [InlineData(2, "MageOne,MageOne,MageTwo,MageTwo,Nemesis,Nemesis")]
        [InlineData(3, "MageOne,MageThree,MageTwo,Nemesis,Nemesis,Wild")]
        [InlineData(4, "MageFour,MageOne,MageThree,MageTwo,Nemesis,Nemesis")]
        public void TurnOrderDeckHasEachMageCountsCards(int mages, string cards)
        {
            var gc = TestGame.Start("Rageborne", new[] { "Brama", "Mist", "Jian", "Kadir" }.Take(mages).ToArray());
            var deck = gc.TurnOrderDeck.TurnOrderCardControllers.ToList();
            // Sorting the enum names ordinally gives a stable string to compare with the
            // InlineData lists. For example, with three mages the deck is expected to hold one
            // card per mage, a Wild and two Nemesis cards.
            Assert.Equal(cards, string.Join(",", deck.Select(c => c.TurnOrder.ToString()).OrderBy(s => s, StringComparer.Ordinal)));
            // Each non-wild card must point at its owner: Nemesis cards at the nemesis, and a
            // MageN card at the mage whose index is its distance from MageOne in the enum.
            Assert.All(deck.Where(c => c.TurnOrder != TurnOrder.Wild), c => Assert.Equal(
                c.TurnOrder == TurnOrder.Nemesis ? gc.NemesisController : gc.MageControllers.ElementAt((int)c.TurnOrder - (int)TurnOrder.MageOne), c.AssociatedTurnTakerController));
        }

        [Fact]
        public void TurnsFollowTheDeckWildIsChosenAndEmptyDeckIsReshuffled()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Brama", "Mist", "Jian" }, new[] { "Needlemaw", "Needlemaw", "Needlemaw", "Needlemaw" });
            var third = gc.MageControllers.ElementAt(2);
            // Any turn-taker choice answers index 2, so the Wild card is expected to go to the
            // third mage; every other choice answers 0.
            Answer(gc, a => a is SelectTurnTakerActivation ? 2 : 0);
            // The deck's list is reversed because its last card is treated as the top. A Wild card
            // maps to the third mage, per the answer set above.
            var expected = gc.TurnOrderDeck.TurnOrderCardControllers.Reverse()
                .Select(c => c.TurnOrder == TurnOrder.Wild ? third : c.AssociatedTurnTakerController).ToList();
            var seen = new List<TurnTakerController>();
            // Six turns use up all six turn order cards.
            for (int i = 0; i < 6; i++)
            {
                seen.Add(NextTurn(gc));
            }
            Assert.Equal(expected, seen);
            Assert.Equal(third, gc.TurnOrderDiscard.TurnOrderCardControllers.Single(c => c.TurnOrder == TurnOrder.Wild).AssociatedTurnTakerController);

            // A seventh turn needs the discard shuffled back in: after one draw the deck holds 5
            // and the discard 1.
            NextTurn(gc);
            Assert.Equal(5, gc.TurnOrderDeck.NumberOfCards);
            Assert.Equal(1, gc.TurnOrderDiscard.NumberOfCards);
            var wild = gc.TurnOrderCards.Single(c => c.TurnOrder == TurnOrder.Wild);
            // The Wild card keeps the third mage only if it is the card just drawn into the
            // discard; back in the deck it has no turn taker.
            Assert.Equal(wild.OwnerLocationController == gc.TurnOrderDiscard ? third : null, wild.AssociatedTurnTakerController);
        }

        [Fact]
        public void CastingCastsAPreppedSpellAtTheChosenTargetAndDiscardsIt()
        {
            var gc = TestGame.Start("Rageborne", Two, new[] { "Needlemaw", "Needlemaw", "Needlemaw", "Needlemaw" });
            // The minion is put in play before Brama's turn so that it is there as a target.
            var minion = PutInPlay(gc, "Needlemaw");
            var brama = TestGame.RunToMain(gc, "Brama");
            var spark = brama.Hand.PlayerCardControllers.First(c => c.Identifier == "Spark");
            var prep = TestGame.Offers<PrepSpellActivation>(gc).Single(a => a.SpellToPrep == spark);
            prep.GiveInfo(brama.BreachControllers.First());
            TestGame.Use(prep);
            Assert.Equal(brama.BreachControllers.First(), spark.OwnerLocationController);

            // Runs through the turn until Brama is in the casting state and a cast is actually
            // offered.
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == brama && TestGame.Offers<CastSpellActivation>(g).Any());
            var cast = TestGame.Offers<CastSpellActivation>(gc).Single();
            // The nemesis is a valid target, but the minion is chosen.
            Assert.Contains(gc.NemesisController, cast.FindValidDamageTargets());
            int nemesisLife = gc.NemesisController.Life.Value;
            cast.GiveInfo(minion);
            TestGame.Use(cast);
            // The Needlemaw is expected at 4 life, with no damage reaching the nemesis.
            Assert.Equal(4, minion.Life);
            Assert.Equal(nemesisLife, gc.NemesisController.Life);
            Assert.True(spark.OwnerLocationController.IsDiscard);
        }

        [Fact]
        public void MinionAtZeroLifeIsDiscardedAndSpellDamagesTheNemesis()
        {
            var gc = TestGame.Start("Rageborne", Two, new[] { "Needlemaw", "Needlemaw", "Needlemaw", "Needlemaw" });
            var minion = PutInPlay(gc, "Needlemaw");
            var brama = TestGame.RunToMain(gc, "Brama");
            var spark = brama.Hand.PlayerCardControllers.First(c => c.Identifier == "Spark");
            // Damage is dealt directly rather than through a cast. 5 damage sends the minion to
            // the nemesis discard.
            TestGame.Exhaust(gc.DealDamage(spark, brama, 5, minion));
            Assert.True(minion.OwnerLocationController.IsDiscard);
            int life = gc.NemesisController.Life.Value;
            // The nemesis loses exactly the 3 dealt.
            TestGame.Exhaust(gc.DealDamage(spark, brama, 3, gc.NemesisController));
            Assert.Equal(life - 3, gc.NemesisController.Life);
        }

        [Fact]
        public void MainPhasePlaysGemsGainsAChargeFocusesAndPrepsIntoTheFocusedBreach()
        {
            var gc = TestGame.Start("Rageborne", Two, new[] { "Needlemaw", "Needlemaw", "Needlemaw", "Needlemaw" });
            var brama = TestGame.RunToMain(gc, "Brama");
            // Plays every card offered; the expected result is four cards in play worth 4 aether
            // in total.
            foreach (var play in TestGame.Offers<PlayCardActivation>(gc))
            {
                TestGame.Use(play);
            }
            Assert.Equal(4, brama.AetherTotal);
            Assert.Equal(4, brama.PlayArea.NumberOfCards);

            // Gaining a charge is expected to cost 2 aether: 4 leaves 2.
            TestGame.Use(TestGame.Offers<GainChargeActivation>(gc).Single());
            Assert.Equal(1, brama.Charges);
            Assert.Equal(2, brama.AetherTotal);

            var second = brama.BreachControllers.ElementAt(1);
            var spark = brama.Hand.PlayerCardControllers.Single(c => c.Identifier == "Spark");
            var prep = TestGame.Offers<PrepSpellActivation>(gc).Single();
            // Before being focused, the second breach is not a valid place to prep the spell.
            Assert.False(prep.IsValidBreachPlacement(second));
            var breach = TestGame.Offers<BreachActivation>(gc).Single(a => a.BreachToActivate == second);
            // false means focus rather than open. It spends the last 2 aether and leaves the
            // breach closed, but it makes the breach a valid prep target.
            breach.GiveInfo(false);
            TestGame.Use(breach);
            Assert.Equal(0, brama.AetherTotal);
            Assert.False(second.IsOpen);
            Assert.True(prep.IsValidBreachPlacement(second));
            prep.GiveInfo(second);
            TestGame.Use(prep);
            Assert.Equal(second, spark.OwnerLocationController);
            // With no aether left, no charge is offered.
            Assert.Empty(TestGame.Offers<GainChargeActivation>(gc));
        }

        [Fact]
        public void MainPhaseOpensABreachAndBuysFromTheSupply()
        {
            var gc = TestGame.Start("Rageborne", Two, new[] { "Needlemaw", "Needlemaw", "Needlemaw", "Needlemaw" });
            var brama = TestGame.RunToMain(gc, "Brama");
            // Grants 7 aether directly, with no source card, so that there is enough to open a
            // breach and buy.
            TestGame.Exhaust(gc.DoAction(gc.GainAether(null, brama, 7)));
            var second = brama.BreachControllers.ElementAt(1);
            var breach = TestGame.Offers<BreachActivation>(gc).Single(a => a.BreachToActivate == second);
            // true means open. The cost is read from the breach, taken as 4 when it has none.
            breach.GiveInfo(true);
            TestGame.Use(breach);
            Assert.True(second.IsOpen);
            Assert.Equal(7 - second.Breach.OpenCost.GetValueOrDefault(4), brama.AetherTotal);
            // An open breach is no longer offered for activation.
            Assert.DoesNotContain(TestGame.Offers<BreachActivation>(gc), a => a.BreachToActivate == second);

            var buy = TestGame.Offers<SupplyPileActivation>(gc).First(a => a.PlayerCardToGain.Identifier == "AmethystShard");
            int before = brama.AetherTotal;
            var card = buy.PlayerCardToGain;
            TestGame.Use(buy);
            // Buying takes the card's cost out of the aether and puts the card in Brama's discard.
            Assert.Equal(before - card.Cost, brama.AetherTotal);
            Assert.Equal(brama.Discard, card.OwnerLocationController);
        }

        [Fact]
        public void AbilityIsOfferedOnlyWhenChargedAndUsesTheCharges()
        {
            var gc = TestGame.Start("Rageborne", Two, new[] { "Needlemaw", "Needlemaw", "Needlemaw", "Needlemaw" });
            var brama = TestGame.RunToMain(gc, "Brama");
            Assert.Empty(TestGame.Offers<AbilityActivation>(gc));
            // Sets the charges to exactly what the ability needs, which is the point where it
            // first appears.
            TestGame.Exhaust(gc.DoAction(gc.AdjustCharges(null, brama, brama.AbilityRequiredCharges)));
            var ability = TestGame.Offers<AbilityActivation>(gc).Single(a => a.MageToUseAbility == brama);
            TestGame.Use(ability);
            // Using the ability spends every charge, so it is not offered again.
            Assert.Equal(0, brama.Charges);
            Assert.Empty(TestGame.Offers<AbilityActivation>(gc));
        }

        [Fact]
        public void EndOfTurnDiscardsPlayedCardsDrawsUpToFiveAndTurnsTheDiscardIntoTheDeck()
        {
            var gc = TestGame.Start("Rageborne", Two, new[] { "Needlemaw", "Needlemaw", "Needlemaw", "Needlemaw" });
            var brama = TestGame.RunToMain(gc, "Brama");
            foreach (var play in TestGame.Offers<PlayCardActivation>(gc))
            {
                TestGame.Use(play);
            }
            var played = brama.PlayArea.CardControllers.ToList();
            // The four cards at the top of the deck (the end of the list) are the ones the draw
            // should take.
            var top = brama.Deck.CardControllers.Reverse().Take(4).ToList();
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.DetermineNextTurn));
            Assert.Equal(0, brama.AetherTotal);
            Assert.All(played, c => Assert.Equal(brama.Discard, c.OwnerLocationController));
            // One card was left in hand after four were played. Drawing four more gives 5 and
            // leaves 1 card in the deck.
            Assert.Equal(5, brama.Hand.NumberOfCards);
            Assert.All(top, c => Assert.Equal(brama.Hand, c.OwnerLocationController));
            Assert.Equal(1, brama.Deck.NumberOfCards);
            // A single knowledge journal entry must cover all four drawn cards.
            Assert.Contains(gc.Game.Journal.JournalEntries.OfType<NewCardKnowledgeJournalEntry>(), e => top.All(c => e.CardsWithNewKnowledge.Contains(c.Card)));

            TestGame.RunToMain(gc, "Brama");
            foreach (var play in TestGame.Offers<PlayCardActivation>(gc))
            {
                TestGame.Use(play);
            }
            // Brama's card count is taken before the turn ends, so it can be compared after the
            // reshuffle.
            int total = brama.Deck.NumberOfCards + brama.Discard.NumberOfCards + brama.PlayArea.NumberOfCards + brama.Hand.NumberOfCards;
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.EndOfTurn) && g.MageController == brama);
            Assert.Equal(5, brama.Hand.NumberOfCards);
            Assert.Equal(0, brama.Discard.NumberOfCards);
            // Drawing five with only one card in the deck forces the discard into the deck, so the
            // discard ends empty. Every card not in hand ends in the deck.
            Assert.Equal(total - 5, brama.Deck.NumberOfCards);
        }

        [Fact]
        public void NemesisTurnRunsMinionsTicksPowersThenPlaysTheTopCard()
        {
            // This nemesis list holds a minion, a power and two Devastates.
            var gc = TestGame.Start("Rageborne", Two, new[] { "Needlemaw", "EyeOfNothing", "Devastate", "Devastate" });
            var actions = Record(gc);
            PutInPlay(gc, "Needlemaw");
            var eye = PutInPlay(gc, "EyeOfNothing");
            // The power enters with 2 counters and is expected to tick to 1 on the nemesis turn.
            Assert.Equal(2, eye.PowerCount);
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.StartOfTurn) && g.TurnTakerController == g.NemesisController);
            int gravehold = gc.GraveholdController.Life.Value;
            int fury = gc.NemesisController.Tokens;
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.EndOfTurn));
            // Gravehold is expected to lose 2 and then 5 over one nemesis turn, 7 in all. The card
            // played from the top then lands in the discard.
            Assert.Equal(gravehold - 2 - 5, gc.GraveholdController.Life);
            Assert.Equal(1, eye.PowerCount);
            Assert.Equal(1, gc.NemesisController.Discard.NumberOfCards);

            // Runs until the nemesis ends a turn with an empty deck. By then the power has
            // resolved into the discard, with two unleashes each adding one token.
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.EndOfTurn) && g.TurnTakerController == g.NemesisController && g.NemesisController.Deck.NumberOfCards == 0);
            Assert.Equal(gc.NemesisController.Discard, eye.OwnerLocationController);
            Assert.Equal(2, actions.OfType<UnleashAction>().Count());
            Assert.Equal(fury + 2, gc.NemesisController.Tokens);
        }

        [Fact]
        public void MagePaysAPowersToDiscardCost()
        {
            var gc = TestGame.Start("Rageborne", Two, new[] { "Needlemaw", "EyeOfNothing", "Devastate", "Devastate" });
            var eye = PutInPlay(gc, "EyeOfNothing");
            var brama = TestGame.RunToMain(gc, "Brama");
            // A power's discard cost is not offered without aether; with 7 aether paying it leaves
            // 1.
            Assert.Empty(TestGame.Offers<DiscardPowerCardActivation>(gc));
            TestGame.Exhaust(gc.DoAction(gc.GainAether(null, brama, 7)));
            TestGame.Use(TestGame.Offers<DiscardPowerCardActivation>(gc).Single());
            Assert.Equal(1, brama.AetherTotal);
            Assert.Equal(gc.NemesisController.Discard, eye.OwnerLocationController);
        }

        [Fact]
        public void NemesisWithAnEmptyDeckUnleashesThreeTimes()
        {
            // The only nemesis card goes into play, so the next nemesis draw finds an empty deck.
            var gc = TestGame.Start("Rageborne", Two, new[] { "Needlemaw" });
            PutInPlay(gc, "Needlemaw");
            var actions = Record(gc);
            // HasRunCurrentState makes the loop wait until the draw state has actually run, not
            // just been entered.
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Draw) && g.TurnTakerController == g.NemesisController && g.HasRunCurrentState);
            Assert.Equal(3, actions.OfType<UnleashAction>().Count());
            Assert.False(gc.IsGameOver);
        }

        [Fact]
        public void ExhaustedMageHurtsGraveholdUnleashesLosesABreachAndCharges()
        {
            var gc = TestGame.Start("Rageborne", Two, new[] { "Needlemaw", "Needlemaw", "Needlemaw", "Needlemaw" });
            var brama = TestGame.RunToMain(gc, "Brama");
            // Gives Brama 2 charges so that losing them on exhaustion shows up.
            TestGame.Exhaust(gc.DoAction(gc.AdjustCharges(null, brama, 2)));
            var actions = Record(gc);
            int gravehold = gc.GraveholdController.Life.Value;
            int fury = gc.NemesisController.Tokens;
            // The damage exceeds Brama's life by 3, and Gravehold loses 6, twice the excess. The
            // exhaustion also brings two unleashes, removes a breach (4 to 3) and clears the
            // charges.
            TestGame.Exhaust(gc.DealDamage(gc.NemesisController, gc.NemesisController, brama.Life.Value + 3, brama));
            Assert.True(brama.IsExhausted);
            Assert.Equal(gravehold - 6, gc.GraveholdController.Life);
            Assert.Equal(2, actions.OfType<UnleashAction>().Count());
            Assert.Equal(fury + 2, gc.NemesisController.Tokens);
            Assert.Equal(3, brama.BreachControllers.Count());
            Assert.Equal(0, brama.Charges);
            Assert.False(gc.IsGameOver);

            // Further damage to an exhausted mage still reaches Gravehold doubled: 2 more damage
            // costs 4, bringing the total loss to 10.
            TestGame.Exhaust(gc.DealDamage(gc.NemesisController, gc.NemesisController, 2, brama));
            Assert.Equal(gravehold - 10, gc.GraveholdController.Life);
        }

        [Fact]
        public void NemesisDestroyedWins()
        {
            var gc = TestGame.Start("Rageborne", Two, new[] { "Needlemaw", "Needlemaw", "Needlemaw", "Needlemaw" });
            var brama = TestGame.RunToMain(gc, "Brama");
            var spark = brama.Hand.PlayerCardControllers.First(c => c.Identifier == "Spark");
            var prep = TestGame.Offers<PrepSpellActivation>(gc).Single();
            prep.GiveInfo(brama.BreachControllers.First());
            TestGame.Use(prep);
            // The nemesis is set to 1 life so that the one Spark cast finishes it.
            gc.NemesisController.DamageTarget.SetLife(1);
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == brama && TestGame.Offers<CastSpellActivation>(g).Any());
            var cast = TestGame.Offers<CastSpellActivation>(gc).Single();
            cast.GiveInfo(gc.NemesisController);
            TestGame.Use(cast);
            Assert.Equal(EndingResult.WinNemesisDestroyed, gc.GameOverEndingResult);
            // Once the game is over, the controller does not offer a next state.
            Assert.False(gc.IsReadyToEnterNextState);
        }

        [Fact]
        public void NemesisOutOfCardsWinsOnlyWithNoMinionOrPowerInPlay()
        {
            var gc = TestGame.Start("Rageborne", Two, new[] { "Devastate" });
            // The single Devastate has been drawn, but the game is not yet over at the end of that
            // draw state.
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Draw) && g.TurnTakerController == g.NemesisController && g.HasRunCurrentState);
            Assert.False(gc.IsGameOver);
            // A never-true predicate, bounded by 1, advances just far enough for the out-of-cards
            // check to end the game.
            TestGame.RunUntil(gc, g => false, 1);
            Assert.Equal(EndingResult.WinNemesisNoCards, gc.GameOverEndingResult);

            // With a minion still in play, an empty nemesis deck does not end the game.
            gc = TestGame.Start("Rageborne", Two, new[] { "Needlemaw", "Devastate" });
            PutInPlay(gc, "Needlemaw");
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.EndOfTurn) && g.TurnTakerController == g.NemesisController);
            Assert.Equal(0, gc.NemesisController.Deck.NumberOfCards);
            Assert.False(gc.IsGameOver);
        }

        [Fact]
        public void GraveholdDestroyedLoses()
        {
            var gc = TestGame.Start("Rageborne", Two, new[] { "Devastate", "Devastate" });
            // Gravehold starts at 5 so that the two Devastates can destroy it. Its life is
            // expected to stop at 0.
            gc.GraveholdController.DamageTarget.SetLife(5);
            TestGame.RunUntil(gc, g => false);
            Assert.Equal(EndingResult.LoseGraveholdDestroyed, gc.GameOverEndingResult);
            Assert.Equal(0, gc.GraveholdController.Life);
        }

        [Fact]
        public void AllMagesExhaustedLosesButASoloMageFightsOn()
        {
            var gc = TestGame.Start("Rageborne", Two, new[] { "Needlemaw", "Needlemaw" });
            // The game must still be running before each exhaustion, so only the last mage's
            // exhaustion ends it.
            foreach (var mage in gc.MageControllers)
            {
                Assert.False(gc.IsGameOver);
                TestGame.Exhaust(gc.DealDamage(gc.NemesisController, gc.NemesisController, mage.Life.Value, mage));
            }
            Assert.Equal(EndingResult.LoseMagesExhausted, gc.GameOverEndingResult);

            // A single mage who is exhausted does not end the game.
            gc = TestGame.Start("Rageborne", new[] { "Brama" }, new[] { "Needlemaw", "Needlemaw" });
            var brama = gc.MageControllers.Single();
            TestGame.Exhaust(gc.DealDamage(gc.NemesisController, gc.NemesisController, brama.Life.Value, brama));
            Assert.True(brama.IsExhausted);
            Assert.False(gc.IsGameOver);
        }

        [Theory]
        [InlineData(Difficulty.Beginner, 35, 60, 12, false)]
        [InlineData(Difficulty.Standard, 30, 65, 10, false)]
        [InlineData(Difficulty.Veteran, 30, 70, 10, false)]
        [InlineData(Difficulty.Expert, 30, 70, 10, true)]
        [InlineData(Difficulty.Extinction, 25, 80, 8, true)]
        public void DifficultySetsLifeValues(Difficulty difficulty, int gravehold, int nemesis, int mage, bool increased)
        {
            var gc = TestGame.Start("Rageborne", Two, difficulty: difficulty);
            Assert.Equal(gravehold, gc.GraveholdController.Life);
            Assert.Equal(nemesis, gc.NemesisController.Life);
            Assert.All(gc.MageControllers, m => Assert.Equal(mage, m.Life));
            // Only Expert and Extinction mark the nemesis as increased difficulty.
            Assert.Equal(increased, gc.NemesisController.Nemesis.IncreasedDifficulty);
        }

        /// <summary>
        /// Runs to the start of the next turn and returns whose turn it is.
        /// </summary>
        private static TurnTakerController NextTurn(GameController gc)
        {
            // The turn index is saved, and the run waits for both a new index and StartOfTurn, so
            // the current turn's own start cannot match.
            int turn = gc.TurnIndex;
            TestGame.RunUntil(gc, g => g.TurnIndex != turn && g.IsCurrentState(StateType.StartOfTurn));
            return gc.TurnTakerController;
        }

        /// <summary>
        /// Plays the nemesis deck's card with this identifier the engine's own way.
        /// </summary>
        private static NemesisCardController PutInPlay(GameController gc, string identifier)
        {
            // First throws unless a card with this identifier is still in the nemesis deck.
            var card = gc.NemesisController.Deck.CardControllers.Cast<NemesisCardController>().First(c => c.Identifier == identifier);
            // Playing through DoAction and PlayCard runs the card's normal play effects rather
            // than just moving it.
            TestGame.Exhaust(gc.DoAction(gc.PlayCard(gc.NemesisController, card)));
            return card;
        }

        /// <summary>
        /// Every action performed from now on.
        /// </summary>
        private static List<GameAction> Record(GameController gc)
        {
            var actions = new List<GameAction>();
            // Asks to be told about every action, not a filtered set.
            gc.OnShouldNotifyDidPerformActionInvoker = a => true;
            gc.OnDidPerformActionInvoker = a =>
            {
                actions.Add(a);
                // An empty enumerator means the callback adds no steps of its own to the action.
                return Enumerable.Empty<object>().GetEnumerator();
            };
            return actions;
        }

        /// <summary>
        /// Answers exclusive choices with the index the function gives for each selection.
        /// </summary>
        private static void Answer(GameController gc, Func<Activation, int> pick)
        {
            // Replaces any earlier handler; each exclusive group is then resolved by AnswerGroup.
            gc.OnExclusiveActivationInvoker = (activations, group) => AnswerGroup(gc, group, pick);
        }

        private static IEnumerator AnswerGroup(GameController gc, ActivationGroup group, Func<Activation, int> pick)
        {
            // Keeps answering until the group finishes or the game ends partway through.
            while (!group.IsFinished && !gc.IsGameOver)
            {
                var activation = group.Activations.FirstOrDefault(a => a.CanBeUsedByView);
                if (activation == null)
                {
                    // Stops when nothing is usable, so the loop cannot spin on a group it cannot
                    // advance.
                    break;
                }
                if (activation is ISelectionActivation selection)
                {
                    // Passes -1 when a selection has no choices, otherwise the index the function
                    // picks.
                    selection.GiveInfo(selection.NumberOfChoices > 0 ? pick(activation) : -1);
                }
                TestGame.Use(activation);
            }
            // All the work happens on the first MoveNext; the iterator then ends without yielding
            // anything.
            yield break;
        }
    }
}

/*
 * Runs xUnit scenarios that start games against three nemeses and check setup, unleash, each
 * nemesis's own rule and several of its cards through life totals, pile sizes, tokens and prepped
 * spells. Each test builds a game with the helpers at the bottom, changes state through the
 * GameController, and drives each coroutine to its end with TestGame.Do or TestGame.Exhaust before
 * asserting. Player choices are scripted by Picks, which must be installed before the step that
 * asks for them. Supply piles, the Devoured Pile and the strike deck are read back through casts
 * to the specific nemesis controllers, so those helpers only work in games against that nemesis.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using Xunit;

namespace Engine.Tests
{
    /// <summary>
    /// Prince of Gluttons, Rageborne and Wayward One: setup, unleash, their own rules and cards.
    /// </summary>
    public class NemesisPrinceRagebornWaywardTests
    {
        // ---------- Prince of Gluttons ----------

        [Fact]
        public void PrinceSetupDevoursTopOfEachGemPile()
        {
            var gc = Game("PrinceOfGluttons");
            // Sorting the identifiers makes the comparison independent of the order in which the
            // three gem piles were devoured.
            Assert.Equal(new[] { "AmethystShard", "BurningOpal", "CloudedSapphire" }, Devoured(gc).CardControllers.Select(c => c.Identifier).OrderBy(s => s));
            Assert.Equal(6, Pile(gc, "CloudedSapphire").NumberOfCards);
        }

        [Fact]
        public void PrinceSetupDevoursNineMoreOnExpert()
        {
            // Expert is passed explicitly; 12 is the three gem cards from normal setup plus the
            // nine extra.
            var gc = TestGame.Start("PrinceOfGluttons", new[] { "Brama", "Mist" }, nemesisCards: new[] { "Gorge" }, difficulty: Difficulty.Expert);
            Assert.Equal(12, Devoured(gc).NumberOfCards);
        }

        [Fact]
        public void PrinceExpertSetupDoesNotOfferTheDevouredPile()
        {
            // The controller is built by hand instead of through TestGame.Start so that Picks can
            // be installed before StartGame runs the setup choices.
            var gc = new GameController(new Game("PrinceOfGluttons", new[] { "Brama", "Mist" }, TestGame.Supply, 1, new[] { "Gorge" }, Difficulty.Expert));
            gc.ExhaustCoroutine = TestGame.Exhaust;
            gc.StartCoroutine = c => null;
            // Three gem picks, then the tenth pile: the Devoured Pile, were it offered.
            Picks(gc, 0, 0, 0, 9);
            // The Expert setup picks are answered by the queue set up just above; the count of 12
            // matches the plain Expert setup test.
            TestGame.Exhaust(gc.StartGame(false));
            Assert.Equal(12, Devoured(gc).NumberOfCards);
        }

        [Fact]
        public void PrinceUnleashDevoursCheapestPileThenHitsGraveholdButNeverTheDevouredPile()
        {
            var gc = Game("PrinceOfGluttons");
            // Traced counts: setup leaves 3 devoured; the first unleash takes 3 from BuriedLight,
            // leaving 2.
            TestGame.Do(gc, gc.Unleash(gc.NemesisController));
            Assert.Equal(2, Pile(gc, "BuriedLight").NumberOfCards);
            // The second unleash can only take the last 2 BuriedLight cards, bringing the Devoured
            // Pile to 8, and Gravehold stands at 28 afterwards.
            TestGame.Do(gc, gc.Unleash(gc.NemesisController));
            Assert.Equal(0, Pile(gc, "BuriedLight").NumberOfCards);
            Assert.Equal(8, Devoured(gc).NumberOfCards);
            Assert.Equal(28, gc.GraveholdController.Life);
            // The third unleash adds 3 more (8 to 11), taken from a supply pile and not from the
            // Devoured Pile itself.
            TestGame.Do(gc, gc.Unleash(gc.NemesisController));
            Assert.Equal(11, Devoured(gc).NumberOfCards);
        }

        [Fact]
        public void PrinceUnleashLetsPlayersPickAmongTiedCheapestPiles()
        {
            // A three-mage game with an explicit supply, so that BuriedLight and SpectralEcho are
            // tied as the cheapest piles.
            var gc = TestGame.Start("PrinceOfGluttons", new[] { "Brama", "Mist", "Jian" }, nemesisCards: new[] { "Gorge" },
                supply: new[] { "AmethystShard", "BurningOpal", "CloudedSapphire", "SpectralEcho", "ArcaneNexus", "Blaze", "BuriedLight", "BlastingStaff", "BottledVortex" });
            // Index 1 picks the second tied pile; the assertion sorts the two counts so it holds
            // whichever pile is offered second, expecting one untouched pile at 5 and the other
            // down to 3.
            Picks(gc, 1);
            TestGame.Do(gc, gc.Unleash(gc.NemesisController));
            Assert.Equal(new[] { 5, 3 }, new[] { Pile(gc, "BuriedLight").NumberOfCards, Pile(gc, "SpectralEcho").NumberOfCards }.OrderByDescending(n => n));
        }

        [Fact]
        public void PrinceLosesWhenEverySupplyPileIsEmpty()
        {
            var gc = Game("PrinceOfGluttons");
            // Each pile is emptied into a mage's discard; once the last one is empty the game must
            // end with the nemesis's unique loss.
            foreach (var pile in gc.GetSupplyPiles())
            {
                Empty(gc, pile);
            }
            Assert.Equal(EndingResult.LoseUniqueNemesis, gc.GameOverEndingResult);
        }

        [Fact]
        public void GorgeDevoursSecondDearestGemPileAndHitsAMage()
        {
            var gc = Game("PrinceOfGluttons", "Gorge");
            Play(gc, "Gorge");
            Assert.Equal(4, Pile(gc, "BurningOpal").NumberOfCards);
            Assert.Equal(8, gc.MageControllers.First().Life);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void LobotomizeHitsAMageOrDevoursThreeFromASpellPile(int choice)
        {
            // The pick is installed before Play because the choice is asked while the card
            // resolves on play.
            var gc = Game("PrinceOfGluttons", "Lobotomize");
            Picks(gc, choice);
            Play(gc, "Lobotomize");
            // Choice 0 hits the mage (10 to 7) and leaves the Devoured Pile at its setup 3; choice
            // 1 spares the mage and devours three more (3 to 6).
            Assert.Equal(choice == 0 ? 7 : 10, gc.MageControllers.First().Life);
            Assert.Equal(choice == 0 ? 3 : 6, Devoured(gc).NumberOfCards);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void ThoughtBiterHitsAMageOrDevoursTwoFromCheapestRelicPile(int choice)
        {
            var gc = Game("PrinceOfGluttons", "ThoughtBiter");
            var card = Play(gc, "ThoughtBiter");
            // Installed after Play and before Resolve, because this choice is only asked by the
            // persistent effect.
            Picks(gc, choice);
            Resolve(gc, card, EffectType.Persistent);
            Assert.Equal(choice == 0 ? 8 : 10, gc.MageControllers.First().Life);
            Assert.Equal(choice == 0 ? 5 : 3, Pile(gc, "BottledVortex").NumberOfCards);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void DigestUnleashesThriceOrHitsAMageForEachEmptyPile(int choice)
        {
            var gc = Game("PrinceOfGluttons", "Digest");
            // Two piles are emptied first, so "each empty pile" counts 2 in this test.
            Empty(gc, Pile(gc, "ArcaneNexus"));
            Empty(gc, Pile(gc, "Blaze"));
            Picks(gc, choice);
            Play(gc, "Digest");
            // Choice 0 unleashes three times, emptying BuriedLight and sparing the mage; choice 1
            // leaves BuriedLight at 5 and deals 2, one per empty pile (10 to 8).
            Assert.Equal(choice == 0 ? 0 : 5, Pile(gc, "BuriedLight").NumberOfCards);
            Assert.Equal(choice == 0 ? 10 : 8, gc.MageControllers.First().Life);
        }

        [Fact]
        public void GodfeedersHitsGraveholdAndDevoursDearestGem()
        {
            var gc = Game("PrinceOfGluttons", "Godfeeders");
            var card = Play(gc, "Godfeeders");
            Resolve(gc, card, EffectType.Persistent);
            Assert.Equal(27, gc.GraveholdController.Life);
            // The dearest gem pile goes from the 6 left after setup to 5.
            Assert.Equal(5, Pile(gc, "CloudedSapphire").NumberOfCards);
        }

        [Fact]
        public void MemoryEaterHitsLowestLifeMageForEachEmptyPile()
        {
            var gc = Game("PrinceOfGluttons", "MemoryEater");
            var card = Play(gc, "MemoryEater");
            // Dealing 1 to the last mage first makes it the lowest-life mage (9 against 10).
            TestGame.Exhaust(gc.DealDamage(card, card, 1, gc.MageControllers.Last()));
            Empty(gc, Pile(gc, "ArcaneNexus"));
            Empty(gc, Pile(gc, "Blaze"));
            Resolve(gc, card, EffectType.Persistent);
            // With two empty piles the last mage drops from 9 to 7 while the first keeps 10.
            Assert.Equal(new int?[] { 10, 7 }, gc.MageControllers.Select(m => m.Life));
        }

        [Fact]
        public void CerephageDevoursItsLifeFromAPileThenHurtsItself()
        {
            var gc = Game("PrinceOfGluttons", "Cerephage");
            var card = Play(gc, "Cerephage");
            Resolve(gc, card, EffectType.Persistent);
            Assert.Equal(4, card.Life);
            // The Devoured Pile grows from the setup 3 to 9, and the card ends at 4 life.
            Assert.Equal(9, Devoured(gc).NumberOfCards);
        }

        [Fact]
        public void MindguzzlerGrowsWithEmptyPilesAndUnleashes()
        {
            var gc = Game("PrinceOfGluttons", "Mindguzzler");
            // One empty pile before the card enters, so its maximum life is expected to be 9.
            Empty(gc, Pile(gc, "ArcaneNexus"));
            var card = Play(gc, "Mindguzzler");
            Assert.Equal(9, card.MaxLife);
            Resolve(gc, card, EffectType.Persistent);
            // The persistent unleash takes 3 from BuriedLight, leaving 2.
            Assert.Equal(2, Pile(gc, "BuriedLight").NumberOfCards);
        }

        [Fact]
        public void VileFeastHitsGraveholdTwicePerEmptyPileOrIsDiscardedForEightAether()
        {
            var gc = Game("PrinceOfGluttons", "VileFeast");
            var card = Play(gc, "VileFeast");
            Empty(gc, Pile(gc, "ArcaneNexus"));
            Empty(gc, Pile(gc, "Blaze"));
            Resolve(gc, card, EffectType.Power);
            // Two empty piles, two damage each: Gravehold goes from 30 to 26.
            Assert.Equal(26, gc.GraveholdController.Life);
            var mage = gc.MageControllers.First();
            Assert.False(card.CanResolveToDiscardEffect(mage));
            // At zero aether the discard is refused; after 8 aether it is allowed and spends all
            // 8.
            TestGame.Do(gc, gc.AdjustAetherAmount(mage, mage, 8, null));
            Assert.True(card.CanResolveToDiscardEffect(mage));
            TestGame.Exhaust(card.ToDiscardEffect(mage));
            Assert.Equal(0, mage.AetherTotal);
        }


        // ---------- Rageborne ----------

        [Fact]
        public void RagebornSetupGivesOneFuryAndUnleashOneMore()
        {
            var gc = Game("Rageborne");
            // The strike deck holds three cards after setup.
            Assert.Equal(1, gc.NemesisController.Tokens);
            Assert.Equal(3, ((RageborneNemesisController)gc.NemesisController).StrikeDeck.NumberOfCards);
            TestGame.Do(gc, gc.Unleash(gc.NemesisController));
            Assert.Equal(2, gc.NemesisController.Tokens);
        }

        [Theory]
        [InlineData(2, null, 3, 0)]
        [InlineData(3, null, 1, 1)]
        [InlineData(3, Difficulty.Expert, 3, 1)]
        public void RagebornStrikesAtItsEndOfTurnWithFourFury(int unleashes, Difficulty? difficulty, int fury, int strikes)
        {
            // Rows: 2 unleashes take fury from 1 to 3 with no strike; 3 unleashes reach 4, so one
            // strike fires and fury ends at 1; on Expert the same strike leaves fury at 3.
            var gc = TestGame.Start("Rageborne", new[] { "Brama", "Mist" }, nemesisCards: new[] { "Devastate" }, difficulty: difficulty);
            for (int i = 0; i < unleashes; i++)
            {
                TestGame.Do(gc, gc.Unleash(gc.NemesisController));
            }
            // Runs to the nemesis's own end of turn, which is when the fury check is made.
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.EndOfTurn) && g.StateController.OwnerTurnTakerController.IsNemesis);
            Assert.Equal(fury, gc.NemesisController.Tokens);
            Assert.Equal(strikes, Strikes(gc));
            // Still three cards, so a drawn strike card ends up back in the strike deck.
            Assert.Equal(3, ((RageborneNemesisController)gc.NemesisController).StrikeDeck.NumberOfCards);
        }

        [Fact]
        public void CleaveStrikes()
        {
            var gc = Game("Rageborne", "Cleave");
            // Three unleashes raise fury from 1 to 4 before Cleave is played.
            TestGame.Do(gc, gc.Unleash(gc.NemesisController));
            TestGame.Do(gc, gc.Unleash(gc.NemesisController));
            TestGame.Do(gc, gc.Unleash(gc.NemesisController));
            Play(gc, "Cleave");
            Assert.Equal(1, Strikes(gc));
            Assert.Equal(1, gc.NemesisController.Tokens);
        }

        [Theory]
        [InlineData("RageStrikeOne", 26, 10)]
        [InlineData("RageStrikeTwo", 30, 6)]
        [InlineData("RageStrikeThree", 22, 10)]
        public void AStrikeHurtsByTheFury(string strike, int gravehold, int mage)
        {
            var gc = Game("Rageborne");
            var rageborne = (RageborneNemesisController)gc.NemesisController;
            // Raises fury before the strike so its damage reflects the larger fury.
            TestGame.Exhaust(gc.AdjustNemesisTokens(rageborne, 3, null, true));
            // Setting the chosen strike on top forces which strike the next call draws.
            rageborne.StrikeDeck.Location.SetTopCard(rageborne.StrikeDeck.CardControllers.First(c => c.Identifier == strike).Card);
            // Each row states where that strike's damage lands: Gravehold, the first mage or both,
            // measured from 30 and 10.
            TestGame.Exhaust(rageborne.RageborneStrike());
            Assert.Equal(gravehold, gc.GraveholdController.Life);
            Assert.Equal(mage, gc.MageControllers.First().Life);
        }

        [Fact]
        public void AvatarOfWrathStrikesEachTurn()
        {
            var gc = Game("Rageborne", "AvatarOfWrath");
            var card = Play(gc, "AvatarOfWrath");
            Resolve(gc, card, EffectType.Persistent);
            Assert.Equal(1, Strikes(gc));
            // Fury ends at 0 after the strike.
            Assert.Equal(0, gc.NemesisController.Tokens);
        }

        [Fact]
        public void RollingDeathStrikesTwiceOrIsDiscardedForEightAether()
        {
            var gc = Game("Rageborne", "RollingDeath");
            var card = Play(gc, "RollingDeath");
            Resolve(gc, card, EffectType.Power);
            Assert.Equal(2, Strikes(gc));
            // The discard needs exactly 8 aether.
            AssertDiscardCost(gc, card, 8);
        }

        [Fact]
        public void InvokeCarnageUnleashesThenHitsAMageForFuryPlusOne()
        {
            var gc = Game("Rageborne", "InvokeCarnage");
            var card = Play(gc, "InvokeCarnage");
            Resolve(gc, card, EffectType.Power);
            // One unleash takes fury from 1 to 2, so the mage takes fury plus one, 3 damage (10 to
            // 7).
            Assert.Equal(2, gc.NemesisController.Tokens);
            Assert.Equal(7, gc.MageControllers.First().Life);
            AssertDiscardCost(gc, card, 7);
        }

        [Fact]
        public void OnslaughtUnleashesThriceThenDiscardsOneCardPerFury()
        {
            var gc = Game("Rageborne", "Onslaught");
            Play(gc, "Onslaught");
            // Three unleashes take fury from 1 to 4, and the two mages' hands then total 6 cards.
            Assert.Equal(4, gc.NemesisController.Tokens);
            Assert.Equal(6, gc.MageControllers.Sum(m => m.Hand.NumberOfCards));
        }

        [Fact]
        public void ProvokerHitsGraveholdForFury()
        {
            var gc = Game("Rageborne", "Provoker");
            // One unleash makes fury 2, which is the damage Gravehold takes (30 to 28).
            TestGame.Do(gc, gc.Unleash(gc.NemesisController));
            var card = Play(gc, "Provoker");
            Resolve(gc, card, EffectType.Persistent);
            Assert.Equal(28, gc.GraveholdController.Life);
        }

        // ---------- Wayward One ----------

        [Theory]
        [InlineData(false, 2, 27, 1)]
        [InlineData(true, 2, 30, 0)]
        [InlineData(true, 4, 30, 0)]
        public void WaywardUnleashTurnsAlignmentThenDiscardsAnAlignedSpellOrHitsGravehold(bool aligned, int unleashes, int gravehold, int prepped)
        {
            var gc = Game("WaywardOne");
            Assert.Equal(1, gc.NemesisController.Tokens);
            // An aligned spell goes into the breach that will match the final alignment, unleashes
            // % 4 + 1 (2 gives breach 3, 4 gives breach 1); otherwise it stays in breach 1.
            Prep(gc, 0, "Spark", aligned ? unleashes % 4 + 1 : 1);
            // Each unique action turns the alignment by one, wrapping from 4 back to 1; the final
            // unleash turns it once more.
            for (int i = 1; i < unleashes; i++)
            {
                TestGame.Do(gc, gc.NemesisUniqueAction(gc.NemesisController));
            }
            TestGame.Do(gc, gc.Unleash(gc.NemesisController));
            Assert.Equal(unleashes % 4 + 1, gc.NemesisController.Tokens);
            // Unaligned (row one): no spell matches alignment 3, so Gravehold drops 30 to 27 and
            // the spell stays prepped; aligned rows discard the spell and leave Gravehold at 30.
            Assert.Equal(gravehold, gc.GraveholdController.Life);
            Assert.Equal(prepped, gc.MageControllers.First().NumberOfPreppedSpells);
        }

        [Theory]
        [InlineData("WaywardOne", 4, null, 3)]
        [InlineData("WaywardOne", 1, null, 2)]
        [InlineData("WaywardOne", 1, Difficulty.Expert, 1)]
        [InlineData("BlinkingTerror", 4, null, 2)]
        public void UnalignedSpellsDealReducedDamage(string target, int alignment, Difficulty? difficulty, int damage)
        {
            var gc = TestGame.Start("WaywardOne", new[] { "Brama", "Mist" }, nemesisCards: new[] { "BlinkingTerror", "Devastate" }, difficulty: difficulty);
            // The victim is either the nemesis itself or the minion put into play, and its life is
            // read before and after the cast.
            DamageTargetController victim = target == "WaywardOne" ? gc.NemesisController : Play(gc, target);
            // Sets the alignment to the given breach number before the spell is prepped.
            TestGame.Do(gc, gc.NemesisUniqueAction(gc.NemesisController, alignment));
            var mage = gc.MageControllers.First();
            // Blaze is always prepped in breach 4, so it is aligned only in the rows where
            // alignment is 4.
            var spell = Prep(gc, 0, "Blaze", 4);
            // Opening breach 4 is done before running to the casting phase.
            TestGame.Do(gc, gc.OpenBreach(mage, mage.BreachControllers.First(b => b.Number == 4)));
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == mage);
            int life = victim.Life.Value;
            // Exactly one cast offer is expected, for the one prepped spell.
            var cast = TestGame.Offers<CastSpellActivation>(gc).Single();
            cast.GiveInfo(victim);
            TestGame.Use(cast);
            // Expected damage: 3 when aligned against the nemesis, 2 when unaligned, 1 when
            // unaligned on Expert, and 2 against the minion even with alignment 4.
            Assert.Equal(damage, life - victim.Life.Value);
        }

        [Fact]
        public void AetherFluxHitsAMageWithTwoUnalignedSpells()
        {
            var gc = Game("WaywardOne", "AetherFlux");
            // Breaches 2 and 3 are both unaligned with the starting alignment of 1.
            Prep(gc, 1, "Spark", 2);
            Prep(gc, 1, "Blaze", 3);
            Resolve(gc, Play(gc, "AetherFlux"), EffectType.Power);
            // Only the second mage, holding the two unaligned spells, is hit: 10 to 3.
            Assert.Equal(new int?[] { 10, 3 }, gc.MageControllers.Select(m => m.Life));
        }

        [Theory]
        [InlineData(0, 0, 10)]
        [InlineData(1, 1, 8)]
        public void BlinkingTerrorTakesAChargeOrHitsAMage(int choice, int charges, int life)
        {
            var gc = Game("WaywardOne", "BlinkingTerror");
            var mage = gc.MageControllers.First();
            // The mage gets one charge first, so choice 0 can take it away (1 to 0) and choice 1
            // leaves it and hits the mage instead (10 to 8).
            TestGame.Do(gc, gc.AdjustCharges(mage, mage, 1));
            var card = Play(gc, "BlinkingTerror");
            Picks(gc, choice);
            Resolve(gc, card, EffectType.Persistent);
            Assert.Equal(charges, mage.Charges);
            Assert.Equal(life, mage.Life);
        }

        [Fact]
        public void FeedbackCoilHitsTheMageWithMostUnalignedSpellsAndDiscardsTwo()
        {
            var gc = Game("WaywardOne", "FeedbackCoil");
            // The second mage is the only one with an unaligned spell.
            Prep(gc, 1, "Spark", 2);
            var card = Play(gc, "FeedbackCoil");
            Resolve(gc, card, EffectType.Power);
            Assert.Equal(7, gc.MageControllers.Last().Life);
            // That mage ends at 7 life with 2 cards in hand.
            Assert.Equal(2, gc.MageControllers.Last().Hand.NumberOfCards);
            AssertDiscardCost(gc, card, 7);
        }

        [Fact]
        public void FracturedNebulaAlignsToFourAndSpellsDiscardedThereSpareGravehold()
        {
            var gc = Game("WaywardOne", "FracturedNebula");
            // The spell sits in breach 4, which becomes aligned once the card turns alignment to
            // 4.
            Prep(gc, 0, "Spark", 4);
            Resolve(gc, Play(gc, "FracturedNebula"), EffectType.Power);
            Assert.Equal(4, gc.NemesisController.Tokens);
            Assert.Equal(0, gc.MageControllers.First().NumberOfPreppedSpells);
            // The spell is discarded and Gravehold ends at 26.
            Assert.Equal(26, gc.GraveholdController.Life);
        }

        [Fact]
        public void IrradiateHitsAMageAndDiscardsAnUnalignedSpell()
        {
            var gc = Game("WaywardOne", "Irradiate");
            // Breach 1 is aligned with the starting alignment and breach 2 is not, so only Blaze
            // is discarded.
            Prep(gc, 1, "Spark", 1);
            Prep(gc, 1, "Blaze", 2);
            Play(gc, "Irradiate");
            Assert.Equal(8, gc.MageControllers.First().Life);
            Assert.Equal("Spark", gc.MageControllers.Last().PreppedSpellPlayerCardControllers.Single().Identifier);
        }

        [Fact]
        public void NetherspawnShieldsTheWaywardOneAndDestroysABreach()
        {
            var gc = Game("WaywardOne", "Netherspawn");
            var card = Play(gc, "Netherspawn");
            var mage = gc.MageControllers.First();
            // The 3 damage to the nemesis is absorbed while the card is in play: life stays at 60.
            TestGame.Exhaust(gc.DealDamage(mage, mage, 3, gc.NemesisController));
            Assert.Equal(60, gc.NemesisController.Life);
            Resolve(gc, card, EffectType.Persistent);
            Assert.Equal(26, gc.GraveholdController.Life);
            // One of the first mage's breaches is destroyed, leaving 3.
            Assert.Equal(3, gc.MageControllers.First().BreachControllers.Count());
        }

        [Fact]
        public void QuantumMazeHitsAMageWithAnAlignedSpell()
        {
            var gc = Game("WaywardOne", "QuantumMaze");
            // Breach 1 matches the starting alignment of 1, so the second mage is the one with an
            // aligned spell.
            Prep(gc, 1, "Spark", 1);
            Resolve(gc, Play(gc, "QuantumMaze"), EffectType.Power);
            Assert.Equal(new int?[] { 10, 5 }, gc.MageControllers.Select(m => m.Life));
        }

        [Theory]
        [InlineData(0, 5, 2)]
        [InlineData(1, 10, 0)]
        public void ShuntHitsAMageOrDestroysThePreppedSpellsOfTheMageWithMost(int choice, int life, int prepped)
        {
            var gc = Game("WaywardOne", "Shunt");
            // Both spells go to the first mage, so it is the mage with the most prepped spells.
            Prep(gc, 0, "Spark", 1);
            Prep(gc, 0, "Blaze", 2);
            Picks(gc, choice);
            Play(gc, "Shunt");
            // Choice 0 deals 5 and keeps both spells; choice 1 destroys both and deals no damage.
            Assert.Equal(life, gc.MageControllers.First().Life);
            Assert.Equal(prepped, gc.MageControllers.First().NumberOfPreppedSpells);
        }

        [Fact]
        public void WarperDrawsTheMagesSpellDamage()
        {
            var gc = Game("WaywardOne", "Warper");
            var card = Play(gc, "Warper");
            var mage = gc.MageControllers.First();
            // A cast activation is built directly for a freshly prepped spell, without going to
            // the casting phase.
            var cast = gc.CreateCastSpellActivations(mage, mage, new[] { Prep(gc, 0, "Spark", 1) }).First();
            // While this card is in play the nemesis is not a legal spell target, but the card
            // itself is.
            Assert.False(cast.IsTargetAllowed(gc.NemesisController));
            Assert.True(cast.IsTargetAllowed(card));
        }

        // ---------- helpers ----------

        private static GameController Game(string nemesis, params string[] cards)
        {
            // Starts a two-mage game; when no nemesis cards are named, Devastate is used.
            return TestGame.Start(nemesis, new[] { "Brama", "Mist" }, nemesisCards: cards.Length > 0 ? cards : new[] { "Devastate" });
        }

        private static NemesisCardController Play(GameController gc, string id)
        {
            // The cast throws if the identifier matches a card that is not a nemesis card; the
            // first match is used.
            var card = (NemesisCardController)gc.FindCardController(c => c.Identifier == id);
            TestGame.Do(gc, gc.PlayCard(gc.NemesisController, card));
            return card;
        }

        private static void Resolve(GameController gc, NemesisCardController card, EffectType type)
        {
            TestGame.Do(gc, gc.ResolveEffect(card, card, type));
        }

        private static int Strikes(GameController gc)
        {
            // Counts strikes as every journal entry for a played card whose identifier starts with
            // "RageStrike".
            return gc.Journal.FindPlayCardJournalEntries(e => e.CardPlayed.Identifier.StartsWith("RageStrike")).Count();
        }

        private static void AssertDiscardCost(GameController gc, NemesisCardController card, int aether)
        {
            // Assumes the first mage starts with no aether: it is given one less than the cost,
            // then one more, and must be back at 0 after paying.
            var mage = gc.MageControllers.First();
            TestGame.Do(gc, gc.AdjustAetherAmount(mage, mage, aether - 1, null));
            Assert.False(card.CanResolveToDiscardEffect(mage));
            TestGame.Do(gc, gc.AdjustAetherAmount(mage, mage, 1, null));
            Assert.True(card.CanResolveToDiscardEffect(mage));
            TestGame.Exhaust(card.ToDiscardEffect(mage));
            Assert.Equal(0, mage.AetherTotal);
        }

        /// <summary>
        /// Puts a card of the given identifier into the numbered breach of a mage (0 first).
        /// </summary>
        private static SpellPlayerCardController Prep(GameController gc, int mage, string id, int breach)
        {
            var owner = gc.MageControllers.ElementAt(mage);
            // Skips cards already in a breach and prefers the mage's own copies; First throws if
            // no copy is left outside a breach.
            var spell = (SpellPlayerCardController)gc.FindPlayerCardControllers(c => c.Identifier == id && !c.OwnerLocationController.IsBreach).OrderBy(c => c.OwnerMageController == owner ? 0 : 1).First();
            // The breach is picked by its Number, not by its position in the list.
            TestGame.Do(gc, gc.MoveCard(owner, spell, owner.BreachControllers.First(b => b.Number == breach), MoveCardReason.PrepSpell));
            return spell;
        }

        private static LocationController Pile(GameController gc, string id)
        {
            // Throws when no supply pile has that identifier.
            return gc.GetSupplyPiles(l => l.Identifier == id).First();
        }

        private static LocationController Devoured(GameController gc)
        {
            // The cast fails in any game whose nemesis is not Prince of Gluttons.
            return ((PrinceOfGluttonsNemesisController)gc.NemesisController).DevouredPile;
        }

        private static void Empty(GameController gc, LocationController pile)
        {
            var mage = gc.MageControllers.Last();
            // ToList takes a snapshot, since each move takes a card out of the pile being walked.
            foreach (var card in pile.CardControllers.ToList())
            {
                // Cards go to the last mage's discard as gained cards, so a pile is emptied
                // without being devoured.
                TestGame.Do(gc, gc.MoveCard(mage, card, mage.Discard, MoveCardReason.GainCard));
            }
        }

        /// <summary>
        /// Answers the coming exclusive choices with the given indices, then with the first choice.
        /// </summary>
        private static void Picks(GameController gc, params int[] picks)
        {
            // One queue is shared by every later choice group, so picks are consumed across groups
            // in order.
            var queue = new Queue<int>(picks);
            // The handler stays installed for the rest of the game.
            gc.OnExclusiveActivationInvoker = (activations, group) => Answer(gc, group, queue);
        }

        private static IEnumerator Answer(GameController gc, ActivationGroup group, Queue<int> queue)
        {
            Activation activation;
            // Answers every usable activation in the group until it finishes, the game ends or
            // none is left usable.
            while (!group.IsFinished && !gc.IsGameOver && (activation = group.Activations.FirstOrDefault(a => a.CanBeUsedByView)) != null)
            {
                if (activation is ISelectionActivation selection)
                {
                    // A selection with no choices gets -1; otherwise the next queued index,
                    // falling back to 0 once the queue is used up.
                    selection.GiveInfo(selection.NumberOfChoices == 0 ? -1 : queue.Count > 0 ? queue.Dequeue() : 0);
                }
                TestGame.Use(activation);
            }
            // As an iterator this body runs only when enumerated; the whole loop runs on the first
            // MoveNext, then it ends without yielding a value.
            yield break;
        }
    }
}

/*
 * Tests three nemeses — the Blight Lord, the Carapace Queen and the Crooked Mask — covering setup,
 * unleash, the unique track or action of each, and every nemesis card and corruption exercised
 * here. Every game starts with Brama and Mist. The private helpers play cards as the nemesis,
 * resolve single effects, deal damage from a chosen source and read life totals and card counts.
 * ChooseEffect replaces the controller's prompt handler for the rest of that game, so it must be
 * set before the play whose prompt it answers. Advance calls the nemesis unique action once per
 * step, and the Blight Lord and Carapace Queen tests use it to move the Tainted track or to swarm.
 */
using System.Collections;
using System.Linq;
using Xunit;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Engine.Tests
{
    public class NemesisBlightCarapaceCrookedTests
    {
        private static GameController Start(string nemesis, Difficulty? difficulty = null, params string[] cards)
        {
            // A call without card names passes null rather than an empty array, so no nemesis card
            // list is given to the game.
            return TestGame.Start(nemesis, new[] { "Brama", "Mist" }, nemesisCards: cards.Length > 0 ? cards : null, difficulty: difficulty);
        }

        private static CardController Card(GameController gc, string id)
        {
            // Returns the first matching card anywhere in the game; with several copies, such as
            // Tainted Jades, that is whichever the search meets first, and First throws when no
            // card matches.
            return gc.FindCardControllers(c => c.Identifier == id).First();
        }

        private static MageController Mage(GameController gc, string id)
        {
            return gc.MageControllers.First(m => m.Identifier == id);
        }

        private static NemesisCardController Play(GameController gc, string id)
        {
            // The cast throws if the identifier belongs to a card that is not a nemesis card.
            var card = (NemesisCardController)Card(gc, id);
            TestGame.Do(gc, gc.PlayCard(gc.NemesisController, card));
            return card;
        }

        private static void Resolve(GameController gc, CardController card, EffectType type, MageController mage = null)
        {
            // The card is both the source and the card whose effect resolves; mage is needed only
            // by effects aimed at a mage, such as ToDiscard.
            TestGame.Do(gc, gc.ResolveEffect(card, card, type, mage));
        }

        private static void Hurt(GameController gc, DamageTargetController target, int amount, IDamageSource source = null)
        {
            // The nemesis controller always deals the damage, but the source defaults to it only
            // when none is given; passing a mage makes the damage come from that mage, which the
            // Corrupter and Broodwomb tests rely on.
            TestGame.Exhaust(gc.DealDamage(gc.NemesisController, source ?? gc.NemesisController, amount, target));
        }

        private static int Gravehold(GameController gc)
        {
            return gc.GraveholdController.Life.Value;
        }

        private static int Count(LocationController location, string id)
        {
            return location.CardControllers.Count(c => c.Identifier == id);
        }

        /// <summary>
        /// Answers every select-effect prompt with the given choice, everything else with the first.
        /// </summary>
        private static void ChooseEffect(GameController gc, int index)
        {
            // The handler stays on the controller after this call, so every later exclusive prompt
            // in this game goes through ChooseEffectIn; a fresh game from Start goes back to the
            // default handling.
            gc.OnExclusiveActivationInvoker = (activations, group) => ChooseEffectIn(gc, group, index);
        }

        private static IEnumerator ChooseEffectIn(GameController gc, ActivationGroup group, int index)
        {
            // Keeps answering until the group finishes or the game ends, since one prompt can hold
            // several activations in turn.
            while (!group.IsFinished && !gc.IsGameOver)
            {
                var usable = group.Activations.Where(a => a.CanBeUsedByView).ToList();
                if (usable.Count == 0)
                {
                    // Stopping when nothing can be used ends the loop instead of spinning on a
                    // group that cannot finish.
                    break;
                }
                var a = usable.First();
                ((ISelectionActivation)a).GiveInfo(a is SelectEffectActivation ? index : 0);
                TestGame.Use(a);
            }
            // All the work happens on the first MoveNext; the iterator yields nothing.
            yield break;
        }


        private static BlightLordNemesisController BlightLord(GameController gc)
        {
            // The cast throws when the game's nemesis is not the Blight Lord.
            return (BlightLordNemesisController)gc.NemesisController;
        }

        private static void Advance(GameController gc, int times)
        {
            for (int i = 0; i < times; i++)
            {
                // Each step passes 1 to the nemesis unique action; in these tests two Blight Lord
                // steps cross one track threshold and one Carapace Queen step is one swarm.
                TestGame.Do(gc, gc.NemesisUniqueAction(gc.NemesisController, 1));
            }
        }

        [Fact]
        public void BlightLordSetupPileAndUnleash()
        {
            // Expert starts the Tainted Jade pile at 4 instead of 6.
            Assert.Equal(4, BlightLord(Start("BlightLord", Difficulty.Expert)).TaintedJadePile.NumberOfCards);
            var gc = Start("BlightLord");
            var bl = BlightLord(gc);
            Assert.Equal(6, bl.TaintedJadePile.NumberOfCards);
            TestGame.Do(gc, gc.Unleash(bl));
            // An unleash moves one jade from the pile (6 to 5) into Brama's discard.
            Assert.Equal(5, bl.TaintedJadePile.NumberOfCards);
            Assert.Equal(1, Count(Mage(gc, "Brama").Discard, "TaintedJade"));
        }

        [Fact]
        public void TaintedTrackThresholds()
        {
            var gc = Start("BlightLord");
            var bl = BlightLord(gc);
            Hurt(gc, bl, 20);
            int g = Gravehold(gc);
            // Each pair of steps crosses the next threshold in order: Gravehold loses 7, then the
            // mages' total life is 16, then the nemesis has 60 life after the earlier 20 damage,
            // and the fourth pair loses the game.
            Advance(gc, 2);
            Assert.Equal(g - 7, Gravehold(gc));
            Advance(gc, 2);
            Assert.Equal(16, gc.MageControllers.Sum(m => m.Life.Value));
            Advance(gc, 2);
            Assert.Equal(60, bl.Life);
            Advance(gc, 2);
            Assert.Equal(EndingResult.LoseUniqueNemesis, gc.GameOverEndingResult);
        }

        [Fact]
        public void EmptyJadePileHurtsInsteadAndAdvancesTrackAtStartOfTurn()
        {
            var gc = Start("BlightLord");
            var bl = BlightLord(gc);
            var brama = Mage(gc, "Brama");
            // Gaining all six jades empties the pile and puts them in Brama's discard, so the next
            // unleash has no jade to give.
            TestGame.Exhaust(bl.GainTaintedJades(6, brama));
            Assert.Equal(0, bl.TaintedJadePile.NumberOfCards);
            TestGame.Do(gc, gc.Unleash(bl));
            // With no jade left, the unleash hurts Brama instead, and the discard still holds
            // exactly the six gained jades.
            Assert.Equal(9, brama.Life);
            Assert.Equal(6, Count(brama.Discard, "TaintedJade"));
            // The first time the token count rises above zero it is already 2, so the
            // start-of-turn advance adds both tokens in one step.
            TestGame.RunUntil(gc, g => bl.Tokens > 0);
            Assert.Equal(2, bl.Tokens);
        }

        [Fact]
        public void TaintedJadePlayedGivesAetherAndHurts()
        {
            var gc = Start("BlightLord");
            var brama = TestGame.RunToMain(gc, "Brama");
            var jade = TestGame.GiveCard(gc, brama, "TaintedJade");
            int life = brama.Life.Value;
            // The default handling answers the jade's prompt with its first option: 2 aether
            // gained and 1 life lost.
            TestGame.Use(TestGame.Offers<PlayCardActivation>(gc).First(a => a.PlayerCardToPlay == jade));
            Assert.Equal(2, brama.AetherTotal);
            Assert.Equal(life - 1, brama.Life);
        }

        [Fact]
        public void TaintedJadeDestroyedReturnsToPile()
        {
            var gc = Start("BlightLord");
            var bl = BlightLord(gc);
            var brama = TestGame.RunToMain(gc, "Brama");
            var jade = TestGame.GiveCard(gc, brama, "TaintedJade");
            TestGame.Do(gc, gc.GainAether(brama, brama, 2));
            int life = brama.Life.Value;
            // Picking the second option spends the 2 aether gained above instead, costs no life
            // and sends the jade back to the pile, which stays at 6.
            ChooseEffect(gc, 1);
            TestGame.Use(TestGame.Offers<PlayCardActivation>(gc).First(a => a.PlayerCardToPlay == jade));
            Assert.Equal(6, bl.TaintedJadePile.NumberOfCards);
            Assert.Equal(0, brama.AetherTotal);
            Assert.Equal(life, brama.Life);
            jade = TestGame.GiveCard(gc, brama, "TaintedJade");
            // Destroying a jade by other means also returns it to the pile but still costs Brama 1
            // life.
            TestGame.Do(gc, gc.DestroyCard(bl, jade, brama));
            Assert.Equal(6, bl.TaintedJadePile.NumberOfCards);
            Assert.Equal(life - 1, brama.Life);
        }

        [Fact]
        public void OssifyAndVitrifyGiveJades()
        {
            var gc = Start("BlightLord", null, "Ossify", "Vitrify");
            var brama = Mage(gc, "Brama");
            Play(gc, "Ossify");
            // Ossify puts three jades into Brama's deck, and Vitrify then puts two into the hand,
            // leaving 6 - 3 - 2 = 1 in the pile.
            Assert.Equal(3, Count(brama.Deck, "TaintedJade"));
            Play(gc, "Vitrify");
            Assert.Equal(2, Count(brama.Hand, "TaintedJade"));
            Assert.Equal(1, BlightLord(gc).TaintedJadePile.NumberOfCards);
        }

        [Fact]
        public void PetrifyAdvancesTrackOrHurtsGravehold()
        {
            var gc = Start("BlightLord", null, "Petrify", "Ossify");
            int g = Gravehold(gc);
            Play(gc, "Petrify");
            // The first option adds two tokens, which crosses the first threshold and costs
            // Gravehold 7.
            Assert.Equal(2, BlightLord(gc).Tokens);
            Assert.Equal(g - 7, Gravehold(gc));
            // The second game is compared with g from the first, which holds only while a new game
            // always starts Gravehold at the same life.
            gc = Start("BlightLord", null, "Petrify", "Ossify");
            ChooseEffect(gc, 1);
            Play(gc, "Petrify");
            Assert.Equal(0, BlightLord(gc).Tokens);
            // The second option adds no tokens and hurts Gravehold by 8 instead.
            Assert.Equal(g - 8, Gravehold(gc));
        }

        [Fact]
        public void ShardSpitterHurtsGraveholdAndPutsJadeOnDeck()
        {
            var gc = Start("BlightLord", null, "ShardSpitter");
            int g = Gravehold(gc);
            Resolve(gc, Play(gc, "ShardSpitter"), EffectType.Persistent);
            Assert.Equal(g - 2, Gravehold(gc));
            // The persistent effect hurts Gravehold by 2 and puts one jade on top of Brama's deck
            // rather than in the discard.
            Assert.Equal(1, Count(Mage(gc, "Brama").Deck, "TaintedJade"));
        }

        [Fact]
        public void SlagHorrorGivesTwoJadesAndAdvances()
        {
            var gc = Start("BlightLord", null, "SlagHorror");
            Resolve(gc, Play(gc, "SlagHorror"), EffectType.Persistent);
            Assert.Equal(2, Count(Mage(gc, "Brama").Discard, "TaintedJade"));
            Assert.Equal(1, BlightLord(gc).Tokens);
        }

        [Fact]
        public void VerdigraHurtsAMageAndAdvancesWhenLow()
        {
            var gc = Start("BlightLord", null, "Verdigra");
            var verdigra = Play(gc, "Verdigra");
            Resolve(gc, verdigra, EffectType.Persistent);
            // The first resolve hurts a mage, leaving the mages' total at 17, and adds no token.
            Assert.Equal(17, gc.MageControllers.Sum(m => m.Life.Value));
            Assert.Equal(0, BlightLord(gc).Tokens);
            // Mist deals 1 damage to Verdigra so that the next persistent resolve advances the
            // track instead of only hurting a mage.
            Hurt(gc, verdigra, 1, Mage(gc, "Mist"));
            Resolve(gc, verdigra, EffectType.Persistent);
            Assert.Equal(1, BlightLord(gc).Tokens);
        }

        [Fact]
        public void CreepingViridianPowerAndDiscard()
        {
            var gc = Start("BlightLord", null, "CreepingViridian");
            var card = Play(gc, "CreepingViridian");
            Resolve(gc, card, EffectType.Power);
            Assert.Equal(1, Count(Mage(gc, "Brama").Hand, "TaintedJade"));
            Assert.Equal(1, BlightLord(gc).Tokens);
            var mist = Mage(gc, "Mist");
            // The discard effect is not offered to Mist until she has 7 aether, and resolving it
            // spends all 7.
            Assert.False(card.CanResolveToDiscardEffect(mist));
            TestGame.Do(gc, gc.GainAether(mist, mist, 7));
            Assert.True(card.CanResolveToDiscardEffect(mist));
            Resolve(gc, card, EffectType.ToDiscard, mist);
            Assert.Equal(0, mist.AetherTotal);
        }

        [Fact]
        public void DreadPlinthPowerAdvancesTwice()
        {
            var gc = Start("BlightLord", null, "DreadPlinth");
            var card = Play(gc, "DreadPlinth");
            Resolve(gc, card, EffectType.Power);
            Assert.Equal(2, BlightLord(gc).Tokens);
            var mist = Mage(gc, "Mist");
            TestGame.Do(gc, gc.GainAether(mist, mist, 8));
            // Only the case with 8 aether is checked here; it makes the discard effect available.
            Assert.True(card.CanResolveToDiscardEffect(mist));
        }

        [Fact]
        public void GlitteringDoomDiscardsThreeAndGivesThreeJades()
        {
            var gc = Start("BlightLord", null, "GlitteringDoom");
            // Brama needs a hand for the three discards, so the game runs to Brama's main phase
            // first.
            var brama = TestGame.RunToMain(gc, "Brama");
            int hand = brama.Hand.NumberOfCards;
            int discard = brama.Discard.NumberOfCards;
            Resolve(gc, Play(gc, "GlitteringDoom"), EffectType.Power);
            Assert.Equal(discard + 3, brama.Discard.NumberOfCards);
            Assert.Equal(3, Count(brama.Hand, "TaintedJade"));
            // The three discarded cards are replaced by three jades, so the hand size ends where
            // it began while the discard grows by 3.
            Assert.Equal(hand, brama.Hand.NumberOfCards);
        }


        private static CarapaceQueenNemesisController Queen(GameController gc)
        {
            return (CarapaceQueenNemesisController)gc.NemesisController;
        }

        [Fact]
        public void CarapaceQueenSetupAndUnleash()
        {
            var gc = Start("CarapaceQueen");
            Assert.Equal(2, Queen(gc).HuskTrack.Count);
            // Setup places two husks, each at 1 life.
            Assert.All(Queen(gc).HuskTrack, h => Assert.Equal(1, h.Life));
            TestGame.Do(gc, gc.Unleash(gc.NemesisController));
            // A normal unleash adds two husks (2 to 4); the Expert game ends with 5 after one
            // unleash.
            Assert.Equal(4, Queen(gc).HuskTrack.Count);
            gc = Start("CarapaceQueen", Difficulty.Expert);
            TestGame.Do(gc, gc.Unleash(gc.NemesisController));
            Assert.Equal(5, Queen(gc).HuskTrack.Count);
        }

        [Fact]
        public void SwarmTiersAndLimit()
        {
            var gc = Start("CarapaceQueen");
            var q = Queen(gc);
            Advance(gc, 1);
            // Each swarm depends on how many husks are on the track at that moment: from 2 husks
            // it adds 4, and from 6 it adds 2.
            Assert.Equal(6, q.HuskTrack.Count);
            Advance(gc, 1);
            Assert.Equal(8, q.HuskTrack.Count);
            int g = Gravehold(gc);
            Advance(gc, 1);
            // From 8 husks the swarm adds none and hurts Gravehold by 5 instead.
            Assert.Equal(g - 5, Gravehold(gc));
            // Adding 3 gives 11 husks; the next swarm leaves 10 and brings the mages' total life
            // to 17.
            TestGame.Exhaust(q.AddHusks(3));
            Advance(gc, 1);
            Assert.Equal(10, q.HuskTrack.Count);
            Assert.Equal(17, gc.MageControllers.Sum(m => m.Life.Value));
            // 10 + 6 would be 16, but the track stops at 15.
            TestGame.Exhaust(q.AddHusks(6));
            Assert.Equal(15, q.HuskTrack.Count);
            g = Gravehold(gc);
            TestGame.Exhaust(q.AddHusks(1));
            Assert.Equal(15, q.HuskTrack.Count);
            // Adding a husk to a full track of 15 hurts Gravehold by 1 instead.
            Assert.Equal(g - 1, Gravehold(gc));
            Advance(gc, 1);
            // A swarm with a full track of 15 husks loses the game.
            Assert.Equal(EndingResult.LoseUniqueNemesis, gc.GameOverEndingResult);
        }

        [Fact]
        public void SwarmAtSecondTierDiscardsAPreppedSpell()
        {
            var gc = Start("CarapaceQueen");
            var brama = TestGame.RunToMain(gc, "Brama");
            var spark = TestGame.GiveCard(gc, brama, "Spark");
            var prep = TestGame.Offers<PrepSpellActivation>(gc).First(a => a.SpellToPrep == spark);
            // Uses the first of Brama's breaches that the activation accepts for Spark.
            prep.GiveInfo(brama.BreachControllers.First(prep.IsValidBreachPlacement));
            TestGame.Use(prep);
            Assert.True(spark.OwnerLocationController.IsBreach);
            // Two more husks make 4, the count at which the swarm discards a prepped spell rather
            // than adding husks.
            TestGame.Exhaust(Queen(gc).AddHusks(2));
            Advance(gc, 1);
            Assert.False(gc.FindCardControllers(c => c.OwnerLocationController.IsBreach && c.Identifier == "Spark").Any());
        }

        [Fact]
        public void DamagedHuskIsRemovedAndDamageMaySplit()
        {
            var gc = Start("CarapaceQueen");
            var brama = TestGame.RunToMain(gc, "Brama");
            TestGame.Exhaust(Queen(gc).AddHusks(2));
            int life = brama.Life.Value;
            // Two damage to a 1-life husk removes it: the track drops from 4 to 3.
            Hurt(gc, Queen(gc).HuskTrack.First(), 2, brama);
            Assert.Equal(3, Queen(gc).HuskTrack.Count);
            ChooseEffect(gc, 1);
            // With the second option, the damage also takes out further husks (3 down to 1), and
            // Brama loses 1 life.
            Hurt(gc, Queen(gc).HuskTrack.First(), 2, brama);
            Assert.Single(Queen(gc).HuskTrack);
            Assert.Equal(life - 1, brama.Life);
        }

        [Fact]
        public void EndlessThrongSwarms()
        {
            var gc = Start("CarapaceQueen", null, "EndlessThrong");
            Play(gc, "EndlessThrong");
            // Playing it swarms once from 2 husks, reaching 6 — the same step as the first swarm
            // in SwarmTiersAndLimit.
            Assert.Equal(6, Queen(gc).HuskTrack.Count);
        }

        [Fact]
        public void HatchAddsAHuskPerTurnOrderDiscard()
        {
            var gc = Start("CarapaceQueen", null, "Hatch");
            TestGame.RunToMain(gc, "Brama");
            int n = gc.TurnOrderDiscard.NumberOfCards;
            // Brama's turn must already have discarded a turn order card, or the test would prove
            // nothing.
            Assert.True(n > 0);
            Play(gc, "Hatch");
            // Hatch adds one husk per card in the turn order discard on top of the two from setup.
            Assert.Equal(2 + n, Queen(gc).HuskTrack.Count);
        }

        [Fact]
        public void FoulMultitudesRaisesHusksUnleashesAndSwarms()
        {
            var gc = Start("CarapaceQueen", null, "FoulMultitudes");
            var card = Play(gc, "FoulMultitudes");
            Assert.Equal(4, Queen(gc).HuskTrack.Count);
            // While the card is in play, each of the four husks has 2 max life.
            Assert.All(Queen(gc).HuskTrack, h => Assert.Equal(2, h.MaxLife));
            Hurt(gc, Queen(gc).HuskTrack.First(), 1, Mage(gc, "Mist"));
            Assert.Equal(1, Queen(gc).HuskTrack.First().Life);
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.EndOfTurn));
            // A husk damaged to 1 life is back at 2 by the end of the turn.
            Assert.All(Queen(gc).HuskTrack, h => Assert.Equal(2, h.Life));
            int husks = Queen(gc).HuskTrack.Count;
            Resolve(gc, card, EffectType.Power);
            Assert.NotEqual(husks, Queen(gc).HuskTrack.Count);
            // Moving the card out of play with the power-activated reason drops every husk back to
            // 1 max life.
            TestGame.Do(gc, gc.MoveCard(card, card, gc.NemesisController.Discard, MoveCardReason.PowerActivated));
            Assert.All(Queen(gc).HuskTrack, h => Assert.Equal(1, h.MaxLife));
        }

        [Fact]
        public void InfestSwarmsTwiceOrHurtsAMage()
        {
            var gc = Start("CarapaceQueen", null, "Infest");
            Play(gc, "Infest");
            // The first option swarms twice: 2 becomes 6, then 8.
            Assert.Equal(8, Queen(gc).HuskTrack.Count);
            gc = Start("CarapaceQueen", null, "Infest");
            ChooseEffect(gc, 1);
            Play(gc, "Infest");
            Assert.Equal(2, Queen(gc).HuskTrack.Count);
            // The second option leaves the track at 2 and hurts a mage, leaving the mages' total
            // at 16.
            Assert.Equal(16, gc.MageControllers.Sum(m => m.Life.Value));
        }

        [Fact]
        public void BroodwombImmuneWhileHusksAndAddsAHusk()
        {
            var gc = Start("CarapaceQueen", null, "Broodwomb");
            var card = Play(gc, "Broodwomb");
            Hurt(gc, card, 3, Mage(gc, "Brama"));
            // While husks are on the track, Brama's 3 damage leaves Broodwomb at full life.
            Assert.Equal(card.MaxLife, card.Life);
            Resolve(gc, card, EffectType.Persistent);
            // The persistent effect adds one husk, 2 to 3.
            Assert.Equal(3, Queen(gc).HuskTrack.Count);
        }

        [Fact]
        public void LegionBeaconUnleashesTwiceThenReturnsHalf()
        {
            var gc = Start("CarapaceQueen", null, "LegionBeacon");
            var card = Play(gc, "LegionBeacon");
            // Playing it unleashes twice, adding two husks each time: 2 to 6.
            Assert.Equal(6, Queen(gc).HuskTrack.Count);
            int g = Gravehold(gc);
            Resolve(gc, card, EffectType.Power);
            // The power hurts Gravehold by 6 and adds one husk, 6 to 7.
            Assert.Equal(g - 6, Gravehold(gc));
            Assert.Equal(7, Queen(gc).HuskTrack.Count);
        }

        [Fact]
        public void MaggotEngineUnleashesThriceAndSizesItself()
        {
            var gc = Start("CarapaceQueen", null, "MaggotEngine");
            var card = Play(gc, "MaggotEngine");
            Assert.Equal(8, Queen(gc).HuskTrack.Count);
            // After three unleashes the track holds 8 husks, and the card's max life is then 16.
            Assert.Equal(16, card.MaxLife);
            int g = Gravehold(gc);
            Resolve(gc, card, EffectType.Persistent);
            // The persistent effect costs Gravehold the same 5 as a swarm at 8 husks.
            Assert.Equal(g - 5, Gravehold(gc));
        }

        [Fact]
        public void SpawnSwarmsUnleashesSwarms()
        {
            var gc = Start("CarapaceQueen", null, "Spawn");
            int g = Gravehold(gc);
            Play(gc, "Spawn");
            // Swarm from 2 to 6, unleash to 8, then a swarm at 8 costs Gravehold 5.
            Assert.Equal(8, Queen(gc).HuskTrack.Count);
            Assert.Equal(g - 5, Gravehold(gc));
        }

        [Fact]
        public void BlotTheSunPowerAndDiscard()
        {
            var gc = Start("CarapaceQueen", null, "BlotTheSun");
            var card = Play(gc, "BlotTheSun");
            int g = Gravehold(gc);
            Resolve(gc, card, EffectType.Power);
            Assert.Equal(8, Queen(gc).HuskTrack.Count);
            // The power ends with 8 husks and Gravehold down 5, the same as Spawn.
            Assert.Equal(g - 5, Gravehold(gc));
            var mist = Mage(gc, "Mist");
            TestGame.Do(gc, gc.AdjustCharges(mist, mist, 4));
            Assert.True(card.CanResolveToDiscardEffect(mist));
            Resolve(gc, card, EffectType.ToDiscard, mist);
            // With 4 charges Mist may discard the card, and resolving it spends all of them.
            Assert.Equal(0, mist.Charges);
        }


        private static CrookedMaskNemesisController Mask(GameController gc)
        {
            return (CrookedMaskNemesisController)gc.NemesisController;
        }

        private static CorruptionCardController Corrupt(GameController gc, MageController mage, string id)
        {
            var corruption = (CorruptionCardController)Card(gc, id);
            TestGame.Do(gc, gc.MoveCard(gc.NemesisController, corruption, mage.Hand, MoveCardReason.GainCard));
            // OwnerMage is assigned after the move, and the corruption tests check it against this
            // value.
            corruption.OwnerMage = mage;
            return corruption;
        }

        /// <summary>
        /// Runs to Brama's main phase, hands Brama the corruption and resolves it the way the nemesis does.
        /// </summary>
        private static MageController ResolveCorruption(GameController gc, string id)
        {
            var brama = TestGame.RunToMain(gc, "Brama");
            var corruption = Corrupt(gc, brama, id);
            // Resolves the corruption to completion directly, then requires it to be back in the
            // corruption deck, as happens outside Expert.
            TestGame.Exhaust(corruption.BaseResolveCorruption());
            Assert.Contains(corruption, Mask(gc).CorruptionDeck.CardControllers);
            return brama;
        }

        private static int CorruptionsIn(LocationController location)
        {
            return location.CardControllers.Count(c => c is CorruptionCardController);
        }

        private static string Rotations(MageController mage)
        {
            // Breach rotations joined into one string, so a focus on any breach shows up as a
            // changed string.
            return string.Join(",", mage.BreachControllers.Select(b => b.Rotation));
        }

        [Fact]
        public void CrookedMaskSetupAndUnleash()
        {
            var gc = Start("CrookedMask");
            var mask = Mask(gc);
            Assert.Equal(11, mask.CorruptionDeck.NumberOfCards);
            var brama = TestGame.RunToMain(gc, "Brama");
            int cards = brama.Deck.NumberOfCards + brama.Discard.NumberOfCards;
            TestGame.Do(gc, gc.Unleash(mask));
            // The unleash shuffles Brama's discard into the deck along with one corruption, so the
            // deck becomes the old deck plus discard plus one.
            Assert.Equal(cards + 1, brama.Deck.NumberOfCards);
            Assert.Equal(1, CorruptionsIn(brama.Deck));
            // Giving Mist ten corruptions empties the deck (11 - 1 - 10 = 0).
            TestGame.Exhaust(mask.CrookedMaskGainCorruption(Mage(gc, "Mist").Discard, 10));
            int g = Gravehold(gc);
            TestGame.Do(gc, gc.Unleash(mask));
            // With no corruption left, an unleash hurts Gravehold by 2 instead.
            Assert.Equal(g - 2, Gravehold(gc));
        }

        [Fact]
        public void CorruptionInHandResolvesAtStartOfTurnAndReturnsToDeck()
        {
            var gc = Start("CrookedMask");
            var brama = Mage(gc, "Brama");
            var corruption = Corrupt(gc, brama, "LustForPower");
            // Stops at Brama's start of casting, by which time the corruption in hand has
            // resolved.
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.StartOfCasting) && g.MageController == brama);
            // LustForPower gives Brama one charge; afterwards the card is back in the corruption
            // deck with no owner.
            Assert.Equal(1, brama.Charges);
            Assert.Equal(Mask(gc).CorruptionDeck, corruption.OwnerLocationController);
            Assert.Null(corruption.OwnerMage);
        }

        [Fact]
        public void DestroyedCorruptionGoesToAMageDiscardOnExpert()
        {
            var gc = Start("CrookedMask", Difficulty.Expert);
            var brama = TestGame.RunToMain(gc, "Brama");
            var corruption = Corrupt(gc, brama, "LustForPower");
            TestGame.Exhaust(corruption.BaseResolveCorruption());
            // On Expert the resolved corruption goes to Brama's discard and keeps Brama as its
            // owner.
            Assert.Equal(brama.Discard, corruption.OwnerLocationController);
            Assert.Equal(brama, corruption.OwnerMage);
        }

        [Fact]
        public void AfflictCorruptsTwoMagesAndHeals()
        {
            var gc = Start("CrookedMask", null, "Afflict");
            var brama = Mage(gc, "Brama");
            Hurt(gc, brama, 2);
            Play(gc, "Afflict");
            // Afflict takes four corruptions from the deck (11 to 7), two of them into Brama's
            // deck.
            Assert.Equal(7, Mask(gc).CorruptionDeck.NumberOfCards);
            Assert.Equal(2, CorruptionsIn(brama.Deck));
            // Brama took 2 damage beforehand, so the heal is not capped; Brama ends at 9.
            Assert.Equal(9, brama.Life);
        }

        [Fact]
        public void AfflictEndsTheGameWhenGraveholdFallsDuringIt()
        {
            var gc = Start("CrookedMask", null, "Afflict");
            // All eleven corruptions go to Mist so that Afflict finds the corruption deck empty.
            TestGame.Exhaust(Mask(gc).CrookedMaskGainCorruption(Mage(gc, "Mist").Discard, 11));
            // Leaves Gravehold at exactly 4 life before the play.
            Hurt(gc, gc.GraveholdController, Gravehold(gc) - 4);
            Play(gc, "Afflict");
            Assert.Equal(EndingResult.LoseGraveholdDestroyed, gc.GameOverEndingResult);
        }

        [Fact]
        public void BedlamSageHealsGraveholdAndHurtsTheHealthiest()
        {
            var gc = Start("CrookedMask", null, "BedlamSage");
            // Gravehold is damaged first so that its heal of 2 is not capped at full life.
            Hurt(gc, gc.GraveholdController, 5);
            // Mist loses 1 life so that Brama is the single healthiest mage to be hurt.
            Hurt(gc, Mage(gc, "Mist"), 1);
            int g = Gravehold(gc);
            Resolve(gc, Play(gc, "BedlamSage"), EffectType.Persistent);
            Assert.Equal(g + 2, Gravehold(gc));
            Assert.Equal(7, Mage(gc, "Brama").Life);
        }

        [Fact]
        public void BurdenCorruptsAndFocuses()
        {
            var gc = Start("CrookedMask", null, "Burden");
            string rotations = string.Concat(gc.MageControllers.Select(Rotations));
            Play(gc, "Burden");
            Assert.Equal(9, Mask(gc).CorruptionDeck.NumberOfCards);
            // Burden takes two corruptions (11 to 9) and changes at least one breach rotation.
            Assert.NotEqual(rotations, string.Concat(gc.MageControllers.Select(Rotations)));
        }

        [Fact]
        public void CorrupterCorruptsItsAttackerAndHurtsGravehold()
        {
            var gc = Start("CrookedMask", null, "Corrupter");
            var card = Play(gc, "Corrupter");
            // The damage comes from Mist, so the corruption lands in Mist's deck.
            Hurt(gc, card, 1, Mage(gc, "Mist"));
            Assert.Equal(1, CorruptionsIn(Mage(gc, "Mist").Deck));
            int g = Gravehold(gc);
            Resolve(gc, card, EffectType.Persistent);
            Assert.Equal(g - 1, Gravehold(gc));
        }

        [Fact]
        public void PainSowerHurtsOneAndFocusesAnother()
        {
            var gc = Start("CrookedMask", null, "PainSower");
            var mist = Mage(gc, "Mist");
            string rotations = Rotations(mist);
            Resolve(gc, Play(gc, "PainSower"), EffectType.Persistent);
            Assert.Equal(8, Mage(gc, "Brama").Life);
            // Brama is the one hurt (to 8), and Mist's breaches are the ones turned.
            Assert.NotEqual(rotations, Rotations(mist));
        }

        [Fact]
        public void RuinPriestDiscardsAndGivesThreeCorruptionsToHand()
        {
            var gc = Start("CrookedMask", null, "RuinPriest");
            var brama = TestGame.RunToMain(gc, "Brama");
            int discard = brama.Discard.NumberOfCards;
            Resolve(gc, Play(gc, "RuinPriest"), EffectType.Persistent);
            // Three cards go to the discard and three corruptions come into the hand.
            Assert.Equal(discard + 3, brama.Discard.NumberOfCards);
            Assert.Equal(3, CorruptionsIn(brama.Hand));
        }

        [Fact]
        public void TemptDiscardsCrystalsHurtsAndOffersACard()
        {
            var gc = Start("CrookedMask", null, "Tempt");
            var brama = TestGame.RunToMain(gc, "Brama");
            // The mage with the most crystals in hand is the one Tempt affects; on a tie
            // OrderByDescending keeps the earlier mage in MageControllers.
            var mage = gc.MageControllers.OrderByDescending(m => Count(m.Hand, "Crystal")).First();
            int life = mage.Life.Value;
            int cards = mage.Discard.NumberOfCards + Count(mage.Hand, "Crystal");
            Play(gc, "Tempt");
            Assert.Equal(0, Count(mage.Hand, "Crystal"));
            Assert.Equal(life - 3, mage.Life);
            // The discard grows by one card more than the crystals, which is the offered card.
            Assert.Equal(cards + 1, mage.Discard.NumberOfCards);
        }

        [Fact]
        public void TwistingMadnessPowerAndDiscard()
        {
            var gc = Start("CrookedMask", null, "TwistingMadness");
            var brama = TestGame.RunToMain(gc, "Brama");
            Hurt(gc, gc.GraveholdController, 5);
            // Gravehold and the nemesis are damaged first, so the heals of 3 and 13 are not
            // capped.
            Hurt(gc, gc.NemesisController, 20, brama);
            int g = Gravehold(gc);
            int life = gc.NemesisController.Life.Value;
            var card = Play(gc, "TwistingMadness");
            Resolve(gc, card, EffectType.Power);
            Assert.Equal(g + 3, Gravehold(gc));
            Assert.Equal(life + 13, gc.NemesisController.Life);
            int hand = brama.Hand.NumberOfCards;
            Assert.True(card.CanResolveToDiscardEffect(brama));
            Resolve(gc, card, EffectType.ToDiscard, brama);
            // The discard effect resolved by Brama costs three cards from hand.
            Assert.Equal(hand - 3, brama.Hand.NumberOfCards);
        }

        [Fact]
        public void VexHurtsGraveholdForEachTierThreeDiscarded()
        {
            var gc = Start("CrookedMask", null, "Vex", "RuinPriest", "TwistingMadness", "Burden");
            int g = Gravehold(gc);
            Play(gc, "Vex");
            // Vex hurts Gravehold by 8 in total, and two of the other given cards end in the
            // nemesis discard.
            Assert.Equal(g - 8, Gravehold(gc));
            Assert.Equal(2, gc.NemesisController.Discard.CardControllers.Count(c => c.Identifier != "Vex"));
        }

        [Fact]
        public void BlindAbandonHurtsAndDestroysAHandCard()
        {
            var gc = Start("CrookedMask");
            var brama = TestGame.RunToMain(gc, "Brama");
            int life = brama.Life.Value;
            // The hand size is taken before the corruption is added; it leaves the hand again when
            // resolved, so the drop of 1 is only the destroyed card.
            int hand = brama.Hand.NumberOfCards;
            ResolveCorruption(gc, "BlindAbandon");
            Assert.Equal(life - 1, brama.Life);
            Assert.Equal(hand - 1, brama.Hand.NumberOfCards);
        }

        [Fact]
        public void ContagionReturnsACostZeroCard()
        {
            var gc = Start("CrookedMask");
            var brama = TestGame.RunToMain(gc, "Brama");
            var crystal = brama.Hand.CardControllers.First(c => c.Identifier == "Crystal");
            // A crystal is put in the discard so that there is a cost-zero card to return.
            TestGame.Do(gc, gc.MoveCard(brama, crystal, brama.Discard, MoveCardReason.DiscardPlayerCard));
            int life = brama.Life.Value;
            ResolveCorruption(gc, "Contagion");
            Assert.Equal(life - 1, brama.Life);
            Assert.True(crystal.OwnerLocationController.IsHand);
        }

        [Fact]
        public void DeliriumVeilHurtsGraveholdAndFocuses()
        {
            var gc = Start("CrookedMask");
            var brama = TestGame.RunToMain(gc, "Brama");
            string rotations = Rotations(brama);
            int g = Gravehold(gc);
            ResolveCorruption(gc, "DeliriumVeil");
            Assert.Equal(g - 2, Gravehold(gc));
            Assert.NotEqual(rotations, Rotations(brama));
        }

        [Fact]
        public void DireWisdomGivesASpellAndThreeCorruptions()
        {
            var gc = Start("CrookedMask");
            var brama = TestGame.RunToMain(gc, "Brama");
            ResolveCorruption(gc, "DireWisdom");
            Assert.Single(brama.Discard.CardControllers, c => c is PlayerCardController p && p.IsSpell && p.Identifier != "Spark");
            Assert.Equal(3, CorruptionsIn(brama.Deck));
            // The top of Brama's deck must be one of the three corruptions.
            Assert.IsAssignableFrom<CorruptionCardController>(brama.Deck.TopCard);
        }

        [Fact]
        public void EndlessHungerHurtsGraveholdAndHeals()
        {
            var gc = Start("CrookedMask");
            var brama = TestGame.RunToMain(gc, "Brama");
            // Brama is damaged first so the heal of 2 is not capped.
            Hurt(gc, brama, 3);
            int life = brama.Life.Value;
            int g = Gravehold(gc);
            ResolveCorruption(gc, "EndlessHunger");
            Assert.Equal(g - 3, Gravehold(gc));
            Assert.Equal(life + 2, brama.Life);
        }

        [Fact]
        public void FeverOfWarHurtsAndLetsTheMageDeal()
        {
            var gc = Start("CrookedMask");
            var brama = TestGame.RunToMain(gc, "Brama");
            int life = brama.Life.Value;
            int nemesis = gc.NemesisController.Life.Value;
            ResolveCorruption(gc, "FeverOfWar");
            Assert.Equal(life - 1, brama.Life);
            Assert.Equal(nemesis - 2, gc.NemesisController.Life);
        }

        [Fact]
        public void GrimSightHurtsGraveholdAndMayDestroyTheTopCard()
        {
            var gc = Start("CrookedMask");
            var brama = TestGame.RunToMain(gc, "Brama");
            var top = brama.Deck.TopCard;
            int deck = brama.Deck.NumberOfCards;
            int g = Gravehold(gc);
            ResolveCorruption(gc, "GrimSight");
            Assert.Equal(g - 2, Gravehold(gc));
            Assert.Equal(deck - 1, brama.Deck.NumberOfCards);
            // The old top card is in no mage's deck, hand or discard, so the default choice
            // destroyed it.
            Assert.DoesNotContain(top, gc.MageControllers.SelectMany(m => m.Deck.CardControllers.Concat(m.Hand.CardControllers).Concat(m.Discard.CardControllers)));
        }

        [Fact]
        public void InsatiableAvariceHurtsAndGivesTheCheapestGem()
        {
            var gc = Start("CrookedMask");
            var brama = TestGame.RunToMain(gc, "Brama");
            int life = brama.Life.Value;
            // The lowest cost among supply piles showing a gem on top; Min throws if no pile does.
            int cheapest = gc.GetSupplyPiles(l => l.TopCard is PlayerCardController p && p.IsGem).Min(l => l.TopCard.Cost);
            ResolveCorruption(gc, "InsatiableAvarice");
            Assert.Equal(life - 2, brama.Life);
            // Exactly one gem of that cost other than a crystal must be in Brama's hand.
            Assert.Single(brama.Hand.CardControllers, c => c.Identifier != "Crystal" && c is PlayerCardController p && p.IsGem && c.Cost == cheapest);
        }

        [Fact]
        public void NothingnessDiscardsHurtsAndReturnsATurnOrderCard()
        {
            var gc = Start("CrookedMask");
            var brama = TestGame.RunToMain(gc, "Brama");
            int life = brama.Life.Value;
            int discard = brama.Discard.NumberOfCards;
            int turnOrder = gc.TurnOrderDeck.NumberOfCards;
            // A non-nemesis turn order card must be in the discard for one to be returned to the
            // deck.
            Assert.Contains(gc.TurnOrderDiscard.CardControllers, c => c.ToTurnOrderCard().TurnOrder != TurnOrder.Nemesis);
            ResolveCorruption(gc, "Nothingness");
            Assert.Equal(discard + 2, brama.Discard.NumberOfCards);
            Assert.Equal(life - 2, brama.Life);
            Assert.Equal(turnOrder + 1, gc.TurnOrderDeck.NumberOfCards);
        }

        [Fact]
        public void RecklessMightGivesARelicOnDeckAndHurtsByItsCost()
        {
            var gc = Start("CrookedMask");
            var brama = TestGame.RunToMain(gc, "Brama");
            int life = brama.Life.Value;
            ResolveCorruption(gc, "RecklessMight");
            var relic = (PlayerCardController)brama.Deck.TopCard;
            Assert.True(relic.IsRelic);
            // Integer division rounds half the relic's cost up: cost 5 gives (5 + 1) / 2 = 3 life
            // lost, and cost 4 gives 2.
            Assert.Equal(life - (relic.Cost + 1) / 2, brama.Life);
        }
    }
}

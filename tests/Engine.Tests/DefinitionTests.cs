/*
 * Checks that games started through TestGame.Start match the data in DefinitionCache. For each
 * listed nemesis it checks life, the nemesis deck and the turn order deck, and for each mage it
 * checks life, hand, deck and breaches, plus the supply piles. One test removes optional keys from
 * an embedded definition resource before parsing it, to show that the missing card lists come back
 * empty. Another draws a market from a seeded Random and checks each card against its slot.
 */
using System;
using System.Linq;
using System.Text.Json.Nodes;
using Boomlagoon.JSON;
using Xunit;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Model.Definitions;
using Handelabra.AeonsEnd.Host;

namespace Engine.Tests
{
    /// <summary>
    /// Games set up from the definition data, as the console program creates them.
    /// </summary>
    public class DefinitionTests
    {
        [Theory]
        [InlineData("BlightLord")]
        [InlineData("CarapaceQueen")]
        [InlineData("CrookedMask")]
        [InlineData("PrinceOfGluttons")]
        [InlineData("Rageborne")]
        [InlineData("WaywardOne")]
        public void EachNemesisSetsUpFromItsDefinition(string identifier)
        {
            var gc = TestGame.Start(identifier, new[] { "Brama", "Mist" });
            var definition = DefinitionCache.GetNemesisDefinition(identifier);
            var nemesis = gc.Game.Nemesis;

            Assert.Equal(StateType.GameSetup, gc.StateController.StateType);
            Assert.Equal(definition.MaxLife, nemesis.Life);
            Assert.Equal(30, gc.GraveholdController.Life);
            // ownCards counts only the deck definitions tagged with this nemesis's identifier; the
            // game is expected to hold nine cards beyond those.
            int ownCards = definition.NemesisDeckDefinitions.Count(d => d.NemesisIdentifier == identifier);
            // Deck, play area and discard are summed, so the count holds even if setup has already
            // moved cards out of the deck.
            Assert.Equal(ownCards + 9, nemesis.Deck.NumberOfCards + gc.NemesisController.PlayArea.NumberOfCards + nemesis.Discard.NumberOfCards);
            Assert.Equal(definition.NemesisSpecificDeckIdentifier, nemesis.NemesisSpecificDeck?.Identifier);
            Assert.Equal(6, gc.Game.TurnOrderDeck.NumberOfCards);
            // Two of the six turn order cards must belong to the nemesis.
            Assert.Equal(2, gc.Game.TurnOrderDeck.Cards.Cast<TurnOrderCard>().Count(c => c.TurnOrder == TurnOrder.Nemesis));
        }

        [Theory]
        [InlineData("Adelheim,Brama,Jian,Kadir")]
        [InlineData("Lash,Malastar,Mist,Phaedraxa")]
        [InlineData("Xae,Xaxos")]
        public void EachMageSetsUpFromItsDefinition(string mages)
        {
            var gc = TestGame.Start("Rageborne", mages.Split(','));

            foreach (var mage in gc.MageControllers)
            {
                var definition = DefinitionCache.GetMageDefinition(mage.Identifier);
                Assert.Equal(definition.MaxLife, mage.Life);
                Assert.Equal(0, mage.Charges);
                // Both sequences are sorted, so only the identifiers are compared and not the
                // order the hand holds them in.
                Assert.Equal(definition.StartingHandDefinitions.Select(d => d.Identifier).OrderBy(s => s), mage.Hand.CardControllers.Select(c => c.Identifier).OrderBy(s => s));
                Assert.Equal(definition.StartingDeckDefinitions.Select(d => d.Identifier).OrderBy(s => s), mage.Deck.CardControllers.Select(c => c.Identifier).OrderBy(s => s));
                Assert.Equal(new[] { 1, 2, 3, 4 }, mage.BreachControllers.Select(b => b.Number));
                foreach (var breach in mage.BreachControllers)
                {
                    Assert.Equal(definition.GetInitialRotationOfBreach(breach.Identifier), breach.Rotation);
                }
            }
            var piles = gc.GetSupplyPiles().ToList();
            Assert.Equal(9, piles.Count);
            // The expected pile size comes from the pile's first card: 7 when it is a gem,
            // otherwise 5.
            Assert.All(piles, p => Assert.Equal(p.CardControllers.Cast<PlayerCardController>().First().IsGem ? 7 : 5, p.NumberOfCards));
        }

        [Fact]
        public void DefinitionsWithoutTheirOptionalCardListsHaveNone()
        {
            var mage = Load<MageDefinition>("MageList", "mages", "Brama", "startingHandIdentifiers", "startingDeckIdentifiers");
            var nemesis = Load<NemesisDefinition>("NemesisRageborne", "nemeses", "Rageborne", "nemesisDeck");

            Assert.Empty(mage.StartingHandDefinitions);
            Assert.Empty(mage.StartingDeckDefinitions);
            // With "nemesisDeck" removed, the Rageborne definition still has deck entries, but
            // none of them names a nemesis.
            Assert.NotEmpty(nemesis.NemesisDeckDefinitions);
            Assert.All(nemesis.NemesisDeckDefinitions, d => Assert.Null(d.NemesisIdentifier));
        }

        /// <summary>
        /// Loads one entry of a definition file with the given keys left out.
        /// </summary>
        private static T Load<T>(string file, string key, string identifier, params string[] without) where T : BaseDefinition, new()
        {
            // The resource name is built from the file argument, so "MageList" reads
            // "Handelabra.AeonsEnd.Engine.Definitions.MageList.txt".
            using var stream = typeof(BaseDefinition).Assembly.GetManifestResourceStream("Handelabra.AeonsEnd.Engine.Definitions." + file + ".txt");
            // Single throws unless exactly one entry under the key has the identifier.
            var entry = JsonNode.Parse(stream)[key].AsArray().Single(e => (string)e["identifier"] == identifier).AsObject();
            foreach (var k in without)
            {
                entry.Remove(k);
            }
            // The edited System.Text.Json node is serialized and parsed again as a Boomlagoon
            // JSONObject, the type CreateDefinition accepts.
            return new T().CreateDefinition<T>(JSONObject.Parse(entry.ToJsonString()));
        }

        [Fact]
        public void MarketSetupDrawsNineCardsThatFitItsSlots()
        {
            var setup = DefinitionCache.GetMarketSetupDefinition("Basic");
            // The fixed seed makes the draw repeatable.
            var drawn = ConsoleHost.DrawMarket(setup, new Random(3)).Select(DefinitionCache.GetPlayerCardDefinition).ToList();

            Assert.Equal(9, setup.Slots.Count());
            // Nine distinct identifiers mean no card was drawn twice.
            Assert.Equal(9, drawn.Select(d => d.Identifier).Distinct().Count());
            // Zip pairs each slot with the card at the same position, so the draw is expected to
            // come back in slot order.
            foreach (var (slot, card) in setup.Slots.Zip(drawn))
            {
                Assert.Equal(slot.CardType, card.PlayerCardType);
                // A missing bound means no limit on that side: 0 below, int.MaxValue above.
                Assert.InRange(card.Cost, slot.MinimumCost ?? 0, slot.MaximumCost ?? int.MaxValue);
            }
        }
    }
}

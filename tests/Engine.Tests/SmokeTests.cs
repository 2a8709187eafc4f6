using Xunit;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;

namespace Engine.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void GameStarts()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Brama", "Mist" });
            var mage = TestGame.RunToMain(gc, "Brama");
            Assert.NotNull(mage);
            var card = TestGame.GiveCard(gc, mage, "Blaze");
            Assert.True(card.OwnerLocationController.IsHand);
            Assert.Contains(TestGame.Offers<PrepSpellActivation>(gc), a => a.SpellToPrep == card);
        }
    }
}

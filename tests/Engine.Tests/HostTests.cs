/*
 * Runs the console host in-process with scripted keyboard input and checks its exit code and
 * printed log. Run swaps Console input and output and restores them even if Main throws. The
 * Console collection keeps these tests from running in parallel with each other while they share
 * the global console.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Handelabra.AeonsEnd.Host;

namespace Engine.Tests
{
    /// <summary>
    /// The console program driven by typed input.
    /// </summary>
    [Collection("Console")]
    public class HostTests
    {
        private static (int, string) Run(string input, params string[] args)
        {
            var output = new StringWriter();
            var oldIn = Console.In;
            var oldOut = Console.Out;
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try
            {
                return (ConsoleHost.Main(args), output.ToString());
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
        }

        [Fact]
        public void TypedChoicesPlayAWholeRoundOfMageAndNemesisTurns()
        {
            // Each "\n99\n0\n" answers prompts with a blank line, 99 and 0. The 120 repeats supply
            // enough input for a full round of turns.
            var input = string.Concat(Enumerable.Repeat("\n99\n0\n", 120));
            var (code, output) = Run(input, "Rageborne", "Brama,Mist", "Basic", "42", "--nemesis-cards", "Devastate,Needlemaw", "--save", System.IO.Path.GetTempFileName());

            Assert.Equal(0, code);
            foreach (var state in new[] { "StartOfTurn", "StartOfCasting", "Casting", "EndOfCasting", "Main", "StartOfDraw", "Draw", "EndOfTurn", "DetermineNextTurn" })
            {
                Assert.Contains("to the " + state + " state", output);
            }
            Assert.Contains("Brama played Crystal", output);
            Assert.Contains("Rageborne draws the top card of their deck", output);
            Assert.Contains("Rageborne played Devastate", output);
            Assert.Contains("Mist begins their turn", output);
        }

        [Fact]
        public void QuartzShardShowsItsChoiceAndTheGameGoesOn()
        {
            var gc = TestGame.Start("Rageborne", new[] { "Brama", "Mist" }, supply: TestGame.Supply.Skip(1).Append("QuartzShard").ToArray());
            TestGame.GiveCard(gc, TestGame.RunToMain(gc, "Brama"), "QuartzShard");
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, ConsoleHost.Serialize(gc.Game));
            // Resumes from the serialized game. The typed choices are expected to select
            // QuartzShard and place the revealed card, then q ends the run.
            var (code, output) = Run("4\n0\n0\nq\n", "--continue", file);

            Assert.Equal(0, code);
            Assert.Contains("Select between \"Place on top\" and \"Place on bottom\" (Nemesis)", output);
            // Only the text after the placement prompt is checked, so the status line shows aether
            // 2 after the choice.
            Assert.Contains("Brama: life 10 aether 2", output.Split("1) Place on bottom").Last());
        }

        [Theory]
        [InlineData("Nobody", "Brama", "Basic")]
        [InlineData("Rageborne", "Brama,Nobody", "Basic")]
        [InlineData("Rageborne", "Brama", "Crystal,Spark")]
        [InlineData("Rageborne", "Brama", "Basic", "seed")]
        public void WrongArgumentsShowTheUsageLine(params string[] args)
        {
            var (code, output) = Run("", args);

            // Exit code 2 and the usage line are expected for an unknown nemesis, an unknown mage,
            // an unknown card list and a non-numeric seed.
            Assert.Equal(2, code);
            Assert.Contains(ConsoleHost.Usage, output);
        }
    }
}

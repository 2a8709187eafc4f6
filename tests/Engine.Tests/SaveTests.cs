using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Host;
using Xunit;

namespace Engine.Tests
{
    /// <summary>
    /// Save, continue, undo and replay through the console program, its console redirected.
    /// </summary>
    [Collection("Console")]
    public class SaveTests : IDisposable
    {
        private static readonly string[] NewGame = { "Rageborne", "Brama,Mist", "Basic", "42" };

        private readonly string folder = Directory.CreateTempSubdirectory("saves").FullName;

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ContinuedGameGoesOnAsIfNeverStopped()
        {
            var stopped = new Player(7, 0, 40);
            Run(stopped, NewGame.Append("--save").Append(SaveFile("a")).ToArray());
            Run(new Player(7, stopped.Reads, 120), "--continue", SaveFile("a"));
            Run(new Player(7, 0, 120), NewGame.Append("--save").Append(SaveFile("b")).ToArray());

            Assert.Equal(Fingerprint(SaveFile("b")), Fingerprint(SaveFile("a")));
        }

        [Fact]
        public void UndoReturnsToTheLastSavePoint()
        {
            // Brama plays two crystals (the first moves of starting cards drop the earlier save
            // points), gains a charge, and takes it back.
            var output = Run(new StringReader("undo\n0\n0\n6\nundo\nq\n"), NewGame.Append("--save").Append(SaveFile("a")).ToArray());

            Assert.Contains("nothing to undo", output);
            var shown = Regex.Matches(output, @"\n  Brama: [^\n]*").Select(m => m.Value).ToList();
            Assert.Equal(5, shown.Count);
            Assert.Contains("aether 0 charges 1/4", shown[3]);
            Assert.Equal(shown[2], shown[4]);
        }

        [Fact]
        public void ReplayReachesTheSavedState()
        {
            Run(new Player(1, 0, 150), "CrookedMask", "Adelheim,Kadir", "Basic", "42", "--save", SaveFile("a"));
            var kinds = ConsoleHost.Deserialize(System.IO.File.ReadAllBytes(SaveFile("a"))).Journal.JournalEntries.OfType<UseActivationJournalEntry>().Select(e => e.ActivationType).ToHashSet();
            var output = Run(new StringReader("q\n"), "--replay", SaveFile("a"), "--save", SaveFile("b"));

            Assert.Subset(kinds, new[] { "SupplyPile", "Breach", "PrepSpell", "CastSpell", "SelectBreach", "SelectCard", "SelectEffect", "SelectTarget", "SelectTurnTaker" }.Select(k => k + "Activation").ToHashSet());
            Assert.DoesNotContain("The replay stops", output);
            Assert.Equal(Fingerprint(SaveFile("a")), Fingerprint(SaveFile("b")));
        }

        private string SaveFile(string name)
        {
            return Path.Combine(folder, name + ".sav");
        }

        private static string Run(TextReader input, params string[] args)
        {
            var output = (input as Player)?.Output ?? new StringWriter();
            var (oldIn, oldOut) = (Console.In, Console.Out);
            Console.SetIn(input);
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, ConsoleHost.Main(args));
            }
            finally
            {
                Console.SetIn(oldIn);
                Console.SetOut(oldOut);
            }
            return output.ToString();
        }

        /// <summary>
        /// Where everything of a saved game stands: state, lives, every card in every pile, and the next random number.
        /// </summary>
        private static string Fingerprint(string file)
        {
            var game = ConsoleHost.Deserialize(System.IO.File.ReadAllBytes(file));
            var locations = game.TurnTakers.SelectMany(t => new[] { t.Deck, t.Discard, t.PlayArea }.Concat((t as Mage)?.Breaches.Prepend(((Mage)t).Hand) ?? Enumerable.Empty<Location>()))
                .Concat(game.SupplyArea.SubLocations).Append(game.TurnOrderDeck).Append(game.TurnOrderDiscard);
            return $"{game.RandomSeed} {game.State.StateType} {game.TurnTaker?.Identifier} {game.TurnIndex} {game.Gravehold.Life} {game.RNG.Next()} "
                + string.Join(" ", game.TurnTakers.Select(t => t.Identifier + t.Life + "/" + (t as Mage)?.Charges))
                + string.Join(" ", locations.Select(l => l.Identifier + (l as Breach)?.Rotation + ":" + string.Join(",", l.Cards.Select(c => c.InstanceIdentifier))));
        }

        /// <summary>
        /// Answers each prompt with a seeded random choice, taking a card from the supply half the
        /// times one is offered, after skipping the first draws of its sequence; once it has read
        /// the given number of lines it quits at the next main phase menu.
        /// </summary>
        private class Player : TextReader
        {
            public readonly StringWriter Output = new StringWriter();
            public int Reads { get; private set; }
            private readonly Random random;
            private readonly int limit;

            public Player(int seed, int skip, int limit)
            {
                this.random = new Random(seed);
                this.limit = limit;
                for (this.Reads = 0; this.Reads < skip; this.Reads++)
                {
                    this.random.NextDouble();
                }
            }

            public override string ReadLine()
            {
                var text = this.Output.GetStringBuilder();
                var tail = text.ToString(Math.Max(0, text.Length - 4000), Math.Min(4000, text.Length));
                var menu = tail.Substring(tail.LastIndexOf("\n[") + 1);
                if (this.Reads >= this.limit && Regex.IsMatch(menu, @"\) Continue \(FinishedMainPhase\)\nchoose [^\n]*$"))
                {
                    return "q";
                }
                this.Reads++;
                var draw = this.random.NextDouble();
                var gain = Regex.Match(menu, @"\n  (\d+)\) Gain [^\n]*\n(  \d+\)[^\n]*\n)*choose [^\n]*$");
                var choose = Regex.Match(menu, @"choose 0\.\.(\d+)[^\n]*$");
                return gain.Success && draw < 0.5 ? gain.Groups[1].Value
                    : choose.Success ? ((int)(draw * (int.Parse(choose.Groups[1].Value) + 1))).ToString() : draw < 0.5 ? "o" : "n";
            }
        }
    }
}

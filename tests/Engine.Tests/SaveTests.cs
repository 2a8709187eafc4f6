/*
 * These tests save a game, continue or replay it, and check that it ends up exactly where a game
 * that was never stopped would be, comparing the two by a fingerprint string. The console tests
 * call ConsoleHost.Main with redirected Console.In and Console.Out, fed either by fixed input or
 * by Player, which answers with seeded random choices. The engine tests install Keep's hook on the
 * engine's save suggestions to capture serialized bytes, then AssertContinuedAlike restores those
 * bytes and runs both games to the next mage's main phase. The "Console" collection keeps these
 * tests from running in parallel with each other while they swap the process-wide console streams.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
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
        /// <summary>
        /// Positional arguments that start a fresh game, shared by the console runs; each test
        /// appends its own --save path or other options.
        /// </summary>
        private static readonly string[] NewGame = { "Rageborne", "Brama,Mist", "Basic", "42" };

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own temporary folder,
        /// and Dispose deletes it.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory("saves").FullName;

        /// <summary>
        /// Captured at construction so Dispose can restore it after a test that moves the working
        /// directory into the temporary folder.
        /// </summary>
        private readonly string directory = Environment.CurrentDirectory;

        /// <summary>
        /// Serialized game last captured by the hook that Keep installs; AssertContinuedAlike
        /// restores from it.
        /// </summary>
        private byte[] kept;

        public void Dispose()
        {
            // Restoring first means the folder is no longer the working directory when it is
            // deleted recursively.
            Environment.CurrentDirectory = this.directory;
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ContinuedGameGoesOnAsIfNeverStopped()
        {
            // Seed 7, no skipped draws, and a limit of 40 reads, after which it quits at the next
            // main phase menu.
            var stopped = new Player(7, 0, 40);
            Run(stopped, NewGame.Append("--save").Append(SaveFile("a")).ToArray());
            // Skipping stopped.Reads draws resumes the same random sequence at the point the first
            // run stopped. Reads starts at that count, so the limit of 120 counts answers across
            // both runs, the same as the uninterrupted run on the next line.
            Run(new Player(7, stopped.Reads, 120), "--continue", SaveFile("a"));
            Run(new Player(7, 0, 120), NewGame.Append("--save").Append(SaveFile("b")).ToArray());

            // Both save files are fingerprinted, so the continued save must match the
            // uninterrupted one in every pile and in the next random number.
            Assert.Equal(Fingerprint(SaveFile("b")), Fingerprint(SaveFile("a")));
        }

        [Fact]
        public void UndoReturnsToTheLastSavePoint()
        {
            // Brama plays two crystals (the first moves of starting cards drop the earlier save
            // points), gains a charge, and takes it back.
            var output = Run(new StringReader("undo\n0\n0\n6\nundo\nq\n"), NewGame.Append("--save").Append(SaveFile("a")).ToArray());

            // The first "undo" comes before anything has been saved, so the host must report there
            // is nothing to undo.
            Assert.Contains("nothing to undo", output);
            // Collects every printed status line for Brama, one for each time the board is shown.
            var shown = Regex.Matches(output, @"\n  Brama: [^\n]*").Select(m => m.Value).ToList();
            Assert.Equal(5, shown.Count);
            Assert.Contains("aether 0 charges 1/4", shown[3]);
            // The status shown after the undo must equal the one shown before the charge was
            // gained.
            Assert.Equal(shown[2], shown[4]);
        }

        [Fact]
        public void ReplayReachesTheSavedState()
        {
            Run(new Player(1, 0, 150), "CrookedMask", "Adelheim,Kadir", "Basic", "42", "--save", SaveFile("a"));
            // Reads the activation type names recorded in the saved journal of the random game.
            var kinds = ConsoleHost.Deserialize(System.IO.File.ReadAllBytes(SaveFile("a"))).Journal.JournalEntries.OfType<UseActivationJournalEntry>().Select(e => e.ActivationType).ToHashSet();
            // The single "q" answers the first prompt after the replay, and --save writes the
            // replayed state to b.
            var output = Run(new StringReader("q\n"), "--replay", SaveFile("a"), "--save", SaveFile("b"));

            // Assert.Subset takes the superset first, so every listed activation kind must appear
            // in the journal; the random game must have used each of them.
            Assert.Subset(kinds, new[] { "SupplyPile", "Breach", "PrepSpell", "CastSpell", "SelectBreach", "SelectCard", "SelectEffect", "SelectTarget", "SelectTurnTaker" }.Select(k => k + "Activation").ToHashSet());
            Assert.DoesNotContain("The replay stops", output);
            Assert.Equal(Fingerprint(SaveFile("a")), Fingerprint(SaveFile("b")));
        }

        [Fact]
        public void SaveWhileANemesisPowerResolvesGoesOnFromBeforeIt()
        {
            var gc = TestGame.Start("BlightLord", new[] { "Xae", "Jian", "Mist" }, new[] { "EyeOfNothing" }, seed: 99);
            // Captures the last save suggested while a nemesis card is still in the play area,
            // that is, partway through its resolution.
            Keep(gc, g => g.NemesisController.PlayArea.CardControllers.Any());
            TestGame.RunUntil(gc, g => g.NemesisController.Discard.CardControllers.Any());

            AssertContinuedAlike(gc);
        }

        [Fact]
        public void SaveBetweenTwoNemesisCardsDoesNotResolveTheFirstAgain()
        {
            var gc = TestGame.Start("BlightLord", new[] { "Xae", "Jian", "Mist" }, new[] { "ShardSpitter", "EyeOfNothing" }, seed: 99);
            // Captures saves taken in the main state while no mage is current.
            Keep(gc, g => g.IsCurrentState(StateType.Main) && g.MageController == null);
            TestGame.RunUntil(gc, g => g.NemesisController.PlayArea.CardControllers.OfType<NemesisCardController>().Any(c => c.PowerCount == 1));

            AssertContinuedAlike(gc);
        }

        [Fact]
        public void SaveAtAStartOfTurnKeepsWhatItsTriggersDid()
        {
            // With no jade left, the track advances twice at the start of a turn and Gravehold suffers 7.
            var gc = TestGame.Start("BlightLord", new[] { "Xae", "Jian", "Mist" }, seed: 99);
            // The cast reaches BlightLord-specific members such as the tainted jade pile and the
            // token count.
            var bl = (BlightLordNemesisController)gc.NemesisController;
            // Gains every card in the tainted jade pile so the pile is empty before the start of
            // the next turn.
            TestGame.Exhaust(bl.GainTaintedJades(bl.TaintedJadePile.NumberOfCards, gc.MageControllers.First()));
            Keep(gc, g => g.IsCurrentState(StateType.StartOfTurn));
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Main));

            Assert.Equal(2, bl.Tokens);
            AssertContinuedAlike(gc);
        }

        [Theory]
        [InlineData(null)]
        [InlineData("BlastingStaff")]
        [InlineData("TemporalHelix")]
        public void ScryingBoltContinuedMidCastKeepsTheChoice(string castBy)
        {
            // The supply is the first seven default piles plus ScryingBolt and the casting card;
            // in the null case it still takes BlastingStaff, so the supply is the same size in
            // every case.
            var gc = TestGame.Start("Rageborne", new[] { "Brama", "Mist" }, supply: TestGame.Supply.Take(7).Append("ScryingBolt").Append(castBy ?? "BlastingStaff").ToArray());
            var brama = TestGame.RunToMain(gc, "Brama");
            var spell = TestGame.GiveCard(gc, brama, "ScryingBolt");
            var prep = TestGame.Offers<PrepSpellActivation>(gc).Single(a => a.SpellToPrep == spell);
            // Preps the bolt into the mage's first breach, and the next lines give the one charge
            // the bolt can spend.
            prep.GiveInfo(brama.BreachControllers.First());
            TestGame.Use(prep);
            TestGame.Do(gc, gc.AdjustCharges(brama, brama, 1));
            // Cast in the casting phase, or by a card played in the main phase.
            var card = castBy == null ? spell : TestGame.GiveCard(gc, brama, castBy);
            // Only the casting-phase case needs to run on; in the other cases the card is played
            // from the main phase where the game already stands.
            if (castBy == null)
            {
                TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Casting) && g.MageController == brama);
            }
            // Keeps saves suggested while a card sits in the reveal area, which is partway through
            // the cast.
            Keep(gc, g => g.RevealArea.CardControllers.Any());
            // When no cast activation is offered for the bolt, cast is null and the casting card
            // is played instead.
            var cast = TestGame.Offers<CastSpellActivation>(gc).SingleOrDefault(a => a.SpellToCast == spell);
            cast?.GiveInfo(cast.FindValidDamageTargets().First());
            TestGame.Use(cast ?? (Activation)TestGame.Offers<PlayCardActivation>(gc).Single(a => a.PlayerCardToPlay == card));

            var continued = AssertContinuedAlike(gc);
            // When castBy is null, card and spell are the same instance, so it is checked twice.
            Assert.All(new[] { spell, card }, c => Assert.True(continued.FindPlayerCardControllers(x => x.InstanceIdentifier == c.InstanceIdentifier).Single().HasContinuableCoroutineFinished()));
        }

        [Fact]
        public void ReplayGainsACardAfterABreachWasDestroyed()
        {
            var gc = TestGame.Start("WaywardOne", new[] { "Brama", "Mist" }, new[] { "Netherspawn" });
            // Runs until some card has been moved out of the game.
            TestGame.RunUntil(gc, g => g.Game.OutOfGame.SubLocations.Any());
            var mist = TestGame.RunToMain(gc, "Mist");
            // Plays every card offered, then buys the first supply pile that Mist can afford.
            TestGame.Offers<PlayCardActivation>(gc).ForEach(TestGame.Use);
            TestGame.Use(TestGame.Offers<SupplyPileActivation>(gc).First(a => a.Cost <= mist.AetherTotal));
            // Saves straight from the engine, without the host, so the replay starts from a file
            // the console never wrote.
            File.WriteAllBytes(SaveFile("a"), ConsoleHost.Serialize(gc.Game));
            Run(new StringReader("q\n"), "--replay", SaveFile("a"), "--save", SaveFile("b"));

            Assert.Equal(Fingerprint(SaveFile("a")), Fingerprint(SaveFile("b")));
        }

        [Fact]
        public void ContinueAndReplayGoOnFromTheSaveAndWithTheNemesisCards()
        {
            // Brama plays two crystals, gains a charge and takes it back; the game is continued,
            // the charge gained and taken back again; then it is replayed, saving to game.sav.
            Environment.CurrentDirectory = this.folder;
            // Starts a new game with Needlemaw among the nemesis cards, then plays two crystals,
            // gains a charge, undoes it and quits.
            Run(new StringReader("0\n0\n6\nundo\nq\n"), NewGame.Concat(new[] { "--nemesis-cards", "Needlemaw", "--save", SaveFile("a") }).ToArray());
            var output = Run(new StringReader("6\nundo\nq\n"), "--continue", SaveFile("a"));
            // Without --save the replay writes game.sav to the working directory, which is the
            // temporary folder set above.
            Run(new StringReader("q\n"), "--replay", SaveFile("a"));

            var shown = Regex.Matches(output, @"\n  Brama: [^\n]*").Select(m => m.Value).ToList();
            // The first status of the continued game shows the state from before the undone
            // charge.
            Assert.Contains("aether 2 charges 0/4", shown[0]);
            Assert.Equal(shown[0], shown[2]);
            Assert.Equal(Fingerprint(SaveFile("a")), Fingerprint("game.sav"));
        }

        /// <summary>
        /// Keeps the last save the engine suggests while the condition holds.
        /// </summary>
        private void Keep(GameController gc, Func<GameController, bool> condition)
        {
            // Replaces any hook installed earlier. Each suggestion while the condition is false
            // returns the previous bytes, so kept ends as the last save taken while the condition
            // held.
            gc.OnSuggestSaveInvoker = () => this.kept = condition(gc) ? ConsoleHost.Serialize(gc.Game) : this.kept;
        }

        /// <summary>
        /// Continues the kept save, plays it and the uninterrupted game on to the next mage's main phase, and compares them.
        /// </summary>
        private GameController AssertContinuedAlike(GameController gc)
        {
            // Restores a separate game from the kept bytes, while gc carries on uninterrupted.
            var continued = TestGame.Start(ConsoleHost.Deserialize(this.kept), true);
            TestGame.RunUntil(continued, g => g.IsCurrentState(StateType.Main) && g.MageController != null);
            TestGame.RunUntil(gc, g => g.IsCurrentState(StateType.Main) && g.MageController != null);
            // Both games must agree down to the next random number.
            Assert.Equal(Fingerprint(gc.Game), Fingerprint(continued.Game));
            return continued;
        }

        private string SaveFile(string name)
        {
            return Path.Combine(folder, name + ".sav");
        }

        private static string Run(TextReader input, params string[] args)
        {
            // A Player writes to its own Output, so it can read the menus printed before each
            // prompt; other readers get a fresh writer.
            var output = (input as Player)?.Output ?? new StringWriter();
            // Saved so the finally block can restore the console even if Main throws or the exit
            // code assertion fails.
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
            return Fingerprint(ConsoleHost.Deserialize(System.IO.File.ReadAllBytes(file)));
        }

        private static string Fingerprint(Game game)
        {
            // The Location list for every turn taker is its deck, discard and play area, plus the
            // hand and then the breaches for mages. The supply piles and the turn order deck and
            // discard are added after it.
            var locations = game.TurnTakers.SelectMany(t => new[] { t.Deck, t.Discard, t.PlayArea }.Concat((t as Mage)?.Breaches.Prepend(((Mage)t).Hand) ?? Enumerable.Empty<Location>()))
                .Concat(game.SupplyArea.SubLocations).Append(game.TurnOrderDeck).Append(game.TurnOrderDiscard);
            // RNG.Next() advances the game's generator, so two games match only if their
            // generators stood at the same point. Card order is included through the instance
            // identifiers in each location.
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
            /// <summary>
            /// Counts answered prompts, including the skipped draws, because the constructor starts
            /// it at the skip count.
            /// </summary>
            public int Reads { get; private set; }
            private readonly Random random;
            private readonly int limit;

            public Player(int seed, int skip, int limit)
            {
                this.random = new Random(seed);
                this.limit = limit;
                // Discards skip draws so this reader carries on the sequence of an earlier reader
                // with the same seed.
                for (this.Reads = 0; this.Reads < skip; this.Reads++)
                {
                    this.random.NextDouble();
                }
            }

            public override string ReadLine()
            {
                var text = this.Output.GetStringBuilder();
                // Only the last 4000 characters are examined; the current menu is near the end of
                // the output.
                var tail = text.ToString(Math.Max(0, text.Length - 4000), Math.Min(4000, text.Length));
                // The menu starts at the last line beginning with "["; if there is none,
                // LastIndexOf gives -1 and the whole tail is used.
                var menu = tail.Substring(tail.LastIndexOf("\n[") + 1);
                // Once past the limit, the player quits only at the main phase menu whose last
                // option is Continue (FinishedMainPhase), so the game is left at a point where it
                // can be saved.
                if (this.Reads >= this.limit && Regex.IsMatch(menu, @"\) Continue \(FinishedMainPhase\)\nchoose [^\n]*$"))
                {
                    return "q";
                }
                // "q" returns before this, so every answered prompt takes exactly one draw and
                // Reads stays aligned with the random sequence.
                this.Reads++;
                var draw = this.random.NextDouble();
                // Finds the number of a Gain option in a menu that ends with the choose prompt.
                var gain = Regex.Match(menu, @"\n  (\d+)\) Gain [^\n]*\n(  \d+\)[^\n]*\n)*choose [^\n]*$");
                var choose = Regex.Match(menu, @"choose 0\.\.(\d+)[^\n]*$");
                // For a prompt of "choose 0..4" and a draw of 0.63, the answer is (int)(0.63 × 5)
                // = 3. A Gain option is taken when the draw is below 0.5, and prompts without a
                // numeric range get "o" or "n" by the same draw.
                return gain.Success && draw < 0.5 ? gain.Groups[1].Value
                    : choose.Success ? ((int)(draw * (int.Parse(choose.Groups[1].Value) + 1))).ToString() : draw < 0.5 ? "o" : "n";
            }
        }
    }
}

/*
 * Runs a whole game at the console: Main reads the arguments, then builds a new game, loads a
 * saved one, or loads one to replay its recorded choices. Play wires the GameController's hooks to
 * this class and then, on this thread, alternates between advancing the engine's state and asking
 * for one activation through UseOne and Configure. Every prompt goes through Ask, which turns "q"
 * and "undo" into exceptions that unwind the engine back to Main. Main then exits, or reloads the
 * latest kept save point and plays on. The static fields gc, savePoints, answers and replay are
 * shared by all of these methods and reset per match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Model.Definitions;

namespace Handelabra.AeonsEnd.Host
{
    /// <summary>
    /// The console front end: creates the game, runs its coroutines to their end on this thread,
    /// shows the choices the engine offers and takes typed commands. It writes the game to the save
    /// file whenever the engine suggests a save, and keeps those save points for undo.
    /// </summary>
    public static class ConsoleHost
    {
        /// <summary>
        /// Printed after any argument, file or save-format error in Main, which then exits with
        /// code 2.
        /// </summary>
        public const string Usage = "usage: dotnet run --project host -- (NEMESIS MAGE[,MAGE..] (SUPPLY1,..,SUPPLY9 | MARKETSETUP) [SEED] [DIFFICULTY] [--nemesis-cards ID,..] | --continue FILE | --replay FILE) [--save FILE]";

        /// <summary>
        /// Thrown from Ask so that typing "q" unwinds every engine coroutine back to Main, which
        /// returns 0.
        /// </summary>
        private class QuitException : Exception { }

        /// <summary>
        /// Thrown from Ask once the save points after the one to restore are dropped; Main catches
        /// it and reloads the last remaining save point.
        /// </summary>
        private class UndoException : Exception { }

        /// <summary>
        /// Replaced by each Play; Save, Status, About and ResolveGroup all read the game through
        /// it.
        /// </summary>
        private static GameController gc;

        /// <summary>
        /// Where each suggested save is written: the --save FILE, else the file continued, else game.sav.
        /// </summary>
        private static string saveFile;

        /// <summary>
        /// The saves since the last clear, each with the number of answers typed when it was taken.
        /// </summary>
        private static List<(byte[] Data, int Answers)> savePoints = new List<(byte[] Data, int Answers)>();

        /// <summary>
        /// Counts the answers Ask has returned; "q" and "undo" are not counted, and undo does not
        /// lower it.
        /// </summary>
        private static int answers;

        /// <summary>
        /// The recorded choices of a game being replayed; the next one is the first this game has not recorded yet.
        /// </summary>
        private static List<UseActivationJournalEntry> replay = new List<UseActivationJournalEntry>();

        public static int Main(string[] args)
        {
            Game game;
            bool continuing = false;
            savePoints.Clear();
            replay.Clear();
            answers = 0;
            // The --save pair is removed first, so the length checks below see only the other
            // arguments. Without --save, continuing writes back into the file it loaded, and
            // anything else writes game.sav.
            saveFile = TakeOption(ref args, "--save") ?? (args.Length > 1 && args[0] == "--continue" ? args[1] : "game.sav");
            try
            {
                // Exactly two arguments are needed here, e.g. "--continue game.sav"; anything else
                // is parsed as a new game.
                if (args.Length == 2 && (args[0] == "--continue" || args[0] == "--replay"))
                {
                    // The loaded save becomes the first save point with zero answers, so undo can
                    // always come back to where the session began.
                    savePoints.Add((File.ReadAllBytes(args[1]), 0));
                    game = Deserialize(savePoints[0].Data);
                    continuing = args[0] == "--continue";
                    if (!continuing)
                    {
                        savePoints.Clear();
                        // Replay keeps only the recorded choices and builds a new game from the
                        // loaded one, the same way as "play the same match again".
                        replay.AddRange(game.Journal.JournalEntries.OfType<UseActivationJournalEntry>());
                        game = new Game(game, true);
                    }
                }
                else
                {
                    // The seed is not needed here; the game carries it and it is printed at game
                    // over.
                    game = CreateGame(args, out _);
                }
            }
            catch (Exception e) when (e is ArgumentException || e is IOException || e is SerializationException)
            {
                Console.WriteLine(e.Message);
                Console.WriteLine(Usage);
                return 2;
            }
            while (true)
            {
                try
                {
                    Play(game, continuing);
                    // The seed is printed so the same match can be started again by passing it as
                    // the SEED argument.
                    Console.WriteLine($"Game over: {gc.GameOverEndingResult} (seed {gc.Game.RandomSeed})");
                    if (Ask("play the same match again? y/n") != "y")
                    {
                        return 0;
                    }
                    // The new game is built from the finished one, and the save points and the
                    // replay list are cleared so they do not reach into the new match.
                    game = new Game(gc.Game, true);
                    continuing = false;
                    savePoints.Clear();
                    replay.Clear();
                }
                catch (QuitException)
                {
                    return 0;
                }
                catch (UndoException)
                {
                    // Ask has already dropped the later save points, so the last one left is the
                    // state to go back to. The undo path is outside the argument try block, so an
                    // error while loading here is not turned into the usage message.
                    game = Deserialize(savePoints[savePoints.Count - 1].Data);
                    // The restored point is stamped with the current answer count. That way an
                    // undo typed straight away skips it: with points at 0, 2 and 4 answers and
                    // answers at 5, the first undo restores the point at 4 and restamps it as 5. A
                    // second undo then finds the point at 2.
                    savePoints[savePoints.Count - 1] = (savePoints[savePoints.Count - 1].Data, answers);
                    File.WriteAllBytes(saveFile, savePoints[savePoints.Count - 1].Data);
                    replay.Clear();
                    continuing = true;
                }
            }
        }

        /// <summary>
        /// Checks the arguments against the definitions and creates the game.
        /// </summary>
        public static Game CreateGame(string[] args, out int seed)
        {
            // The --nemesis-cards pair is taken out first; the rest must be NEMESIS MAGES SUPPLY
            // [SEED] [DIFFICULTY], three to five items.
            var nemesisCards = TakeOption(ref args, "--nemesis-cards")?.Split(',');
            if (args.Length < 3 || args.Length > 5)
            {
                throw new ArgumentException("Wrong number of arguments.");
            }
            try
            {
                // The nemesis lookup reports an unknown name by throwing, while the mage and card
                // lookups below return null, so any exception here becomes an ArgumentException.
                DefinitionCache.GetNemesisDefinition(args[0]);
            }
            catch (Exception)
            {
                throw new ArgumentException("Unknown nemesis: " + args[0]);
            }
            var mages = args[1].Split(',');
            if (mages.Length < 1 || mages.Length > 4)
            {
                throw new ArgumentException("One to four mages are needed.");
            }
            // Only the first unknown mage is reported, because the loop throws on its first item.
            foreach (var mage in mages.Where(m => DefinitionCache.GetMageDefinition(m) == null))
            {
                throw new ArgumentException("Unknown mage: " + mage);
            }
            // With no SEED argument the tick count is the seed, so each such run differs; Main
            // prints it at game over.
            seed = Environment.TickCount;
            if (args.Length > 3 && !int.TryParse(args[3], out seed))
            {
                throw new ArgumentException("The seed must be a number: " + args[3]);
            }
            Difficulty? difficulty = null;
            if (args.Length > 4)
            {
                // Enum.TryParse also accepts numbers, so IsDefined is what rejects a number such
                // as "99" that names no Difficulty.
                if (!Enum.TryParse(args[4], out Difficulty d) || !Enum.IsDefined(d))
                {
                    throw new ArgumentException("Unknown difficulty: " + args[4] + " (" + string.Join(", ", Enum.GetNames<Difficulty>()) + ")");
                }
                difficulty = d;
            }
            var supply = args[2].Split(',');
            if (supply.Length == 1)
            {
                var setup = DefinitionCache.GetMarketSetupDefinition(supply[0]);
                if (setup == null)
                {
                    throw new ArgumentException("Unknown market setup: " + supply[0]);
                }
                // A single supply item is read as a market setup name. It is drawn with its own
                // Random on the same seed, so the same seed and setup always give the same nine
                // cards.
                supply = DrawMarket(setup, new Random(seed));
            }
            if (supply.Length != 9)
            {
                throw new ArgumentException("Nine supply cards or one market setup are needed.");
            }
            foreach (var card in supply.Where(s => DefinitionCache.GetPlayerCardDefinition(s) == null))
            {
                throw new ArgumentException("Unknown supply card: " + card);
            }
            return new Game(args[0], mages, supply, seed, nemesisCards, difficulty);
        }

        /// <summary>
        /// Removes an option and its value from the arguments and returns the value, or null.
        /// </summary>
        private static string TakeOption(ref string[] args, string option)
        {
            // Only the first occurrence is removed. For ["a","--save","f","b"] the index is 1, the
            // value is "f" and args become ["a","b"]. A trailing option with no value returns null
            // and removes just the option.
            int index = Array.IndexOf(args, option);
            string value = index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
            args = index >= 0 ? args.Take(index).Concat(args.Skip(index + 2)).ToArray() : args;
            return value;
        }

        /// <summary>
        /// Draws one card for each slot of the setup among the player cards of its type and cost range.
        /// </summary>
        public static string[] DrawMarket(MarketSetupDefinition setup, Random rng)
        {
            // Loads every player card definition from the card list, looking each one up by its
            // identifier.
            var all = BaseDefinition.LoadJSONArray("PlayerCardList", "cards")
                .Select(v => DefinitionCache.GetPlayerCardDefinition(v.Obj.GetString("identifier"))).ToList();
            var chosen = new List<string>();
            foreach (var slot in setup.Slots)
            {
                // A null minimum or maximum cost leaves that side open, and cards already chosen
                // for earlier slots are excluded, so no card appears twice in the market.
                var candidates = all.Where(d => d.PlayerCardType == slot.CardType && !chosen.Contains(d.Identifier)
                    && (slot.MinimumCost == null || d.Cost >= slot.MinimumCost) && (slot.MaximumCost == null || d.Cost <= slot.MaximumCost)).ToList();
                if (candidates.Count == 0)
                {
                    throw new ArgumentException("No card fits a slot of market setup " + setup.Identifier);
                }
                // Slots are filled in order and each one takes one draw from rng, so the result
                // depends on both the seed and the slot order.
                chosen.Add(candidates[rng.Next(candidates.Count)].Identifier);
            }
            return chosen.ToArray();
        }

        /// <summary>
        /// Runs one game from its start, or from where it was saved, to its end.
        /// </summary>
        private static void Play(Game game, bool continuing)
        {
            // Each Play replaces the controller, so every hook below works on the game passed in.
            gc = new GameController(game);
            gc.ExhaustCoroutine = Exhaust;
            // Coroutines are run only through ExhaustCoroutine; StartCoroutine hands back null,
            // which Exhaust treats as nothing left to run.
            gc.StartCoroutine = c => null;
            // Every performed action is announced.
            gc.OnShouldNotifyDidPerformActionInvoker = a => true;
            gc.OnDidPerformActionInvoker = Announce;
            // The exclusive group's own activations are asked for in ResolveGroup; the list passed
            // alongside is not used.
            gc.OnExclusiveActivationInvoker = (activations, group) => ResolveGroup(group);
            gc.OnSuggestSaveInvoker = Save;
            // When the engine clears saves, undo cannot reach back past that point.
            gc.OnClearSaveInvoker = () => savePoints.Clear();
            Exhaust(gc.StartGame(continuing));
            // A loaded game whose current state has not yet run is run once before the loop, so
            // its decisions become available.
            if (continuing && !gc.HasRunCurrentState)
            {
                Exhaust(gc.RunCurrentState(true));
            }
            // Each pass either advances to the next state or makes one decision. If neither is
            // possible the game stops and its activations are listed.
            while (!gc.IsGameOver)
            {
                if (gc.IsReadyToEnterNextState)
                {
                    Exhaust(gc.EnterNextState());
                }
                else if (!UseOne(gc.Activations.ToList()))
                {
                    Console.WriteLine("Nothing can be used, but the state is not finished: " + string.Join(", ", gc.Activations));
                    return;
                }
            }
        }

        private static void Save()
        {
            // Each suggested save is both kept in memory for undo and written to disk, tagged with
            // how many answers had been typed.
            var data = Serialize(gc.Game);
            savePoints.Add((data, answers));
            File.WriteAllBytes(saveFile, data);
        }

        public static byte[] Serialize(Game game)
        {
            using (var stream = new MemoryStream())
            {
                Formatter().Serialize(stream, game);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Reads a saved game back; the formatter has Game.OnDeserialization restore the definitions.
        /// </summary>
        public static Game Deserialize(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return (Game)Formatter().Deserialize(stream);
            }
        }

        /// <summary>
        /// The formatter is turned off on this runtime unless the program opts in; it does so here
        /// rather than in its build file, so that it also saves when the tests run it.
        /// </summary>
        private static BinaryFormatter Formatter()
        {
            // The switch is set before each formatter is built, so serializing works on every path
            // that calls Formatter, tests included.
            AppContext.SetSwitch("System.Runtime.Serialization.EnableUnsafeBinaryFormatterSerialization", true);
            var selector = new SurrogateSelector();
            // Registered for all streaming contexts, so every Random inside the game goes through
            // RandomSurrogate.
            selector.AddSurrogate(typeof(Random), new StreamingContext(StreamingContextStates.All), new RandomSurrogate());
            return new BinaryFormatter { SurrogateSelector = selector };
        }

        /// <summary>
        /// System.Random is not serializable on this runtime: this keeps the state of the seeded generator inside it.
        /// </summary>
        private class RandomSurrogate : ISerializationSurrogate
        {
            private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.NonPublic;
            /// <summary>
            /// Looked up once; Fields limits every lookup in this surrogate to non-public instance
            /// fields.
            /// </summary>
            private static readonly FieldInfo Impl = typeof(Random).GetField("_impl", Fields);

            public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
            {
                var impl = Impl.GetValue(obj);
                // Walks from the Random to the object held in _prng and stores every one of its
                // non-public instance fields by name.
                var prng = impl.GetType().GetField("_prng", Fields).GetValue(impl);
                foreach (var field in prng.GetType().GetFields(Fields))
                {
                    info.AddValue(field.Name, field.GetValue(prng));
                }
            }

            public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
            {
                // The formatter passes in a Random whose fields are not set. A Random(0) supplies
                // a fresh _impl, whose _prng fields are then overwritten with the saved values.
                var impl = Impl.GetValue(new Random(0));
                var prngField = impl.GetType().GetField("_prng", Fields);
                var prng = prngField.GetValue(impl);
                foreach (var field in prng.GetType().GetFields(Fields))
                {
                    field.SetValue(prng, info.GetValue(field.Name, field.FieldType));
                }
                // The filled value is written back into _prng; this matters if _prng is a value
                // type, since GetValue returns a boxed copy.
                prngField.SetValue(impl, prng);
                Impl.SetValue(obj, impl);
                return obj;
            }
        }

        private static void Exhaust(IEnumerator coroutine)
        {
            // Runs depth-first: a yielded enumerator is run to its end before the outer one goes
            // on, other yielded values are skipped, and a null coroutine does nothing.
            while (coroutine != null && coroutine.MoveNext())
            {
                if (coroutine.Current is IEnumerator nested)
                {
                    Exhaust(nested);
                }
            }
        }

        private static IEnumerator Announce(GameAction action)
        {
            Console.WriteLine("  * " + action.ToFriendlyString(true));
            yield break;
        }

        private static IEnumerator ResolveGroup(ActivationGroup group)
        {
            // Keeps asking within the group until the group is finished, the game ends, or nothing
            // in it can be used.
            while (!group.IsFinished && !gc.IsGameOver && UseOne(group.Activations.ToList()))
            {
            }
            yield break;
        }

        /// <summary>
        /// One decision: shows the game, takes a usable activation, asks what it needs and uses it.
        /// Returns false when nothing is usable.
        /// </summary>
        private static bool UseOne(List<Activation> pool)
        {
            // Only activations the player may use are offered.
            var usable = pool.Where(a => a.CanBeUsedByView).ToList();
            if (usable.Count == 0)
            {
                return false;
            }
            // The number of uses already in this game's journal is the index of the next recorded
            // choice. For example, with 3 recorded, replay[3] is the one to match.
            var done = gc.Game.Journal.JournalEntries.OfType<UseActivationJournalEntry>().Count();
            var entry = done < replay.Count ? replay[done] : null;
            if (entry != null)
            {
                // A SelectCard activation's identifier holds its selection, so the type alone finds it.
                var replayed = usable.FirstOrDefault(a => a.GetType().Name == entry.ActivationType && a.InstanceIdentifier == entry.ActivationInstanceIdentifier)
                    ?? usable.FirstOrDefault(a => a.GetType().Name == entry.ActivationType);
                // A recorded choice that matches and is ready is used without asking; otherwise
                // the replay ends and the decision falls to the prompt below.
                if (replayed != null && replayed.ConfigureWithUseActivationJournalEntry(entry) && replayed.IsReadyToProceed())
                {
                    Console.WriteLine("  > " + replayed.ToFriendlyString());
                    Exhaust(replayed.Proceed());
                    return true;
                }
                Console.WriteLine("The replay stops: nothing matches " + entry.ActivationInstanceIdentifier);
                replay.Clear();
            }
            Status();
            for (int i = 0; i < usable.Count; i++)
            {
                Console.WriteLine($"  {i}) {usable[i].ToFriendlyString()}{About(usable[i])}{(usable[i].IsOptional ? "" : " [required]")}");
            }
            // This always returns true, even when Configure fails or the activation needs more, so
            // the caller loops and asks again.
            var activation = usable[Pick(usable.Count, false)];
            if (Configure(activation))
            {
                if (activation.IsReadyToProceed())
                {
                    Exhaust(activation.Proceed());
                }
                else
                {
                    Console.WriteLine("  (that needs more)");
                }
            }
            return true;
        }

        /// <summary>
        /// Asks for what the activation needs from its own choice lists; false when nothing can be chosen.
        /// </summary>
        private static bool Configure(Activation activation)
        {
            switch (activation)
            {
                case ISelectionActivation selection:
                    // GetChoices is called through reflection because ISelectionActivation does
                    // not expose it; its items are read as BaseControllers.
                    var choices = ((IEnumerable)activation.GetType().GetMethod("GetChoices").Invoke(activation, null)).Cast<BaseController>().ToList();
                    // A required selection with no choices cannot be made, so false is returned.
                    // An optional one with none still prompts, and only -1 is accepted.
                    if (choices.Count == 0 && !activation.IsOptional)
                    {
                        return false;
                    }
                    for (int i = 0; i < choices.Count; i++)
                    {
                        Console.WriteLine($"    {i}) {Label(choices[i])}");
                    }
                    selection.GiveInfo(Pick(choices.Count, activation.IsOptional));
                    // -1 from Pick declines an optional selection; whether a selection was made is
                    // decided by the activation.
                    return selection.HasSelectionBeenMade;
                // Targets are asked for only when the spell deals damage now; delayed targeting
                // and damageless spells need no target.
                case CastSpellActivation cast when !cast.DelayedTargeting && (cast.SpellToCast.Damage ?? 0) > 0:
                    var targets = cast.FindValidDamageTargets().Where(cast.IsTargetAllowed).ToList();
                    if (targets.Count == 0)
                    {
                        // With no allowed target the spell goes ahead without one.
                        return true;
                    }
                    for (int i = 0; i < targets.Count; i++)
                    {
                        Console.WriteLine($"    {i}) {targets[i].Title} (life {targets[i].Life}) takes {cast.GetDamageAmountPreview(targets[i])}");
                    }
                    cast.GiveInfo(targets[Pick(targets.Count, false)]);
                    return true;
                case PrepSpellActivation prep:
                    var breaches = prep.SpellToPrep.OwnerMageController.BreachControllers.Where(prep.IsValidBreachPlacement).ToList();
                    if (breaches.Count == 0)
                    {
                        return false;
                    }
                    for (int i = 0; i < breaches.Count; i++)
                    {
                        Console.WriteLine($"    {i}) {breaches[i].ToFriendlyString()}");
                    }
                    // One pick is asked for each breach the spell requires (one when none is
                    // given), and each pick is from the same list.
                    prep.GiveInfo(Enumerable.Range(0, prep.SpellToPrep.NumberOfBreachesRequired ?? 1).Select(n => breaches[Pick(breaches.Count, false)]).ToArray());
                    return true;
                case BreachActivation breach:
                    // Open is chosen only if opening is valid and either focusing is not valid or
                    // the answer is "o"; any other answer focuses.
                    breach.GiveInfo(breach.IsValidOpen() && (!breach.IsValidFocus() || Ask("open (o) or focus (f)?") == "o"));
                    return true;
                // A pile with one destination or none needs no question.
                case SupplyPileActivation pile when pile.DestinationChoices.Count() > 1:
                    var destinations = pile.DestinationChoices.ToList();
                    for (int i = 0; i < destinations.Count; i++)
                    {
                        Console.WriteLine($"    {i}) {Label(destinations[i])}");
                    }
                    pile.GiveInfo(destinations[Pick(destinations.Count, false)]);
                    return true;
                default:
                    return true;
            }
        }

        private static string Label(BaseController controller)
        {
            return controller is BreachController breach ? breach.ToFriendlyString() : controller.Title;
        }

        /// <summary>
        /// Tells apart choices that read alike: the breach of a spell to cast, or the cards an effect is about and the mage it is about, if not all.
        /// </summary>
        private static string About(Activation activation)
        {
            var breach = (activation as CastSpellActivation)?.SpellToCast.OwnerBreachController;
            var cards = (activation as SelectEffectActivation)?.AssociatedCards;
            // When fewer than all mages decide, each card is prefixed with the deciders'
            // possessive titles. For example, one of two mages deciding on card C gives "X's C".
            var mages = activation.DecisionMakers.Count() < gc.MageControllers.Count() ? string.Concat(activation.DecisionMakers.Select(m => m.Title + "'s ")) : "";
            return breach != null ? $" ({Label(breach)})" : cards != null ? $" ({string.Join(", ", cards.Select(c => mages + c.Title))})" : "";
        }

        private static void Status()
        {
            var state = gc.StateController;
            Console.WriteLine($"\n[{state?.ToShortString()}] {state?.ToFriendlyString()}  Gravehold {gc.GraveholdController.Life}  {gc.NemesisController.Title} {gc.NemesisController.Life}");
            foreach (var mage in gc.MageControllers)
            {
                // A null life is shown as "exhausted".
                Console.WriteLine($"  {mage.Title}: life {mage.Life?.ToString() ?? "exhausted"} aether {mage.AetherTotal} charges {mage.Charges}/{mage.AbilityRequiredCharges}"
                    + $" hand [{string.Join(", ", mage.Hand.CardControllers.Select(c => c.Title))}]"
                    + $" breaches [{string.Join("; ", mage.BreachControllers.Select(b => b.Title + " " + b.GetBreachStateString() + string.Concat(b.CardControllers.Select(c => " " + c.Title))))}]");
            }
        }

        /// <summary>
        /// Asks for a number below n (or -1 when none may be chosen) until one is given.
        /// </summary>
        private static int Pick(int n, bool allowNone)
        {
            while (true)
            {
                var answer = Ask(allowNone ? $"choose 0..{n - 1} or -1:" : $"choose 0..{n - 1}:");
                // Invalid input prompts again; -1 is accepted only when none may be chosen.
                if (int.TryParse(answer, out var k) && (k >= 0 && k < n || allowNone && k == -1))
                {
                    return k;
                }
            }
        }

        private static string Ask(string prompt)
        {
            Console.Write(prompt + " ");
            // End of input counts as "q", so a closed input stream quits.
            var answer = (Console.ReadLine() ?? "q").Trim();
            if (answer == "q")
            {
                throw new QuitException();
            }
            if (answer == "undo")
            {
                // Save points taken since the last answer stand for the present; undo goes to the one before.
                int last = savePoints.FindLastIndex(p => p.Answers < answers);
                if (last < 0)
                {
                    Console.WriteLine("nothing to undo");
                    // An undo with nothing before it does not count as an answer; the same prompt
                    // is asked again.
                    return Ask(prompt);
                }
                savePoints.RemoveRange(last + 1, savePoints.Count - last - 1);
                throw new UndoException();
            }
            answers++;
            return answer;
        }
    }
}

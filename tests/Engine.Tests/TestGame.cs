using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using Xunit;

// The engine keeps static state (the card instance counter, the definition cache), so games run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Engine.Tests
{
    /// <summary>
    /// Runs a game the way the console program does: coroutines run to their end on this thread,
    /// and each exclusive choice is answered with the first usable activation and its first choice.
    /// </summary>
    internal static class TestGame
    {
        public static readonly string[] Supply =
        {
            "AmethystShard", "BurningOpal", "CloudedSapphire", "AmplifyVision", "ArcaneNexus", "Blaze", "BuriedLight", "BlastingStaff", "BottledVortex"
        };

        public static GameController Start(string nemesis, string[] mages, IEnumerable<string> nemesisCards = null, Difficulty? difficulty = null, int seed = 1, string[] supply = null)
        {
            return Start(new Game(nemesis, mages, supply ?? Supply, seed, nemesisCards, difficulty), false);
        }

        /// <summary>
        /// Starts the game, or goes on with a loaded one where it was saved, as the console program does.
        /// </summary>
        public static GameController Start(Game game, bool continuing)
        {
            var gc = new GameController(game);
            gc.ExhaustCoroutine = Exhaust;
            gc.StartCoroutine = c => null;
            gc.OnExclusiveActivationInvoker = (activations, group) => ChooseFirst(gc, group);
            Exhaust(gc.StartGame(continuing));
            if (continuing && !gc.HasRunCurrentState)
            {
                Exhaust(gc.RunCurrentState(true));
            }
            return gc;
        }

        public static void Exhaust(IEnumerator coroutine)
        {
            while (coroutine != null && coroutine.MoveNext())
            {
                if (coroutine.Current is IEnumerator nested)
                {
                    Exhaust(nested);
                }
            }
        }

        public static void Do(GameController gc, GameAction action)
        {
            Exhaust(gc.DoAction(action));
        }

        public static void Use(Activation activation)
        {
            Exhaust(activation.Proceed());
        }

        /// <summary>
        /// Moves the top card of a supply pile (or any card with that identifier) into the mage's hand.
        /// </summary>
        public static PlayerCardController GiveCard(GameController gc, MageController mage, string identifier)
        {
            var card = gc.FindPlayerCardControllers(c => c.Identifier == identifier && c.OwnerLocationController.IsSupplyPile).FirstOrDefault()
                ?? gc.FindPlayerCardControllers(c => c.Identifier == identifier && !c.OwnerLocationController.IsHand).First();
            Exhaust(gc.DoAction(gc.MoveCard(mage, card, mage.Hand, MoveCardReason.MoveCardToHand)));
            return card;
        }

        /// <summary>
        /// The usable activations of the given type.
        /// </summary>
        public static List<T> Offers<T>(GameController gc) where T : Activation
        {
            return gc.Activations.Where(a => a.CanBeUsedByView).OfType<T>().ToList();
        }

        /// <summary>
        /// Moves the game on, taking Continue when a state waits, until the condition holds.
        /// </summary>
        public static void RunUntil(GameController gc, Func<GameController, bool> condition, int maxSteps = 500)
        {
            for (int i = 0; i < maxSteps && !gc.IsGameOver && !condition(gc); i++)
            {
                if (gc.IsReadyToEnterNextState)
                {
                    Exhaust(gc.EnterNextState());
                }
                else
                {
                    UseFirst(gc, gc.Activations.Where(a => a.CanBeUsedByView).OrderBy(a => a is ContinueActivation ? 0 : 1).ToList());
                }
            }
        }

        /// <summary>
        /// Runs until the given mage's main phase.
        /// </summary>
        public static MageController RunToMain(GameController gc, string mage)
        {
            RunUntil(gc, g => g.IsCurrentState(StateType.Main) && g.MageController?.Identifier == mage);
            return gc.MageController;
        }

        private static IEnumerator ChooseFirst(GameController gc, ActivationGroup group)
        {
            while (!group.IsFinished && !gc.IsGameOver && UseFirst(gc, group.Activations.Where(a => a.CanBeUsedByView).ToList()))
            {
            }
            yield break;
        }

        private static bool UseFirst(GameController gc, List<Activation> usable)
        {
            var activation = usable.FirstOrDefault();
            if (activation == null)
            {
                return false;
            }
            if (activation is ISelectionActivation selection)
            {
                selection.GiveInfo(selection.NumberOfChoices > 0 ? 0 : -1);
            }
            else if (activation is CastSpellActivation cast && !cast.DelayedTargeting)
            {
                var target = cast.FindValidDamageTargets().FirstOrDefault(cast.IsTargetAllowed);
                if (target != null)
                {
                    cast.GiveInfo(target);
                }
            }
            else if (activation is PrepSpellActivation prep)
            {
                prep.GiveInfo(prep.SpellToPrep.OwnerMageController.BreachControllers.First(prep.IsValidBreachPlacement));
            }
            else if (activation is BreachActivation breach)
            {
                breach.GiveInfo(breach.IsValidOpen());
            }
            Use(activation);
            return true;
        }
    }
}

/*
 * Wraps a Nemesis model so the engine can work with it through a controller, with most properties
 * reading straight through to the model. The controller also keeps its own wrappers for the
 * nemesis-specific deck, discard and damage targets. The constructor builds these wrappers once
 * and registers the deck and discard with the inherited location controller list only when the
 * model has them. Targets added or removed later go through paired methods that update both the
 * model's collection and the controller's wrapper list, so the two stay in step. Setup, unleash
 * and the unique action are virtual coroutines that yield once and do nothing here.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class NemesisController : TurnTakerController
    {
        /// <summary>
        /// Wrappers for the model's nemesis-specific targets, kept parallel to that collection by
        /// the add and remove methods below and handed out as the same list instance through
        /// NemesisSpecificTargets.
        /// </summary>
        private List<DamageTargetController> _nemesisSpecificTargets;

        public override BaseModel BaseModel { get { return Nemesis; } }

        /// <summary>
        /// Uses 'as', so this gives null rather than throwing if TurnTaker is not a Nemesis; the
        /// constructor passes a Nemesis to the base.
        /// </summary>
        public Nemesis Nemesis { get { return TurnTaker as Nemesis; } }

        public int DifficultyLevel { get { return Nemesis.DifficultyLevel; } }

        public IEnumerable<string> UnleashBody { get { return Nemesis.UnleashBody; } }

        public bool IncreasedDifficulty { get { return Nemesis.IncreasedDifficulty; } }

        public IEnumerable<string> IncreasedDifficultyBody { get { return Nemesis.IncreasedDifficultyBody; } }

        public string IncreasedDifficultyContext { get { return Nemesis.IncreasedDifficultyContext; } }

        public IEnumerable<string> SetupBody { get { return Nemesis.SetupBody; } }

        public IEnumerable<string> NemesisSpecificBoardBody { get { return Nemesis.NemesisSpecificBoardBody; } }

        public string NemesisSpecificBoardTitle { get { return Nemesis.NemesisSpecificBoardTitle; } }

        public string NemesisTokenTitle { get { return Nemesis.NemesisTokenTitle; } }

        public int Tokens { get { return Nemesis.Tokens; } }

        /// <summary>
        /// Null when the model has no nemesis-specific deck; it can only be set from inside this
        /// class, during construction.
        /// </summary>
        public LocationController NemesisSpecificDeck { get; private set; }

        public LocationController NemesisSpecificDiscard { get; private set; }

        public List<DamageTargetController> NemesisSpecificTargets { get { return _nemesisSpecificTargets; } }

        /// <summary>
        /// Looks up the card controllers again on each access and casts each one, so a controller
        /// that is not a NemesisCardController throws InvalidCastException during enumeration.
        /// </summary>
        public IEnumerable<NemesisCardController> NemesisCardControllers { get { return FindCardControllers(Nemesis.NemesisCards).Cast<NemesisCardController>(); } }

        /// <summary>
        /// Empty string unless a subclass overrides it.
        /// </summary>
        public virtual string NemesisUniqueActionString { get { return ""; } }

        public NemesisController(GameController gameController, Nemesis nemesis) : base(gameController, nemesis)
        {
            CreateLocationControllers();

            // Wraps each target the model holds at construction time; targets added later arrive
            // through AddNemesisSpecificTarget instead.
            _nemesisSpecificTargets = new List<DamageTargetController>();
            foreach (DamageTarget damageTarget in Nemesis.NemesisSpecificTargets)
            {
                _nemesisSpecificTargets.Add(new DamageTargetController(GameController, damageTarget));
            }
        }

        /// <summary>
        /// For each of the deck and discard, creates a controller only if the model has that
        /// location and adds it to the inherited _locationControllers; a missing one leaves the
        /// property null and is not registered.
        /// </summary>
        private void CreateLocationControllers()
        {
            if (Nemesis.NemesisSpecificDeck != null)
            {
                NemesisSpecificDeck = LocationControllerFactory.CreateInstance(GameController, Nemesis.NemesisSpecificDeck);
                _locationControllers.Add(NemesisSpecificDeck);
            }
            else
            {
                NemesisSpecificDeck = null;
            }

            if (Nemesis.NemesisSpecificDiscard != null)
            {
                NemesisSpecificDiscard = LocationControllerFactory.CreateInstance(GameController, Nemesis.NemesisSpecificDiscard);
                _locationControllers.Add(NemesisSpecificDiscard);
            }
            else
            {
                NemesisSpecificDiscard = null;
            }
        }

        /// <summary>
        /// Yields once and does nothing; subclasses can override it with their own setup steps.
        /// </summary>
        public virtual IEnumerator SetupGame()
        {
            yield return null;
        }

        /// <summary>
        /// Yields once and does nothing; subclasses can override it.
        /// </summary>
        public virtual IEnumerator Unleash()
        {
            yield return null;
        }

        /// <summary>
        /// Adds each wrapper in list order; a wrapper listed twice is added to the controller's
        /// list twice.
        /// </summary>
        public void AddNemesisSpecificTargets(List<DamageTargetController> damageTargetControllers)
        {
            foreach (DamageTargetController damageTargetController in damageTargetControllers)
            {
                AddNemesisSpecificTarget(damageTargetController);
            }
        }

        public void RemoveNemesisSpecificTargets(List<DamageTargetController> damageTargetControllers)
        {
            foreach (DamageTargetController damageTargetController in damageTargetControllers)
            {
                RemoveNemesisSpecificTarget(damageTargetController);
            }
        }

        /// <summary>
        /// Updates the model first, then the wrapper list, so both collections change together.
        /// </summary>
        public void AddNemesisSpecificTarget(DamageTargetController damageTargetController)
        {
            Nemesis.AddNemesisSpecificTarget(damageTargetController.DamageTarget);
            _nemesisSpecificTargets.Add(damageTargetController);
        }

        /// <summary>
        /// List.Remove drops only the first matching wrapper and does nothing if it is absent,
        /// while the model is still asked to remove the target.
        /// </summary>
        public void RemoveNemesisSpecificTarget(DamageTargetController damageTargetController)
        {
            Nemesis.RemoveNemesisSpecificTarget(damageTargetController.DamageTarget);
            _nemesisSpecificTargets.Remove(damageTargetController);
        }

        /// <summary>
        /// Yields once and does nothing; subclasses can override it, and numberForAction defaults
        /// to null.
        /// </summary>
        public virtual IEnumerator PerformNemesisUniqueAction(int? numberForAction = null)
        {
            yield return null;
        }
    }
}

/*
 * Base controller for a turn taker. It keeps the model, builds state controllers from
 * TurnTaker.States, and creates the deck, discard and play area controllers. Those three seed
 * _locationControllers, which subclasses such as MageController extend in their own constructors.
 */
#define DEBUG
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class TurnTakerController : DamageTargetController, IDamageSource
    {
        //The model this controller is built on
        public TurnTaker TurnTaker { get; private set; }

        // the state controllers for this turn taker
        public IEnumerable<StateController> StateControllers { get; private set; }

        public LocationController Deck { get; private set; }
        public LocationController Discard { get; private set; }
        public LocationController PlayArea { get; private set; }

        public override BaseModel BaseModel
        {
            get
            {
                return TurnTaker;
            }
        }

        // cached sub location controllers
        protected List<LocationController> _locationControllers;

        public IEnumerable<string> StoryBody
        {
            get
            {
                return TurnTaker.StoryBody;
            }
        }
        public virtual IEnumerable<LocationController> LocationControllers
        {
            get
            {
                return _locationControllers;
            }
        }
        public bool IsPlayerCard
        {
            get
            {
                // A turn taker itself is never a player card.
                return false;
            }
        }
        public IEnumerable<string> AdditionalRulesBody
        {
            get
            {
                return TurnTaker.AdditionalRulesBody;
            }
        }

        public TurnTakerController(GameController gameController, TurnTaker turnTaker)
       : base(gameController, turnTaker)
        {
            // TurnTaker must be set before the state controllers are built, since they are created
            // from TurnTaker.States.
            TurnTaker = turnTaker;

            StateControllers = StateControllerFactory.CreateInstances(gameController, TurnTaker.States);
            CreateLocationControllers();
        }




        private void CreateLocationControllers()
        {
            // built in global locations
            Deck = LocationControllerFactory.CreateInstance(GameController, TurnTaker.Deck);
            Discard = LocationControllerFactory.CreateInstance(GameController, TurnTaker.Discard);
            PlayArea = LocationControllerFactory.CreateInstance(GameController, TurnTaker.PlayArea);

            // The list is created here, in the base constructor, so derived constructors can
            // append to it afterwards.
            _locationControllers = new List<LocationController>();
            _locationControllers.Add(Deck);
            _locationControllers.Add(Discard);
            _locationControllers.Add(PlayArea);
        }

        //Get a state controller for a given state
        public StateController FindStateControllerForTurnTaker(StateType stateType)
        {
            // Returns the first state controller of the given type, or null when there is none.
            return StateControllers.Where((StateController sc) => sc.StateType == stateType).FirstOrDefault();
        }
    }

}

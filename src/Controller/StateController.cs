/*
 * Wraps a State model for one step of a turn, such as start of turn, casting, main, draw or end of
 * turn. It exposes the state's phase, state type and owning turn taker. Subclasses give the next
 * state controller and can override coroutines for entering, running and leaving the state. Each
 * coroutine has a Uses flag, which defaults to false, and by default each coroutine yields once
 * and does nothing.
 */
using System.Collections.Generic;
using Handelabra.AeonsEnd;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine;
using System.Collections;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public abstract class StateController : BaseController
	{
		public State State { get; protected set; }

		public abstract StateController GetNextStateController();

		public abstract string ToFriendlyString();
		
		public PhaseType PhaseType
		{
			get
			{
				return this.State.PhaseType;
			}
		}
		
		public StateType StateType
		{
			get
			{
				return this.State.StateType;
			}
		}

		public override BaseModel BaseModel
		{
			get
			{
				return this.State;
			}
		}

		/// <summary>
		/// Null when the state has no owner; the mage and nemesis forms are as-casts of this and
		/// are null for the other kind.
		/// </summary>
		public TurnTakerController OwnerTurnTakerController
		{
			get
			{
				if (this.State.OwnerTurnTaker != null)
				{
					return FindTurnTakerController(this.State.OwnerTurnTaker);
				}

				return null;
			}
		}

		public MageController OwnerMageController
		{
			get
			{
				return this.OwnerTurnTakerController as MageController;
			}
		}

		public NemesisController OwnerNemesisController
		{
			get
			{
				return this.OwnerTurnTakerController as NemesisController;
			}
		}

		public bool IsStartOfTurn
		{
			get
			{
				return this.StateType == StateType.StartOfTurn;
			}
		}

		public bool IsDetermineNextTurn
		{
			get
			{
				return this.StateType == StateType.DetermineNextTurn;
			}
		}

		public bool IsStartOfCasting
		{
			get
			{
				return this.StateType == StateType.StartOfCasting;
			}
		}

		public bool IsCasting
		{
			get
			{
				return this.StateType == StateType.Casting;
			}
		}

		public bool IsEndOfCasting
		{
			get
			{
				return this.StateType == StateType.EndOfCasting;
			}
		}

		public bool IsMain
		{
			get
			{
				return this.StateType == StateType.Main;
			}
		}

		public bool IsStartOfDraw
		{
			get
			{
				return this.StateType == StateType.StartOfDraw;
			}
		}

		public bool IsDraw
		{
			get
			{
				return this.StateType == StateType.Draw;
			}
		}

		public bool IsEndOfTurn
		{
			get
			{
				return this.StateType == StateType.EndOfTurn;
			}
		}

		public virtual bool UsesEnterState
		{
			get { return false; }
		}

		public virtual bool UsesRunState
		{
			get { return false; }
		}

		public virtual bool UsesLeaveState
		{
			get { return false; }
		}

		public StateController(GameController gameController, State state) : base(gameController)
		{
			this.State = state;
		}

		/// <summary>
		/// fromSavedGame is passed to subclasses that resume a state loaded from a save.
		/// </summary>
		public virtual IEnumerator RunState(bool fromSavedGame)
		{
			yield return null;
		}

		public virtual IEnumerator EnterState()
		{
			yield return null;
		}

		public virtual IEnumerator LeaveState()
		{
			yield return null;
		}

		public override string ToString()
		{
			return string.Format(
				"[{0}: State={1}]",
				this.GetType().Name,
				this.State
			);
		}

		public string ToShortString()
		{
			// Example: a Main state with no owner gives "null/Main".
			var currentTurnTaker = this.State?.OwnerTurnTaker?.Identifier ?? "null";
			return $"{currentTurnTaker}/{this.StateType}";
		}

		public bool IsStateType(StateType stateType)
		{
			return this.StateType == stateType;
		}

		public bool IsState(State state)
		{
			return this.State == state;
		}
	}
}

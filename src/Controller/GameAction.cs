/*
 * Base for one step of game logic, tied to the controller that caused it. DoAction does the work;
 * by default the coroutine form DoActionUsingCoroutines calls DoAction, and AfterAction is an
 * optional cleanup coroutine. Finished and successful flags are kept here. IsResolved needs the
 * action to be finished and no activations to remain for it. OverrideIsFinished lets a subclass
 * report finished or unfinished regardless of SetIsFinished.
 */
using System.Collections.Generic;
using System.Collections;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public abstract class GameAction : BaseController
	{
		public BaseController SourceController { get; private set; }

		public BaseModel SourceModel
		{
			get
			{
				if (SourceController != null)
					return SourceController.BaseModel;

				return null;
			}
		}

		public CardController SourceCardController
		{
			get
			{
				return SourceController as CardController;
			}
		}
		public CastSpellAction SourceCastSpellAction
		{
			get
			{
				return SourceController as CastSpellAction;
			}
		}
		public GameAction SourceGameAction
		{
			get
			{
				return SourceController as GameAction;
			}
		}
		public TurnTakerController SourceTurnTakerController
		{
			get
			{
				return SourceController as TurnTakerController;
			}
		}

		/// <summary>
		/// An action's model is its source's model; null when there is no source.
		/// </summary>
		public override BaseModel BaseModel
		{
			get
			{
				return SourceModel;
			}
		}

		private bool _isFinished;
		public bool IsFinished {
			get
			{
				// When OverrideIsFinished has a value, it wins over the value stored by
				// SetIsFinished.
				if (this.OverrideIsFinished != null)
				{
					return this.OverrideIsFinished.Value;
				}
				return _isFinished;
			}
		}
		protected bool? OverrideIsFinished { get; set; }

		public bool IsContinuingGame { get; private set; }

		public bool IsSuccessful { get; private set; }

		public bool IsFromSavedGame { get; private set; }

		/// <summary>
		/// This action will call AfterAction to perform any necessary cleanup after DoAction is called.
		/// </summary>
		public virtual bool UsesAfterAction {
			get
			{
				return false;
			}
		}

		/// <summary>
		/// This action will call DoActionUsingCoroutines instead of DoAction when used.
		/// </summary>
		public virtual bool ShouldUseCoroutines {
			get
			{
				return false;
			}
		}
		
		/// <summary>
		/// For logging, a card source gives its title, then a turn taker source its title, then a
		/// breach its friendly string, and any other source its ToString. A null source gives
		/// "GameController".
		/// </summary>
		protected string SourceString {
			get {
				if (SourceController != null)
				{
					if (SourceCardController != null)
					{
						return SourceCardController.Title;
					}
					else if (SourceTurnTakerController != null)
					{
						return SourceTurnTakerController.Title;
					}
					else if (SourceController is BreachController)
					{
						return (SourceController as BreachController).ToFriendlyString();
					}
					return SourceController.ToString();
				}
				return "GameController";
			}
		}

		protected Game Game { get { return GameController.Game; } }

		public GameAction(GameController gameController, BaseController source) : base(gameController)
		{
			this.SourceController = source;

			this.IsContinuingGame = false;

			this.IsSuccessful = true;
			this.IsFromSavedGame = false;
		}

		public virtual void DoAction()
		{

		}

		/// <summary>
		/// Runs DoAction synchronously, then yields once.
		/// </summary>
		public virtual IEnumerator DoActionUsingCoroutines()
		{
			DoAction();
			yield return null;
		}

		public virtual IEnumerator AfterAction()
		{
			yield return null;
		}

		public override string ToString()
		{
			return $"[{GetType().Name}: Source: {SourceString}]";
		}

		public abstract string ToFriendlyString(bool pastTense = true);

		/// <summary>
		/// Finished alone is not enough; any activation still tied to this action, as
		/// HasActivations finds, keeps it unresolved.
		/// </summary>
		public virtual bool IsResolved()
		{
			return IsFinished && !HasActivations(this);
		}
		
		public void SetSuccessful(bool successful)
		{
			IsSuccessful = successful;
		}

		public virtual bool ShouldSaveAfterAction()
		{
			return false;
		}

		public virtual bool ShouldNotifyView()
		{
			// Actions that continue the game are not reported to the view.
			if(IsContinuingGame)
			{
				return false;
			}
			return true;
		}

		public IEnumerable<BaseController> GetSourcesRecursive()
		{
			return FindSourcesRecursive(this.SourceController, null);
		}

		public void SetIsFinished(bool isFinished)
		{
			this._isFinished = isFinished;
		}
	}
}

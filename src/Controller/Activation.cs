/*
 * Models one choice the game offers to mages: the view or a replay starts it through Proceed, and
 * the subclass's DoActivation does the work. Whether it is enabled depends on two things: a list
 * of disabling sources, and the subclass's ShouldBeEnabledNow. EvaluateIsEnabled creates that
 * list, so it must run before SetEnabled, IsDisabledBy, IsDisabledBySomeSource or
 * BaseShouldBeEnabledNow. While it runs, Proceed disables the other activations, or leaves that to
 * the activation's group, and afterwards enables them again. Deactivation clears the flags, lifts
 * every disable this activation placed on others, and tells its group. The journal methods record
 * a use, and later configure an activation from a recorded entry so that replay can proceed with
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public abstract class Activation : BaseController
	{
		/// <summary>
		/// Sources that currently disable this activation. SetEnabled adds a source without
		/// checking for it, and an enable removes one occurrence, so a source that disables twice
		/// must enable twice.
		/// </summary>
		private List<object> _disabled;
		/// <summary>
		/// Callbacks registered through AddResponse, held for subclasses.
		/// </summary>
		protected List<Action<Activation>> _responses;
		public BaseController SourceController { get; private set; }
		/// <summary>
		/// Null when the source is not a MageController, because of the as-cast.
		/// </summary>
		public MageController SourceMageController
		{
			get
			{
				return SourceController as MageController;
			}
		}

		public CardController SourceCardController
		{
			get
			{
				return SourceController as CardController;
			}
		}
		public BaseModel SourceModel
		{
			get
			{
				if (SourceController == null)
					return null;

				return SourceController.BaseModel;
			}
		}

		/// <summary>
		/// The mages who may make this decision; every mage controller of the game when the
		/// constructor receives null.
		/// </summary>
		public IEnumerable<MageController> DecisionMakers { get; private set; }

		/// <summary>
		/// The source's model, the same as SourceModel; null when there is no source.
		/// </summary>
		public override BaseModel BaseModel
		{
			get
			{
				if (SourceController != null)
					return SourceController.BaseModel;

				return null;
			}
		}

		public bool IsEnabled { get; protected set; }

		/// <summary>
		/// When true, Proceed runs even while IsEnabled is false.
		/// </summary>
		public bool AllowIfDisabled { get; set; }

		public bool IsPersistent { get; protected set; }

		protected bool _isOptional = true;

		/// <summary>
		/// Used by ToString; an activation with no source is reported as coming from
		/// "GameController".
		/// </summary>
		protected string SourceString {
			get {
				if (SourceController == null)
				{
					return "GameController";
				}
				return SourceController.ToString();
			}
		}

		public bool IsWatchingActions { get; private set; }

		public bool IsExclusive { get; private set; }
		
		public virtual bool IsOptional {
			get
			{
				return _isOptional;
			}
		}

		public Func<Activation, bool> DoNotDisable { get; private set; }

		public ActivationGroup ActivationGroup { get; set; }

		public bool IsGrouped
		{
			get
			{
				return this.ActivationGroup != null;
			}
		}

		public virtual bool HasViewGivenInfo { get; set; }

		public bool IsProceeding { get; private set; }
		public bool IsWaiting { get; private set; }
		/// <summary>
		/// Proceed resets this to false. While it is true, CanBeUsedByView is false.
		/// </summary>
		public bool ViewWillCallProceed { get; set; }

		/// <summary>
		/// Usable only while enabled, still activated and not already running.
		/// ConfigureWithUseActivationJournalEntry gives replay info only when this is true.
		/// </summary>
		public bool CanBeUsedByView
		{
			get {
				return this.IsEnabled && this.IsActivated && !this.IsProceeding && !this.ViewWillCallProceed;
			}
		}

		public bool IsActivated { get; private set; }

		public bool ShouldRecordUseActivationJournalEntry { get; set; }
		public bool ShouldRecordUseActivationJournalEntryIfDeactivated { get; set; }

		public abstract string InstanceIdentifier { get; }

		/// <summary>
		/// Starts activated but with IsEnabled false. _disabled stays null until EvaluateIsEnabled
		/// runs. Journal recording is on by default, but not after deactivation.
		/// </summary>
		public Activation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers, bool isPersistent = false, bool isExclusive = false, bool isOptional = true) : base(gameController)
		{
			this.SourceController = source;

			this.IsPersistent = isPersistent;
			this._isOptional = isOptional;
			this.IsActivated = true;

			if (decisionMakers == null)
			{
				this.DecisionMakers = this.GameController.MageControllers;
			}
			else
			{
				this.DecisionMakers = decisionMakers;
			}
			this._responses = new List<Action<Activation>>();
			this.IsWatchingActions = false;

			this.IsExclusive = isExclusive;

			ShouldRecordUseActivationJournalEntry = true;
			ShouldRecordUseActivationJournalEntryIfDeactivated = false;
		}

		/// <summary>
		/// Replaces the list, so every earlier disabling source is forgotten before the state is
		/// recomputed.
		/// </summary>
		public void EvaluateIsEnabled()
		{
			_disabled = new List<object>();
			IsEnabled = BaseShouldBeEnabledNow();
		}

		/// <summary>
		/// Ready when the subclass reports no warning text; Proceed logs that text when it is not
		/// ready.
		/// </summary>
		public bool IsReadyToProceed()
		{
			return this.GetWarningOutput() == null;
		}

		protected virtual string GetWarningOutput()
		{
			return null;
		}

		/// <summary>
		/// The flags are cleared before the OnDeactivation hook, so subclasses see the activation
		/// as deactivated. Activations this one disabled are then enabled with this activation as
		/// the source, which removes only its own entry from their lists.
		/// </summary>
		public void OnBaseDeactivation()
		{
			IsEnabled = false;
			IsActivated = false;
			OnDeactivation();

			if (this.GameController.Activations.Any(a => a.IsDisabledBy(this)))
			{
				// disabled by this activation, so resolve that
				this.GameController.EnableActivations(this, a => true);
			}

			if (this.ActivationGroup != null)
			{
				this.ActivationGroup.OnDeactivation(this);
			}
		}

		public virtual void OnDeactivation()
		{
		}

		/// <summary>
		/// Coroutine that runs the activation, but only when it is enabled (or AllowIfDisabled) and
		/// reports no warning. Otherwise it logs a warning and does nothing.
		/// </summary>
		public IEnumerator Proceed()
		{
			this.ViewWillCallProceed = false;
			if (this.IsEnabled || AllowIfDisabled)
			{
				if (this.IsReadyToProceed())
				{
					IEnumerator coroutine = null;

					// Keeps CanBeUsedByView false while DoActivation runs, so the view cannot
					// start this activation again.
					this.IsProceeding = true;

					// A grouped activation lets its group decide what to disable. An ungrouped one
					// disables every activation, itself included, using the GameController as the
					// source.
					if (this.ActivationGroup != null)
					{
						coroutine = this.ActivationGroup.BeforeUseActivation(this);
						this.GameController.ExhaustCoroutine(coroutine);
						yield return this.GameController.StartCoroutine(coroutine);
					}
					else
					{
						this.GameController.DisableActivations(this.GameController, a => true);
					}

					coroutine = this.DoActivation();
					this.GameController.ExhaustCoroutine(coroutine);
					yield return this.GameController.StartCoroutine(coroutine);

					if (this.ActivationGroup != null)
					{
						coroutine = this.ActivationGroup.AfterUseActivation(this);
						this.GameController.ExhaustCoroutine(coroutine);
						yield return this.GameController.StartCoroutine(coroutine);
					}
					else
					{
						// Enabling with the GameController as the source removes only the entries
						// added before DoActivation. Disables from other sources stay in place.
						this.GameController.EnableActivations(this.GameController, a => true);
					}

					// After each completed use, the GameController decides whether this is a point
					// to suggest an undo save.
					if (this.GameController.CheckShouldSaveUndoFile(this, null))
					{
						this.GameController.SuggestSaveNow();
					}

					this.IsProceeding = false;
				}
				else
				{
					Log.Warning("View called Proceed(), however " + GetWarningOutput() + ".");
				}
			}
			else
			{
				Log.Warning(string.Format("View called Proceed() on Activation while it was disabled. Not proceeding. ({0})", this));
			}
		}

		/// <summary>
		/// Enabled only when no source disables it and the subclass agrees. This needs the list
		/// created by EvaluateIsEnabled.
		/// </summary>
		public bool BaseShouldBeEnabledNow()
		{
			return !_disabled.Any() && ShouldBeEnabledNow();
		}

		protected virtual bool ShouldBeEnabledNow()
		{
			return true;
		}

		public virtual string ToFriendlyString()
		{
			return Title;
		}

		public void WatchActions()
		{
			IsWatchingActions = true;
		}

		#region Activation helper methods
		/// <summary>
		/// Deactivates with this activation as the requesting source.
		/// </summary>
		public void DeactivateSelf()
		{
			this.GameController.Deactivate(this, this.ToEnumerable());
		}

		/// <summary>
		/// Uses this activation itself as the source, so it undoes only DisableSelf, not disables
		/// from other sources.
		/// </summary>
		public void EnableSelf()
		{
			this.GameController.EnableActivations(this, a => a == this);
		}

		public void DisableSelf()
		{
			this.GameController.DisableActivations(this, a => a == this);
		}

		protected void ExhaustCoroutine(IEnumerator coroutine)
		{
			this.GameController.ExhaustCoroutine(coroutine);
		}

		protected object StartCoroutine(IEnumerator coroutine)
		{
			return this.GameController.StartCoroutine(coroutine);
		}
		#endregion

		/// <summary>
		/// Any source, the activation itself included, disables it until that source enables it
		/// again, silently or not.
		/// </summary>
		public void SetEnabled(object source, bool enabled, bool silent)
		{
			if (source != null)
			{
				if (!enabled)
				{
					_disabled.Add(source);
				}
				else if (_disabled.Contains(source))
				{
					_disabled.Remove(source);
				}
			}

			IsEnabled = BaseShouldBeEnabledNow();
		}

		/// <summary>
		/// OnBaseDeactivation uses this to find the activations it must enable again.
		/// </summary>
		public bool IsDisabledBy(object source)
		{
			return _disabled.Contains(source);
		}

		public bool IsDisabledBySomeSource()
		{
			return _disabled.Any();
		}


		public void AddResponse(Action<Activation> response)
		{
			_responses.Add(response);
		}



		public override string ToString()
		{
			return $"[{GetType().Name}: InstanceIdentifier: {InstanceIdentifier} Source: {SourceString}]";
		}

		/// <summary>
		/// Compares controllers by reference.
		/// </summary>
		public bool IsSameSource(BaseController source)
		{
			if (this.SourceController == source)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Walks the chain of sources starting from SourceController, using the base helper.
		/// </summary>
		public IEnumerable<BaseController> GetSourcesRecursive()
		{
			return FindSourcesRecursive(this.SourceController, null);
		}

		/// <summary>
		/// False whenever either group is null, so two ungrouped activations never count as sharing
		/// a group.
		/// </summary>
		public bool IsPartOfGroup(ActivationGroup group)
		{
			return group != null && this.ActivationGroup != null && this.ActivationGroup == group;
		}

		public void SetIsWaiting(bool isWaiting)
		{
			this.IsWaiting = isWaiting;
		}

		public void SetActivationGroup(ActivationGroup group)
		{
			this.ActivationGroup = group;
		}

		/// <summary>
		/// Does nothing when recording is off. When the activation is deactivated and
		/// ShouldRecordUseActivationJournalEntryIfDeactivated is false, it logs an error and
		/// records nothing.
		/// </summary>
		public void RecordUseActivationJournalEntry(
			Mage mage = null,
			Breach breach = null,
			bool? openOrFocusBreach = null,
			Card card = null,
			DamageTarget damageTarget = null,
			int? effectIndex = null,
			TurnTaker turnTaker = null,
			int? amount = null,
			Location supplyPile = null,
			Location destination = null,
			List<Location> additionalDestinations = null
		)
		{
			if (this.ShouldRecordUseActivationJournalEntry)
			{
				bool wouldAttemptRecording = true;
				if (!this.IsActivated && !ShouldRecordUseActivationJournalEntryIfDeactivated)
				{
					Log.Error("Journal tried to record a UseActivationJournalEntry while the activation was deactivated: " + this?.ToString());
					wouldAttemptRecording = false;
				}
				if (wouldAttemptRecording)
				{
						// Snapshot of every activation at the time of use, each as
						// "<Type>-<InstanceIdentifier>", with "-[Disabled]" added for disabled
						// ones.
						var activationsAtTimeOfRecording = new List<string>();
						foreach(var activation in this.GameController.Activations)
						{
							var disabledSuffix = activation.IsEnabled ? "" : "-[Disabled]";
							var activationTypeAndIdentifier = activation.GetType().Name + "-" + activation.InstanceIdentifier + disabledSuffix;
							activationsAtTimeOfRecording.Add(activationTypeAndIdentifier);
						}
						Journal.RecordUseActivationJournalEntry(
							this.GameController.Game,
							this.SourceModel,
							this.GetType().Name,
							this.InstanceIdentifier,
							mage: mage,
							breach: breach,
							openOrFocusBreach: openOrFocusBreach,
							card: card,
							damageTarget: damageTarget,
							effectIndex: effectIndex,
							turnTaker: turnTaker,
							amount: amount,
							supplyPile: supplyPile,
							destination: destination,
							otherActivations: activationsAtTimeOfRecording,
							additionalDestinations: additionalDestinations
						);
				}
			}
		}

		/// <summary>
		/// Returns false only when the entry's activation type differs from this type. Otherwise it
		/// returns true, even when the activation cannot be used by the view and no info is given.
		/// </summary>
		public bool ConfigureWithUseActivationJournalEntry(UseActivationJournalEntry entry)
		{
			if (entry.ActivationType != this.GetType().Name)
			{
				Log.Error(string.Format("ConfigureWithUseActivationJournalEntry cannot configure a {0} with a Use{1}JournalEntry!\nActivation: {2}\nEntry: {3}",
					this.GetType().Name,
					entry.ActivationType,
					this,
					entry
				));
				return false;
			}
				
			if (CanBeUsedByView)
			{
				// A card mismatch on a PlayCardActivation is only logged; configuration continues.
				if (this is PlayCardActivation)
				{
					var play = this as PlayCardActivation;
					if(entry.Card.Identifier != play.PlayerCardToPlay.Identifier)
					{
						Log.Error("UseActivationJournalEntry has a ActivationType of " + entry.ActivationType + ", but the Identifier is not the same!\nEntry Card Identifier: " + entry.Card.Identifier + "\nPlayCardActivation Card Identifier: " + play.PlayerCardToPlay.Identifier);
					}
				}
				Log.Debug(string.Format("Replay {0} proceeding with activation: {1}", entry.ActivationInstanceIdentifier, this));

				BreachController breachController = null;
				if (entry.Breach != null)
				{
					// The breach may have been destroyed since the entry was recorded, so its
					// original owner is used. A breach with no owner falls back to the first mage
					// so that replay can continue; the error is logged first.
					var owner = entry.Breach.OriginalOwnerTurnTaker;
					if (owner == null) {
						Log.Error("Replay breach owner is null!");
						owner = this.GameController.Game.Mages.First();
					}
					// A breach is matched by its owner's identifier and its breach number.
					breachController = this.GameController.FindBreachController(b => b.Breach.OwnerTurnTaker.Identifier == owner.Identifier && b.Breach.Number == entry.Breach.Number);
				}

				DamageTargetController damageTargetController = null;
				if (entry.DamageTarget != null)
				{
					// The first damage target controller with the recorded identifier, or null.
					damageTargetController = this.GameController.DamageTargetControllers.FirstOrDefault(d => d.DamageTarget.Identifier == entry.DamageTarget.Identifier);
				}

				CardController card = null;
				if (entry.Card != null)
				{
					// Cards are matched by instance identifier, not by card identifier.
					card = this.FindCardController(c => c.InstanceIdentifier == entry.Card.InstanceIdentifier);
				}

				TurnTakerController turnTakerController = null;
				if (entry.TurnTaker != null)
				{
					turnTakerController = this.FindTurnTakerController(t => t.Identifier == entry.TurnTaker.Identifier);
				}

				LocationController locationController = null;
				if (entry.Destination != null)
				{
					// Picks the first location with the same owner and location type. A location
					// without an owner, such as a destroyed breach, is passed over.
					locationController = this.GameController.LocationControllers.Values.FirstOrDefault(l => 
						l.OwnerTurnTakerController?.Identifier == entry.Destination.OwnerTurnTaker.Identifier
						&& l.LocationType == entry.Destination.LocationType
					);
				}

				// The first matching type receives the info, so this order decides which check
				// applies to a class that matches more than one. Breach and effect entries must
				// carry their values, because .Value throws on a null. A spell cast without a
				// resolved target gets no info.
				if (this is BreachActivation)
				{
					(this as BreachActivation).GiveInfo(entry.OpenOrFocusBreach.Value);
				}
				else if (this is CastSpellActivation && damageTargetController != null)
				{
					(this as CastSpellActivation).GiveInfo(damageTargetController);
				}
				else if (this is PrepSpellActivation)
				{
					(this as PrepSpellActivation).GiveInfo(new BreachController[] { breachController });
				}
				else if (this is SelectBreachActivation)
				{
					(this as SelectBreachActivation).GiveInfo(breachController);
				}
				else if (this is SelectCardActivation)
				{
					(this as SelectCardActivation).GiveInfo(card);
				}
				else if (this is SelectEffectActivation)
				{
					(this as SelectEffectActivation).GiveInfo(entry.EffectIndex.Value);
				}
				else if (this is SelectTargetActivation)
				{
					(this as SelectTargetActivation).GiveInfo(damageTargetController);
				}
				else if (this is SelectTurnTakerActivation)
				{
					(this as SelectTurnTakerActivation).GiveInfo(turnTakerController);
				}
				else if (this is SupplyPileActivation)
				{
					(this as SupplyPileActivation).GiveInfo(locationController);
				}
			}
			return true;
		}
		
		/// <summary>
		/// The activation's own work; Proceed runs it between disabling and enabling the other
		/// activations.
		/// </summary>
		public abstract IEnumerator DoActivation();
	}
}

/*
 * Lets a mage prep a spell into one of their breaches, optionally spreading it over extra
 * breaches. The view reports destinations through GiveInfo, which checks each one with
 * CanSpellBePreppedToBreach and keeps only valid choices. DoActivation then records the choice,
 * deactivates itself and passes the spell, its owner and the breaches to GameController.PrepSpell.
 * The activation is enabled only when at least one of the owner's breaches is a valid placement.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class PrepSpellActivation : Activation
    {
        #region Properties
        public SpellPlayerCardController SpellToPrep { get; private set; }
        public BreachController DestinationBreach { get; private set; }
        /// <summary>
        /// Stays null unless GiveInfo receives more than one destination and every extra
        /// destination is valid.
        /// </summary>
        public List<BreachController> AdditionalBreaches { get; private set; }

        public override string InstanceIdentifier
        {
            get
            {
                return "PrepSpell-" + SpellToPrep.IdentifierAndInstance + "-";
            }
        }
        #endregion

        #region Constructors

        public PrepSpellActivation(GameController gameController, BaseController source, IEnumerable<MageController> decisionMakers,
            SpellPlayerCardController spellToPrep)
            : base(gameController, source, decisionMakers, false, false)
        {
            SpellToPrep = spellToPrep;
        }

        #endregion

        #region Methods

        protected override bool ShouldBeEnabledNow()
        {
            // Beyond the base rule, at least one breach owned by the spell's mage must accept the
            // spell.
            return 
                base.ShouldBeEnabledNow() &&
                SpellToPrep != null &&
                SpellToPrep.OwnerMageController.BreachControllers.Any(b => IsValidBreachPlacement(b));
        }

        public bool IsValidBreachPlacement(BreachController breach)
        {
            return CanSpellBePreppedToBreach(SpellToPrep, breach);
        }

        /// <summary>
        /// The first destination is the main breach and the rest are extras. An invalid main breach
        /// is logged and leaves DestinationBreach and HasViewGivenInfo unchanged. The extras are
        /// judged separately, so valid extras can still be stored when the main breach is rejected.
        /// </summary>
        public void GiveInfo(params BreachController[] destinations)
        {
            // At least one destination must be passed, because First throws on an empty array.
            var destination = destinations.First();
            var additionalDestinations = destinations.Skip(1).ToList();
            if (IsValidBreachPlacement(destination))
            {
                HasViewGivenInfo = true;
                DestinationBreach = destination;
            }
            else
            {
                Log.Warning("View tried to use GiveInfo() to prep " + SpellToPrep.Title + " to " + destination.Title + ", but that is not a valid breach!");
            }

            if (additionalDestinations != null && additionalDestinations.Any())
            {
                var allValid = true;
                foreach (var breach in additionalDestinations)
                {
                    if (!IsValidBreachPlacement(breach))
                    {
                        allValid = false;
                        Log.Warning("View tried to use GiveInfo() to prep " + SpellToPrep.Title + " to " + breach.Title + ", but that is not a valid breach!");
                        // Checking stops at the first invalid extra, after it has been logged.
                        break;
                    }
                }

                // All or nothing: extras [A, B] with B invalid keep the previous
                // AdditionalBreaches, which may be null.
                if (allValid)
                {
                    AdditionalBreaches = additionalDestinations;
                }
            }
        }

        protected override string GetWarningOutput()
        {
            if (SpellToPrep == null)
            {
                return "SpellToPrep is null";
            }
            // Only a valid GiveInfo sets DestinationBreach, so this warning stays until the view
            // has chosen a valid breach.
            if (DestinationBreach == null)
            {
                return "DestinationBreach is null";
            }

            return null;
        }

        public override IEnumerator DoActivation()
        {
            //Record journal entry
            RecordUseActivationJournalEntry(card: SpellToPrep.Card, breach: DestinationBreach.Breach, additionalDestinations: AdditionalBreaches?.Select(b => b.Breach).Cast<Location>().ToList());

            // Deactivate self
            DeactivateSelf();

            // The spell's owner is passed as the preparing mage. AdditionalBreaches is passed as
            // it stands and may be null.
            GameAction gameAction = GameController.PrepSpell(this, SpellToPrep.OwnerMageController, SpellToPrep, DestinationBreach, AdditionalBreaches);
            IEnumerator coroutine = GameController.DoAction(gameAction);
            ExhaustCoroutine(coroutine);
            yield return StartCoroutine(coroutine);
        }

        public override string ToString()
        {
            // Unset breaches are shown as None.
            var destinationName = DestinationBreach != null ? DestinationBreach.Identifier : "None";
            var additionalName = AdditionalBreaches != null ? AdditionalBreaches.Select(b => b.Identifier).ToCommaList() : "None";
            return "[" + GetType().Name + ": SpellToPrep=" + SpellToPrep.Identifier + ", DestinationBreach=" + destinationName + ", AdditionalBreaches=" + additionalName + "]";
        }

        public override string ToFriendlyString()
        {
            var destinationName = DestinationBreach != null ? " to " + DestinationBreach.ToFriendlyString() : "";
            // Extra breaches appear only when GiveInfo accepted them.
            var additionalName = AdditionalBreaches != null ? " and " + AdditionalBreaches.Select(b => b.ToFriendlyString()).ToCommaList() : "";
            return "Prep " + SpellToPrep.Title + destinationName + additionalName + ".";
        }
        #endregion
    }
}

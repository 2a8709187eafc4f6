/*
 * Controller for one mage. It exposes the Mage model's aether, charges, ability text and cards. It
 * also owns the hand, breach area, breach and mage-specific location controllers, which it appends
 * to the deck, discard and play area controllers that the base TurnTakerController built. The
 * aether properties split the mage's aether pool by restriction and by what the aether can be
 * spent on. OrderedBreachControllers gives a four-slot view of the breaches by number. Two damage
 * triggers handle exhaustion: one exhausts the mage when damage leaves life at zero or below; once
 * exhausted, the other cancels incoming damage and replaces it with a DealDamage call for twice
 * the amount, with GraveholdController.
 */
#define DEBUG
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{

    public class MageController : TurnTakerController
    {
        public override BaseModel BaseModel
        {
            get
            {
                return Mage;
            }
        }

        public Mage Mage
        {
            get
            {
                // Null when the turn taker is not a Mage, and every property below that reads Mage
                // would then throw.
                return TurnTaker as Mage;
            }
        }
        public string Subtitle
        {
            get
            {
                return Mage.Subtitle;
            }
        }
        public int MageNumber
        {
            get
            {
                return Mage.MageNumber;
            }
        }
        private IEnumerable<Aether> Aether
        {
            get
            {
                return Mage.Aether;
            }
        }
        public int AetherForVortex
        {
            get
            {
                // Counts only restricted aether. An aether whose flags allow several spend types
                // is counted in each matching property, so these counts need not add up to
                // AetherTotal.
                return Aether.Where(a => a.IsRestricted && a.CanBeSpentOnVortex).Count();
            }
        }
        public int AetherForCharges
        {
            get
            {
                return Aether.Where(a => a.IsRestricted && a.CanBeSpentOnCharges).Count();
            }
        }
        public int AetherForGems
        {
            get
            {
                return Aether.Where(a => a.IsRestricted && a.CanBeSpentOnGems).Count();
            }
        }
        public int AetherForRelics
        {
            get
            {
                return Aether.Where(a => a.IsRestricted && a.CanBeSpentOnRelics).Count();
            }
        }
        public int AetherForSpells
        {
            get
            {
                return Aether.Where(a => a.IsRestricted && a.CanBeSpentOnSpells).Count();
            }
        }
        public int AetherUnrestricted
        {
            get
            {
                // Unrestricted aether is kept apart from the typed counts above and is not
                // included in any of them.
                return Aether.Where(a => !a.IsRestricted).Count();
            }
        }
        public int AetherTotal
        {
            get
            {
                // Includes restricted and unrestricted aether alike.
                return Aether.Count();
            }
        }
        public string AbilityTitle
        {
            get
            {
                return Mage.AbilityTitle;
            }
        }
        public IEnumerable<string> AbilityBody
        {
            get
            {
                return Mage.AbilityBody;
            }
        }
        public string AbilityFootnote
        {
            get
            {
                return Mage.AbilityFootnote;
            }
        }
        public AbilityTiming AbilityTiming
        {
            get
            {
                return Mage.AbilityTiming;
            }
        }
        public int AbilityRequiredCharges
        {
            get
            {
                return Mage.AbilityRequiredCharges;
            }
        }
        public int Charges
        {
            get
            {
                return Mage.Charges;
            }
        }
        public LocationController Hand { get; private set; }
        public LocationController BreachArea { get; private set; }

        public IEnumerable<BreachController> BreachControllers
        {
            get
            {
                // Cast throws if any sub-location of the breach area is not a BreachController.
                return BreachArea.SubLocationControllers.Cast<BreachController>();
            }
        }
        public IEnumerable<BreachController> OrderedBreachControllers
        {
            get
            {
                // Always returns exactly four entries, where position 0 holds breach number 1 and
                // position 3 holds breach 4. For example, with breaches 1, 2 and 4 in the breach
                // area and breach 3 out of the game, the result is b1, b2, b3, b4.
                IEnumerable<BreachController> fullyOrderedBreaches = BreachArea.SubLocationControllers.Cast<BreachController>();
                List<BreachController> result = new List<BreachController>();
                for (int index = 1; index <= 4; index++)
                {
                    // FirstOrDefault runs the filter at once, so the lambda sees the current loop
                    // index.
                    BreachController bc = fullyOrderedBreaches.Where((BreachController b) => b.Number == index).FirstOrDefault();
                    if (bc != null)
                    {
                        result.Add(bc);
                        continue;
                    }
                    // A breach that is not in the breach area is looked up among out-of-game
                    // sub-locations, limited to breaches owned by this mage with the same number.
                    LocationController oog = OutOfGame.SubLocationControllers.Where((LocationController l) => l.IsBreach && l.OwnerMageController == this && (l as BreachController).Number == index).FirstOrDefault();
                    if (oog != null)
                    {
                        result.Add(oog as BreachController);
                        continue;
                    }
                    // A null placeholder keeps each later breach at the position that matches its
                    // number.
                    result.Add(null);
                }
                return result;
            }
        }
        public LocationController MageSpecificLocation { get; private set; }
        public IEnumerable<PlayerCardController> StartingHandPlayerCards
        {
            get
            {
                // Cast assumes that every starting-hand card has a PlayerCardController and throws
                // otherwise.
                return FindCardControllers(Mage.StartingHandPlayerCards).Cast<PlayerCardController>();
            }
        }
        public IEnumerable<PlayerCardController> StartingDeckPlayerCards
        {
            get
            {
                return FindCardControllers(Mage.StartingDeckPlayerCards).Cast<PlayerCardController>();
            }
        }
        public IEnumerable<PlayerCardController> PlayerCardControllers
        {
            get
            {
                return FindCardControllers(Mage.PlayerCards).Cast<PlayerCardController>();
            }
        }
        public IEnumerable<CardController> CardControllers
        {
            get
            {
                return FindCardControllers(Mage.GetAllCards());
            }
        }
        public int NumberOfPreppedSpells
        {
            get
            {
                return PreppedSpellPlayerCardControllers.Count();
            }
        }
        public IEnumerable<SpellPlayerCardController> PreppedSpellPlayerCardControllers
        {
            get
            {
                // Gathers the player cards from every breach, keeps only the spells, and uses
                // Distinct so that a spell listed under more than one breach is counted once.
                return BreachControllers.SelectMany((BreachController b) => b.PlayerCardControllers)
                    .Where((PlayerCardController c) => c.IsSpell).Distinct().Cast<SpellPlayerCardController>();
            }
        }
        public IEnumerable<MageController> AllyMageControllers
        {
            get
            {
                // With more than one mage this excludes the current mage, but in a one-mage game
                // the result is all mage controllers, which includes this mage itself.
                if (MageControllers.Count() > 1)
                {
                    return MageControllers.Where((MageController m) => m != this);
                }
                return MageControllers;
            }
        }
        public int NumberOfOpenedBreaches
        {
            get
            {
                return this.BreachControllers.Where((BreachController b) => b.IsOpen).Count();
            }
        }
        public bool IsExhausted
        {
            get
            {
                // Exhaustion is encoded as a life with no value rather than as zero life.
                return !Life.HasValue;
            }
        }
        public bool CanGainLife
        {
            get
            {
                // Life is only read once it is known not to be exhausted; if MaxLife has no value,
                // the lifted comparison is false.
                return !IsExhausted && Life < MaxLife;
            }
        }
        public bool CanGainCharges
        {
            get
            {
                // For example, with 3 charges required, a mage holding 2 can gain charges and a
                // mage holding 3 cannot.
                return Charges < AbilityRequiredCharges;
            }
        }

        public MageController(GameController gameController, Mage mage)
          : base(gameController, mage)
        {
            // The base constructor has already run TurnTakerController's own
            // CreateLocationControllers, so _locationControllers exists here and this call appends
            // to it.
            CreateLocationControllers();
            foreach (BreachController bc in BreachControllers)
            {
                // Breach triggers are registered once, at construction, for each breach currently
                // in the breach area.
                bc.AddTriggers();
            }
        }
        public virtual IEnumerator SetupGame()
        {
            yield return null;
            yield break;
        }
        private void CreateLocationControllers()
        {
            // built in mage location controllers
            Hand = LocationControllerFactory.CreateInstance(GameController, Mage.Hand);
            BreachArea = LocationControllerFactory.CreateInstance(GameController, Mage.BreachArea);
            // The mage-specific location controller is only built when the model has such a
            // location.
            if (Mage.MageSpecificLocation != null)
            {
                MageSpecificLocation = LocationControllerFactory.CreateInstance(GameController, Mage.MageSpecificLocation);
            }


            // The resulting order is deck, discard and play area from the base, then hand, breach
            // area, each breach and the mage-specific location.
            _locationControllers.Add(Hand);
            _locationControllers.Add(BreachArea);
            _locationControllers.AddRange(BreachControllers);
            // This is added even when it was not created, so LocationControllers can then hold a
            // null entry.
            _locationControllers.Add(MageSpecificLocation);
        }
        public override void AddTriggers()
        {
            // After damage: fires on positive damage to a mage that is not yet exhausted once its
            // life is at or below zero, and exhausts the mage.
            AddTrigger<DealDamageAction>(
                    (DealDamageAction dd) => dd.DamageTarget == this && dd.Amount > 0 && !IsExhausted && this.Life <= 0,
                    (DealDamageAction dd) => GameController.DoAction(GameController.ExhaustMage(dd, this)), TriggerTiming.After);
            // Before damage: fires on positive damage to an already exhausted mage and redirects
            // it through ExhaustedDamageResponse. Because the two triggers test IsExhausted in
            // opposite ways, a given check matches only one of them.
            AddTrigger<DealDamageAction>(
                    (DealDamageAction dd) => (!Life.HasValue && dd.DamageTarget == this && IsExhausted && 0 < dd.Amount),
                    ExhaustedDamageResponse, TriggerTiming.Before);
        }
        public virtual IEnumerator UseAbility()
        {
            // The base version only logs a warning; mages with an ability override it.
            Log.Warning("Empty implementation of UseAbility for mage: " + Title + ".");
            yield return null;
            yield break;
        }
        public override string ToString()
        {
            return string.Format("[{0}: Title={1}, AetherTotal={2}, Charges={3}, AbilityRequiredCharges={4}]", new object[]
            {
                GetType().Name,
                Title,
                AetherTotal,
                Charges,
                AbilityRequiredCharges
            });
        }
        public bool ShouldActivateAbilityDuringState(StateController state)
        {
            switch (AbilityTiming)
            {
                case AbilityTiming.MainPhase:
                    // Only during this mage's own main phase.
                    return state.OwnerMageController == this && state.IsMain;
                case AbilityTiming.NemesisDrawPhase:
                    // Only during the draw phase of this game's nemesis.
                    return state.OwnerNemesisController == NemesisController && state.IsDraw;
                case AbilityTiming.TurnOrderCardDrawn:
                    // Any state that determines the next turn, whoever owns it.
                    return state.IsDetermineNextTurn;
                case AbilityTiming.AnyMainPhase:
                    // The main phase of any mage, not just this one.
                    return state.OwnerTurnTakerController.IsMage && state.IsMain;
            }
            // Any other timing value never activates.
            return false;
        }
        private IEnumerator ExhaustedDamageResponse(DealDamageAction dd)
        {
            // The source and amount are read before cancelling, because the replacement damage
            // reuses them.
            IDamageSource damageSource = dd.DamageSource;
            // For example, 3 incoming damage becomes 6.
            int amount = dd.Amount * 2;
            // The original damage is cancelled first so that it does not also land on the
            // exhausted mage.
            IEnumerator cr = GameController.DoAction(GameController.CancelAction(null, dd));
            GameController.ExhaustCoroutine(cr);
            yield return GameController.StartCoroutine(cr);
            cr = GameController.DealDamage(this, damageSource, amount, GraveholdController, null);
            GameController.ExhaustCoroutine(cr);
            yield return GameController.StartCoroutine(cr);

        }

        public bool HasEnoughChargesToActivateAbility()
        {
            // For example, with 5 required, holding exactly 5 charges is enough.
            return AbilityRequiredCharges <= Charges;
        }

        // gets the number of Aether that must be spent on a given type
        public int GetAetherTotalOfType(AetherType aetherType)
        {
            // Counts the aether whose MustBeSpentOnAetherType returns true for the given type.
            return Aether.Where(a => a.MustBeSpentOnAetherType(aetherType)).Count();
        }

        public virtual bool IsAbilityUsable()
        {
            // By default the ability is always usable; subclasses may add conditions.
            return true;
        }
    }

}

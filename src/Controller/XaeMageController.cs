/*
 * Gives a mage an ability that casts one of its prepped vortex spells up to three times and then
 * destroys it, and it also provides an extra supply pile of spells. At turn index zero, the
 * constructor fills the mage-specific location with spells picked at random by cost, and
 * AskIfAddsSupplyPile and GetAdditionalSupplyPiles offer that location as a pile. The spell and
 * the cast count are kept in named properties, so ContinueMidCoroutine can pass an interrupted
 * ability to FinishCasting, which completes the casts and destroys the spell. Clearing the
 * properties marks the ability finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Handelabra;
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using Handelabra.AeonsEnd.Engine.Model.Definitions;

namespace Handelabra.AeonsEnd.Engine.Controller
{
    public class XaeMageController : MageController
    {
        /// <summary>
        /// Identifier and instance of the spell being cast, used to find the card again after an
        /// interruption.
        /// </summary>
        private string SpellCast
        {
            get
            {
                return GetPropertyString("SpellCast");
            }
            set
            {
                SetPropertyString("SpellCast", value);
            }
        }

        /// <summary>
        /// Casts done so far. It is null when no ability is running, because the getter defaults to
        /// null and both paths clear it.
        /// </summary>
        private int? NumberOfCasts
        {
            get
            {
                return GetPropertyInt("NumberOfCasts", null);
            }
            set
            {
                SetPropertyInt("NumberOfCasts", value);
            }
        }

        public XaeMageController(GameController gameController, Mage mage) : base(gameController, mage)
        {
            AddToAskList(AskType.AddSupplyPile);
            AddToAskList(AskType.CanContinueMidCoroutine);
            // Cards are added only at turn index zero; a controller built on any later turn adds
            // none.
            if (GameController.Game.TurnIndex == 0)
            {
                // A null allowed-identifier list admits every spell definition.
                List<PlayerCardDefinition> spellDefinitions = DefinitionCache.GetSpellDefinitions((s) => GameController.AllowedSupplyIdentifiers == null || GameController.AllowedSupplyIdentifiers.Contains(s));
                // The distinct costs in ascending order, used to clamp a cost that has no spell.
                var costRange = spellDefinitions.Select(cd => cd.Cost).Distinct().OrderBy(i => i).ToList();

                // One pick for each cost from 8 down to 2, so at most seven cards are added.
                for (int cost = 8; cost >= 2; cost--)
                {
                    int spellCost = cost;
                    var cardsOfRightCost = spellDefinitions.Where(s => s.Cost == spellCost);
                    if (!cardsOfRightCost.Any())
                    {
                        // Example: if only costs 3 to 7 exist, cost 2 takes a cost-3 spell and
                        // cost 8 takes a cost-7 spell, so the picks can repeat a cost or even a
                        // definition.
                        if (cost <= costRange.First())
                        {
                            spellCost = costRange.First();
                        }
                        else if (cost >= costRange.Last())
                        {
                            spellCost = costRange.Last();
                        }
                        else
                        {
                            // A gap inside the range leaves spellCost unchanged, so the query
                            // below stays empty, FirstOrDefault gives null, and no card is added
                            // for this cost.
                            Log.Warning("There should be a spell of cost " + spellCost + " but there wasn't.");
                            cardsOfRightCost.TakeRandom(1, GameController.RNG);
                        }
                        cardsOfRightCost = spellDefinitions.Where(s => s.Cost == spellCost);
                    }
                    PlayerCardDefinition playerCardDefinition = cardsOfRightCost.TakeRandom(1, GameController.RNG).FirstOrDefault();
                    if (playerCardDefinition != null)
                    {
                        PlayerCard baseCard = new PlayerCard(playerCardDefinition, null, null, null, true);
                        MageSpecificLocation.Location.AddCard(baseCard, false, null, false);
                    }
                }
            }
        }
        public override bool IsAbilityUsable()
        {
            // Only vortex spells count, which matches the filter in UseAbility.
            return PreppedSpellPlayerCardControllers.Any(ps => ps.IsVortexCard);
        }
        public override IEnumerator UseAbility()
        {
            SpellCast = null;
            NumberOfCasts = 0;
            // Only vortex spells prepped under MageController are offered.
            IEnumerable<SpellPlayerCardController> preppedSpellPlayerCardControllers = this.MageController.PreppedSpellPlayerCardControllers.Where(spc => spc.IsVortexCard);
            List<CastSpellActivation> storedResults = new List<CastSpellActivation>();
            // Up to three casts with the final flip enabled; storedResults collects the activation
            // records read below.
            IEnumerator activateCastSpellsEnumerator = GameController.ActivateCastSpells(this, this, preppedSpellPlayerCardControllers, true, storedResults, 3, false, null, true, CastSpellResponse);
            GameController.ExhaustCoroutine(activateCastSpellsEnumerator);
            yield return GameController.StartCoroutine(activateCastSpellsEnumerator);
            // The first record with at least one cast names the spell to destroy; if nothing was
            // cast, nothing is destroyed.
            var castActivation = storedResults.Where(ca => ca.NumberOfTimesCast > 0).FirstOrDefault();
            if (castActivation != null)
            {
                var prepToCast = castActivation.SpellToCast;
                GameAction destroyAction = GameController.DestroyCard(this, prepToCast, this);
                activateCastSpellsEnumerator = GameController.DoAction(destroyAction, true, true);
                GameController.ExhaustCoroutine(activateCastSpellsEnumerator);
                yield return GameController.StartCoroutine(activateCastSpellsEnumerator);

            }
            ClearProperty("SpellCast");
            ClearProperty("NumberOfCasts");
            yield break;
        }
        private IEnumerator CastSpellResponse(SpellPlayerCardController spell)
        {
            SpellCast = spell.IdentifierAndInstance;
            NumberOfCasts = NumberOfCasts + 1;
            yield return null;
            yield break;
        }

        public override bool? AskIfAddsSupplyPile()
        {
            // Returns true only when this controller is its own MageController, and null
            // otherwise.
            if (MageController == this)
            {
                return true;
            }
            return null;
        }

        public override IEnumerable<LocationController> GetAdditionalSupplyPiles()
        {
            // This is the location the constructor filled at turn index zero.
            return MageSpecificLocation.ToEnumerable();
        }

        public override bool? HasContinuableCoroutineFinished()
        {
            return NumberOfCasts == null;
        }

        public override IEnumerator ContinueMidCoroutine(BaseController subControllerToContinue = null)
        {
            // With a null count the lifted comparison is false, so a card is recorded only while
            // an ability is running with fewer than three casts done.
            if (NumberOfCasts < 3 && subControllerToContinue is CardController)
            {
                SpellCast = (subControllerToContinue as CardController).IdentifierAndInstance;
            }
            if (SpellCast != null)
            {
                // The interrupted cast's continuation runs first and counts as one cast.
                return FinishCasting(subControllerToContinue != null ? subControllerToContinue.ContinueMidCoroutine() : null);
            }
            return base.ContinueMidCoroutine();
        }

        private IEnumerator FinishCasting(IEnumerator subCoroutine = null)
        {
            SpellPlayerCardController spell = FindCardController(cc => cc.IdentifierAndInstance == SpellCast) as SpellPlayerCardController;
            if (spell != null)
            {
                // Example: resumed at 1, the interrupted cast raises the count to 2, and
                // ActivateCastSpell then runs with one cast left, bringing it to 3.
                while (NumberOfCasts < 3)
                {
                    if (subCoroutine != null)
                    {
                        GameController.ExhaustCoroutine(subCoroutine);
                        yield return GameController.StartCoroutine(subCoroutine);
                        subCoroutine = null;
                        NumberOfCasts = NumberOfCasts + 1;
                    }
                    else
                    {
                        int numberOfCastsLeft = 3 - NumberOfCasts.Value;
                        // These are the last casts, so the spell is discarded on the final one, as in
                        // the uninterrupted ability.
                        bool shouldPlayFinalFlipSpell = true;
                        IEnumerator activateCastSpellEnumerator = GameController.ActivateCastSpell(this, this, spell, true, null, numberOfCastsLeft, false, null, shouldPlayFinalFlipSpell, CastSpellResponse);
                        GameController.ExhaustCoroutine(activateCastSpellEnumerator);
                        yield return GameController.StartCoroutine(activateCastSpellEnumerator);
                    }
                }
                // The spell is destroyed after its casts, just as UseAbility does after
                // ActivateCastSpells.
                GameAction destroyAction = GameController.DestroyCard(this, spell, this);
                IEnumerator destroyEnumerator = GameController.DoAction(destroyAction, true, true);
                GameController.ExhaustCoroutine(destroyEnumerator);
                yield return GameController.StartCoroutine(destroyEnumerator);
            }
            else
            {
                Log.Warning("Xae tried to cast a spell, but couldn't find it: " + SpellCast);
            }
            ClearProperty("SpellCast");
            ClearProperty("NumberOfCasts");
            yield break;
        }
    }
}

/*
 * When cast, this spell lets the casting mage discard one card from hand and then has one mage who
 * can gain life gain 1 life. The two selections run in order, and each waits on its coroutine
 * before the next step reads that selection's result list. If the hand is empty or no mage can
 * gain life, the spell does nothing and no card is discarded.
 */
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class EssenceTheftCardController : SpellPlayerCardController
	{
        public EssenceTheftCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        #region Override Methods
        public override IEnumerator Cast(MageController mage, DamageTargetController target, List<BreachController> breaches)
        {
            if (mage.Hand.CardControllers.Any())
            {
                // This is checked before the discard, so a card is never given up when no mage
                // could receive the life.
                if (MageControllers.Any(mc => mc.CanGainLife))
                {
                    List<SelectCardActivation> storedResults = new List<SelectCardActivation>();
                    IEnumerator selectCoroutine = GameController.ActivateSelectCard(this, storedResults, mage.Hand.CardControllers, SelectCardReason.DiscardCard);
                    GameController.ExhaustCoroutine(selectCoroutine);
                    yield return GameController.StartCoroutine(selectCoroutine);
                    // Declining the card choice ends the spell with no discard and no life gain.
                    if (DidSelectCard(storedResults))
                    {
                        CardController selectedCard = GetSelectedCard(storedResults);
                        selectCoroutine = GameController.DiscardCard(this, selectedCard);
                        GameController.ExhaustCoroutine(selectCoroutine);
                        yield return GameController.StartCoroutine(selectCoroutine);

                        List<SelectTurnTakerActivation> storedResultsTurnTaker = new List<SelectTurnTakerActivation>();
                        // The candidates are filtered again here, after the discard has resolved,
                        // down to mages that can gain life.
                        selectCoroutine = GameController.ActivateSelectTurnTaker(this, storedResultsTurnTaker, MageControllers.Where(mc => mc.CanGainLife), SelectTurnTakerReason.GainLife, null, false, 1);
                        GameController.ExhaustCoroutine(selectCoroutine);
                        yield return GameController.StartCoroutine(selectCoroutine);
                        if (DidSelectTurnTaker(storedResultsTurnTaker))
                        {
                            // The chosen mage may be the casting mage or any other mage that
                            // passed the filter.
                            TurnTakerController chosenTT = GetSelectedTurnTaker(storedResultsTurnTaker);

                            GameAction heal = GameController.GainLife(this, chosenTT, 1);
                            selectCoroutine = GameController.DoAction(heal);
                            GameController.ExhaustCoroutine(selectCoroutine);
                            yield return GameController.StartCoroutine(selectCoroutine);
                        }
                    }
                }
            }
        }
        #endregion
    }
}

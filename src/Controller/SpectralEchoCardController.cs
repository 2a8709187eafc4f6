/*
 * When cast, this spell lets the player choose one card in the casting mage's hand and destroys
 * it. With an empty hand no selection is offered, and declining the selection destroys nothing.
 */
using Handelabra.AeonsEnd.Engine.Controller;
using Handelabra.AeonsEnd.Engine.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class SpectralEchoCardController : SpellPlayerCardController
	{
        public SpectralEchoCardController(GameController gameController, PlayerCard playerCard)
            : base(gameController, playerCard)
        {
        }

        #region Override Methods
        public override IEnumerator Cast(MageController mageController, DamageTargetController damageTarget, List<BreachController> breaches)
        {
            // The same sequence is first tested for emptiness and then offered for selection.
            IEnumerable<CardController> playersCards = mageController.Hand.CardControllers;
            if (playersCards.Any())
            {
                List<SelectCardActivation> storedResults = new List<SelectCardActivation>();
                IEnumerator selectCoroutine = GameController.ActivateSelectCard(this, storedResults, playersCards, SelectCardReason.DestroyCard);
                GameController.ExhaustCoroutine(selectCoroutine);
                yield return GameController.StartCoroutine(selectCoroutine);
                if (DidSelectCard(storedResults))
                {
                    CardController selectedCard = GetSelectedCard(storedResults);
                    // The destroy action names this card's own MageController, not the
                    // mageController parameter passed into Cast.
                    GameAction destroyAction = GameController.DestroyCard(this, selectedCard, MageController);
                    selectCoroutine = GameController.DoAction(destroyAction);
                    GameController.ExhaustCoroutine(selectCoroutine);
                    yield return GameController.StartCoroutine(selectCoroutine);
                }
            }
        }
        #endregion
    }
}

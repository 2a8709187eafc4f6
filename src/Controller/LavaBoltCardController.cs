/*
 * Defines a spell whose Cast override does one thing: it lowers this card's own durability by 1.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class LavaBoltCardController : SpellPlayerCardController
	{
		public LavaBoltCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
		{
		}

		/// <summary>
		/// The mage, target and breaches parameters are not used here. Each cast costs 1 durability
		/// on this card.
		/// </summary>
		public override IEnumerator Cast(MageController mage, DamageTargetController target, List<BreachController> breaches)
		{
			GameAction reduce = this.GameController.ReduceDurability(this, this, 1);
			IEnumerator reduction = this.GameController.DoAction(reduce, true, true);
			this.GameController.ExhaustCoroutine(reduction);
			yield return this.GameController.StartCoroutine(reduction);
			yield break;
		}
	}
}

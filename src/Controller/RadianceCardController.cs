/*
 * Defines a spell that has each mage in the casting mage's AllyMageControllers draw 1 card.
 */
using System.Collections;
using System.Collections.Generic;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class RadianceCardController : SpellPlayerCardController
	{
		public RadianceCardController(GameController gameController, PlayerCard playerCard) : base(gameController, playerCard)
		{
		}

		public override IEnumerator Cast(MageController mage, DamageTargetController target, List<BreachController> breaches)
		{
			// Draws happen one mage at a time, and each finishes before the next starts. An empty
			// ally list means the cast does nothing.
			foreach (MageController mageController in mage.AllyMageControllers)
			{
				IEnumerator draw = this.GameController.DrawCards(this, mageController, 1);
				this.GameController.ExhaustCoroutine(draw);
				yield return this.GameController.StartCoroutine(draw);
			}
		}
	}
}

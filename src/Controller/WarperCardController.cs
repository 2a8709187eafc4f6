/*
 * Wayward One nemesis card that, while in play, forces player damage onto itself when a target is
 * picked.
 */
using System.Linq.Expressions;
using Handelabra.AeonsEnd.Engine.Model;

namespace Handelabra.AeonsEnd.Engine.Controller
{
	public class WarperCardController : WaywardOneNemesisCardController
	{
		
		public WarperCardController(GameController gameController, NemesisCard nemesisCard) : base(gameController, nemesisCard)
		{
			//this nemesis needs to force mages (and their card powers) to attack him 
			AddToAskList(AskType.MustDealDamageToTarget);
		}
		
		public override DamageTargetController AskIfMustDealDamageToTarget(IDamageSource damageSource, SelectTargetReason reason)
		{
			// Applies only to target picks made because a player is dealing damage; other reasons
			// or out of play defer to base.
			if (IsInPlay && reason == SelectTargetReason.PlayerDealingDamage)
			{
				if (damageSource.IsMage)
				{
					return this;
				}
				// A source that is not a mage but is a player card is also forced onto this card.
				if (damageSource.IsPlayerCard)
				{
					return this;
				}
			}
			return base.AskIfMustDealDamageToTarget(damageSource, reason);
		}
		
		public override int? Alignment { get { return 4; } }

    }

}

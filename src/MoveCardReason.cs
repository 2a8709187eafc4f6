/*
 * Records why a card moved, covering drawing, shuffling, revealing, gaining, discarding,
 * destroying, playing, casting and placement on the deck.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum MoveCardReason
	{
		/// <summary>
		/// As the first member, Debug is value 0 and therefore the default of any unset
		/// MoveCardReason.
		/// </summary>
		Debug,
		DrawCard,
		ReplenishDeckWithDiscard,
		ShuffleCardsIntoLocation,
		RevealCards,
		GainCard,
		PrepSpell,
		MinionLifeReducedToZero,
		DiscardPowerCard,
		DestroyCard,
		DiscardPlayerCard,
		DiscardCastSpell,
		PlayCard,
		ResolvingEffect,
		DiscardPlayedAttackCard,
		DiscardResolvedPowerCard,
		DetermineNextTurnTaker,
		ReturnOrReplaceCard,
		MoveCardToHand,
		MoveCardToTopOfDeck,
		MoveCardToBottomOfDeck,
		NemesisUnique,
		CastSpell,
		PowerActivated,
	}
}

/*
 * Lists eight reasons for selecting a card, from casting to gaining.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum SelectCardReason
	{
		CastSpell,
		DestroyCard,
		DiscardCard,
		MoveCardToHand,
		ShuffleIntoDeck,
		ReturnToDeck,
		NemesisUnique,
		GainCard
	}
}

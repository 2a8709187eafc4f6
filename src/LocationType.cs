/*
 * Names ten location kinds, from deck and hand to supply and reveal areas.
 */
namespace Handelabra.AeonsEnd.Engine
{
	public enum LocationType
	{
		Deck,
		Discard,
		Hand,
		Breach,
		PlayArea,
		OutOfGame,
		BreachArea,
		SupplyPile,
		SupplyArea,
		RevealArea
	}
}

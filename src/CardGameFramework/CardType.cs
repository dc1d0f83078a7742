/*
 * Card suits numbered 0–3, which Printer maps to S, H, D and C.
 */
namespace CardGameFramework
{
	public enum CardType
	{
		Spades = 0,
		Heart = 1,
		Diamond = 2,
		Club = 3,
		None
	}
}

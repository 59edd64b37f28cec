namespace LanleLia.Core
{
	/// <summary>
	/// One icon, colour and number combination that a card on the table may take; conditions with a
	/// filter test these instead of the given card.
	/// </summary>
	public class IconColorNumberInfo
	{
		public CardIcon Icon;
		public CardColor Color;
		public int Number;
	}
}

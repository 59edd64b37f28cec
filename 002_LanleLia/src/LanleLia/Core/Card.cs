/*
 * One card's number, icon, color and X/Y grid position, with readable text.
 */
namespace LanleLia.Core
{
	public class Card
	{
		public int Number;
		public CardIcon Icon;
		public CardColor Color;
		public int X;
		public int Y;
		
		public override string ToString()
		{
			return $"({Color.name} {Icon.name} {Number})";
		}
	}
}

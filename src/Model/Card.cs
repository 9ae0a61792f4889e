/*
 * Card colors and item kinds, both numbered explicitly starting from one.
 */
namespace Model
{
    public enum CardType
    {
        Card_Green = 1,
        Card_Blue = 2,
        Card_Yellow = 3,
        Card_Red = 4,
    }
	public enum ItemType {item = 1, money = 2, gem = 3, ticket = 4, rune = 5}
}

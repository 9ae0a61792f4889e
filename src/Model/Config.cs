/*
 * Both enums start at one and count up implicitly, so Bow is 2 and Miss is 8.
 */
namespace Model
{
    public enum WSType
    {
        Sword = 1,
        Bow, Dagger, Mace, Mace2H, Axe, Fist, Missle
    }
    public enum HSType
    {
        Flesh = 1, Wood, Stone, Chain, Plate, Shield, Parry, Miss
    }
}

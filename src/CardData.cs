using System;

/// <summary>
/// Saved state of one hero card: its level and the four enhancements.
/// </summary>
[Serializable]
public class CardData {
    public int id;
    public int level;
    public int rateLevel;
    public int priority;
    public int extraQuantity;
    public int power;

    public CardInfo GetInfo(HeroInfo host) {
        return CardInfo.CreateCardInfo(id, level, this, host);
    }
}

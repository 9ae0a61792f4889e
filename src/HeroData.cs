using System;
using System.Collections.Generic;

/// <summary>
/// Saved state of one hero: level, exp towards the next level, unlock, equipped rune ids and its
/// cards.
/// </summary>
[Serializable]
public class HeroData {
    public int id;
    public int level = 1;
    public int exp;
    public bool unlocked;
    public List<int> runes = new List<int>();
    public List<CardData> cardDatas = new List<CardData>();
    public int[] progress = new int[3];

    public static HeroData CreateData(int id, int level) {
        return new HeroData { id = id, level = level };
    }

    public HeroInfo GetInfo() {
        return HeroInfo.GetInfo(this);
    }
}

/*
 * Holds the saved hero entries and builds their HeroInfo views on first read, each one
 * initialised; the views are not serialized, and AddHero drops them so they are rebuilt to include
 * the new hero.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The player's heroes in the order they were added; hero numbers (GetHero, UnlockHero) start at
/// 1, list indices at 0.
/// </summary>
[Serializable]
public class HeroManager {
    public int currentHeroIndex;
    public List<HeroData> heroDatas = new List<HeroData>();

    [NonSerialized]
    List<HeroInfo> _heroInfos;
    public List<HeroInfo> heroInfos {
        get {
            if (_heroInfos == null) {
                // ConvertAll keeps list order, so heroInfos[i] always describes heroDatas[i] while
                // the cache is valid.
                _heroInfos = heroDatas.ConvertAll(d => d.GetInfo());
                _heroInfos.ForEach(i => i.Init());
            }
            return _heroInfos;
        }
    }

    public HeroInfo currentHeroInfo {
        // currentHeroIndex is zero-based, unlike the numbers GetHero takes: index 0 is the same
        // hero as GetHero(1).
        get { return heroInfos[currentHeroIndex]; }
    }

    public HeroInfo GetHero(int n) {
        return heroInfos[n - 1];
    }

    public void AddHero(int id, bool unlocked) {
        heroDatas.Add(new HeroData { id = id, unlocked = unlocked });
        _heroInfos = null;
    }

    public void UnlockHero(int n, bool save = true) {
        GetHero(n).data.unlocked = true;
        UserData.Save(save);
    }

    public void UpdateSelectedHero(int index, bool save = true) {
        currentHeroIndex = index;
        UserData.Save(save);
    }
}

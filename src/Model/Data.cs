/*
 * Container for every loaded table: twelve dictionaries, each from an int key to one record type.
 * Languege reads the language, card, combo, item and rune tables through GameData.data, and
 * UserData.NewFile reads sceneCsvs.
 */
using System.Collections.Generic;
using System;

namespace Model
{
    [Serializable]
    public class Data
    {
        public Dictionary<int, HeroDesc> heroCsvs;
        public Dictionary<int, CardDesc> cardCsvs;
        public Dictionary<int, ComboDesc> comboCsvs;
        public Dictionary<int, LanguegeDesc> languegeCsvs;
        public Dictionary<int, TerrainDesc> terrainCsvs;
        public Dictionary<int, ItemDesc> itemCsvs;
        public Dictionary<int, SceneDesc> sceneCsvs;
        public Dictionary<int, LevelDesc> levelCsvs;
        public Dictionary<int, RuneDesc> runeCsvs;
        public Dictionary<int, WsoundDesc> wSoundCsvs;
        public Dictionary<int, HsoundDesc> hSoundCsvs;
        public Dictionary<int, SkillDesc> skillCsvs;
    }
}

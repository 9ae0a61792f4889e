/*
 * Serializable per-level row of experience, money and experience drops, kill heal, item numbers,
 * costs and a rune upgrade chance.
 */
namespace Model
{
    [System.Serializable]
    public class LevelDesc : BaseModel
    {
        public int exp;
        public int dropExp;
        public int bossDropExp;
        public int dropMoney;
        public int bossDropMoney;
        public int killHeal;
        public int levelUpItem;
        //升级费用
        public int levelUpCost;
        public int rateUpItem;
        public int priorityItem;
        public int quantityItem;

        public int specialCost;

        public float runeUpgradeChance;
    }
}

/*
 * Serializable card definition. Each text comes as an EN and CN pair plus an active field (name,
 * card, description) that Languege.RefreshLanguege copies from the pair for the current language;
 * the other fields hold type, weight, rates, level thresholds and value scaling numbers.
 */
namespace Model
{
    [System.Serializable]
    public class CardDesc : BaseModel
    {
        public CardType type;
        public string card;
        public string cardEN;
        public string cardCN;
        public string description;

        public int weight;
        public string descriptionCN;
        public string descriptionEN;
        public string anim;

        public string name;
        public string nameEN;
        public string nameCN;
        public string image;
        public float drawRate;
        public float levelRate;

        //解锁等级
        public int unlockLvl;
        public int specialLvl;
        public int baseUpgradeLvl;

        public int stepLvl;

        public float value;
        public float valueLevel;
        public float valuePwr;

        public EffectType effect;
    }
}

/*
 * Serializable item definition: type, slot, suit and rune numbers, property arrays, use and carry
 * effects, unlock level and prices. name and description are the active texts, which
 * Languege.RefreshLanguege overwrites from the EN or CN fields.
 */
using Lanroro;

namespace Model
{
    [System.Serializable]
    public class ItemDesc : BaseModel
    {
        public ItemType type;
        public int suitId;
        public int slot;
        public string name;
        public string nameEN;
        public string nameCN;
        public string description;
        public string descriptionEN;
        public string descriptionCN;
        public int rune;
        public string image;
        public string pickupSound;
        public int star;
        public float[] property;
        public float[] LvlProperty;
        public float[] valuePlus;
        public EffectType useEffect;
        public float useValue;
        public items_carry_effect carryEffect;
        public float carryValue;
        public int unlockLvl;
        public bool byDiamond;
        public int money;
        public int diamond;
    }
}

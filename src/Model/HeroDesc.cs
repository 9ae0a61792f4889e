/*
 * Serializable hero definition: bone and animation names, images, sound types, int arrays cards
 * and combo, special-attack settings, and base hp, atk and def stats, each paired with a Level
 * field. Languege does not rewrite any of its text.
 */
namespace Model
{
    [System.Serializable]
    public class HeroDesc : BaseModel
    {
        public string bone;
        public string specialAttack;
        public float specialChargeTime;
        public int[] cards;
        public WSType wSound;
        public HSType hSound;
        

        public bool isHero;
        public bool isRight;
        public string headImage;
        public string attackName;

        public string modeName;
        public string cardImage;
        public string cardImage2;
        public string anim1;
        public string anim2;
        public string comboAnim;
        public string missAnim;
        public EffectType modeEffect;
        public int cardAmount;
        public float drawRate;
        public float hp;
        public float hpLevel;
        public float atk;
        public float atkLevel;
        public float def;
        public float defLevel;

        public int[] combo;
    }
}

/*
 * Serializable rune with three effects and three descriptions; name and desc1 to desc3 are
 * overwritten from the EN or CN fields by Languege.RefreshLanguege.
 */
namespace Model
{
    [System.Serializable]
    public class RuneDesc : BaseModel
    {
        public EffectType effect1;
        public EffectType effect2;
        public EffectType effect3;
        public string name;
        public string nameEN;
        public string nameCN;
        public string desc1;
        public string desc2;
        public string desc3;
        public string desc1EN;
        public string desc2EN;
        public string desc3EN;
        public string desc1CN;
        public string desc2CN;
        public string desc3CN;
    }
}

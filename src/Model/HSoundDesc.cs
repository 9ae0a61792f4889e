/*
 * Serializable sound record with a type, a name, a sound string and array, and one string field
 * for each weapon kind from sword to missle.
 */
namespace Model
{
    [System.Serializable]
    public class HsoundDesc : BaseModel
    {
        public string type;
        public string name;
        public string soundString;
        public string[] sound;

        public string sword;
        public string bow;
        public string dagger;
        public string mace;
        public string mace2H;
        public string axe;
        public string fist;
        public string missle;
    }
}

/*
 * Serializable skill row: a cost, four int values and four int arrays, named by the letters P, R,
 * O and N.
 */
namespace Model
{
    [System.Serializable]
    public class SkillDesc : BaseModel
    {
        public int skillCost;
        public int skillP;
        public int skillR;
        public int skillO;
        public int skillN;
        public int[] pItems;
        public int[] rItems;
        public int[] oItems;
        public int[] nItems;
    }
}

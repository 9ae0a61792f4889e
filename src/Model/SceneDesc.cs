/*
 * Serializable scene definition with terrain, difficulty, ticket and drop settings, rewards, and
 * int arrays of monsters and items. UserData.NewFile adds a SceneData with both cleared flags set
 * for every scene whose unlock is true.
 */
namespace Model
{
    [System.Serializable]
    public class SceneDesc : BaseModel
    {
        public int no;
        public int difficulty;
        public string image;
        //使用背景ID
        public int terrain;
        //是否开启当前关卡
        public bool unlock;
        public int ticket;
        //掉落门票
        public float dropTicket;
        public float dropRate;
        public int firstReward;
        public int[] runeItem;
        public int[] essence;

        public int MonNum;
        public float treasure;
        public int level;
        public float MonBonus;
        public float bossBonus;
        public int boss;
        public int[] monsters;
        //掉落物品
        public int[] items;
    }
}

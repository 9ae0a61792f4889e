/*
 * One localization row: stringName is the STRINGS key, and en and cn are its texts.
 */
namespace Model
{
    [System.Serializable]
    public class LanguegeDesc : BaseModel
    {
        public string stringName;
        public string en;
        public string cn;
    }
}

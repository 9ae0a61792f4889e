/*
 * Serializable sound row: type, material and strings for pre-cast, charge, cast, special cast, hit
 * and miss.
 */
namespace Model
{
    [System.Serializable]
    public class WsoundDesc : BaseModel
    {
        public string type;
        public string material;
        public string preCast;
        public string charge;
        public string cast;
        public string castSpecial;
        public string hitString;
        public string missString;
    }
}

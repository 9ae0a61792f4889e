/*
 * Serializable terrain row that holds only a background string.
 */
namespace Model
{
    [System.Serializable]
    public class TerrainDesc : BaseModel
    {
        public string background;
    }
}

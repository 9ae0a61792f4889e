/*
 * Holds the game's Model.Data, loaded in Awake from the encrypted resource "data", and exposes it
 * statically through the singleton instance.
 */
using UnityEngine;
using Model;

/// <summary>
/// 游戏数据
/// </summary>
public class GameData : SingletonAuto<GameData>
{
    [SerializeField]
    Model.Data _data;
    
    public static Model.Data data
    {
        get
        {
            return Instance._data;
        }
    }

    void Awake ()
    {
        _data = Lanroro.FileManager.LoadEncryptResourceObject<Model.Data> ("data");
        DontDestroyOnLoad (gameObject);

        // Language refresh runs after the data field is set.
        Languege.RefreshLanguege();
    }

    void Start ()
    {

    }

}

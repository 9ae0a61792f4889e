using UnityEngine;

/// <summary>
/// Scene singleton: Instance is the object of type T found in the scene, looked up again once the
/// last one is destroyed. Subclasses keep their own Awake.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }
}

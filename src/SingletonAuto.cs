using UnityEngine;

/// <summary>
/// Like Singleton, but when none exists the first request creates a GameObject holding T.
/// </summary>
public class SingletonAuto<T> : MonoBehaviour where T : MonoBehaviour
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
            if (_instance == null)
            {
                // Added while inactive so Instance is already set when T's Awake runs on
                // activation.
                var go = new GameObject(typeof(T).Name);
                go.SetActive(false);
                _instance = go.AddComponent<T>();
                go.SetActive(true);
            }
            return _instance;
        }
    }
}

using UnityEngine;

/// <summary>
/// Base of the game's services. Instance returns the one T, and creates it on a new object kept
/// across scene loads when there is none.
/// </summary>
public class MonoSingletonBase<T> : MonoBehaviour where T : MonoSingletonBase<T>, new()
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject(typeof(T).Name);
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
            return _instance;
        }
    }
}

using System.Reflection;
using UnityEngine;

/// <summary>
/// Instance is the live instance, else one in the scene, else an instance of the Resources prefab
/// named by [Prefab] (kept across scene loads when persistent), else a new object. It is null once
/// the game is shutting down, which the null checks in OnDestroy handlers rely on.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (!Application.isPlaying)
            {
                return null;
            }
            if (instance == null)
            {
                instance = FindObjectOfType<T>();
            }
            if (instance == null)
            {
                PrefabAttribute prefab = typeof(T).GetCustomAttribute<PrefabAttribute>();
                GameObject instanceObject = prefab != null
                    ? Instantiate(Resources.Load<GameObject>(prefab.Name))
                    : new GameObject(typeof(T).Name, typeof(T));
                if (prefab != null && prefab.Persistent)
                {
                    DontDestroyOnLoad(instanceObject);
                }
                instance = instanceObject.GetComponent<T>();
            }
            return instance;
        }
    }
}

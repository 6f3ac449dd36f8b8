/*
 * Keeps the first instance alive across scene loads, destroys later copies, and hands out
 * components of a requested type found on it or its children.
 */
using UnityEngine;

public class Singleton : MonoBehaviour
{
    static private Singleton instance;

    /// <summary>
    /// Logs an error and returns null when there is no instance or no matching component.
    /// </summary>
    static public T get<T>() where T : MonoBehaviour
    {
        if (!instance)
        {
            Debug.LogError("Singleton.get<" + typeof(T).Name + ">(): No Singleton instance");
            return null;
        }

        var component = instance.GetComponentInChildren<T>();
        if (!component)
        {
            Debug.LogError("Singleton.get<" + typeof(T).Name + ">(): No matching component found");
            return null;
        }

        return component;
    }

    static public Singleton get()
    {
        return instance;
    }

    void Awake()
    {
        if (instance != null && instance != this)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }
}

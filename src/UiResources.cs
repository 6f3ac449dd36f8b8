/*
 * Registry of screens by name. On Awake it instantiates the inspector's initial list, one per
 * frame, and hides each copy. IsReady becomes true once every entry has been tried. Load reopens a
 * known screen or registers a new def for one loaded from a scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Singleton))]
public class UiResources : MonoBehaviour, IGameLoaderCondition
{
    public UiResourceDef[] initial;

    private Dictionary<string, UiResourceDef> resources;

    public static UiResources instance
    {
        get
        {
            return Singleton.get<UiResources>();
        }
    }

    public bool IsReady { get; private set; }

    private void Awake()
    {
        StartCoroutine(loadResources());
    }

    private IEnumerator loadResources()
    {
        resources = new Dictionary<string, UiResourceDef>();

        foreach (var def in initial)
        {
            // Spreading instantiation over frames keeps startup from stalling on one frame.
            yield return null;
            try
            {
                // Instantiate base panel for resource
                def.instance = Instantiate(def.instance);
                def.instance.gameObject.SetActive(false);

                resources[def.name] = def;
                Debug.Log("Loaded " + def.name);
            }
            catch (System.Exception e)
            {
                // A failing entry is logged and left out of the registry, so later lookups by its
                // name create a scene-based def instead.
                Debug.Log("Failed to load " + def.name + ": " + e);
            }
        }
        IsReady = true;
    }

    /// <summary>
    /// Returns null for unknown names and never starts a load.
    /// </summary>
    public UiResourceDef Get(string name)
    {
        UiResourceDef def = null;
        resources.TryGetValue(name, out def);
        return def;
    }

    public UiResourceDef Load(string name, GameObject parent, bool async = false)
    {
        UiResourceDef def = null;
        if (resources.TryGetValue(name, out def))
        {
            Debug.Log(name + " found");
            // A known screen is reopened only when it is inactive; an active one is returned
            // untouched.
            if (def.instance && !def.instance.isActiveAndEnabled)
            {
                def.Load(parent, async, 0f);
            }
        } else
        {
            Debug.Log(name + " NOT found");
            def = new UiResourceDef();
            def.name = name;
            resources[name] = def;
            def.Load(parent, async, 0f);
        }
        return def;
    }
}

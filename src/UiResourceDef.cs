/*
 * Describes one screen by scene name and loads it on demand. The first Load only prepares doLoad
 * as LoadCoroutine, which the caller must start. doLoad adds the scene, takes the first UiPanel
 * found, moves it under the given parent, unloads the scene and reports it to UiManager. Later
 * Loads just reparent and reopen the stored instance.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[System.Serializable]
public class UiResourceDef
{
    public string name;
    public UiResource instance;
    /// <summary>
    /// How many callers currently hold this screen; maintained by UiManager.
    /// </summary>
    public int ReferenceCount { get; set; }

    public bool IsLoading { get; private set; }
    public bool IsLoaded { get { return instance != null; } }

    public IEnumerator LoadCoroutine { get; private set; }

    public UnityEvent OnLoaded { get; private set; }

    private RectTransform rectTransform;
    private GameObject _parent;

    public UiResourceDef()
    {
        OnLoaded = new UnityEvent();
        this.instance = null;
        IsLoading = false;
    }

    /// <summary>
    /// A call made while a load is already running falls through to the reopen path.
    /// </summary>
    public void Load(GameObject parent, bool async = false, float delay = 0f)
    {
        if (!IsLoaded && !IsLoading)
        {
            IsLoading = true;
            LoadCoroutine = doLoad(parent, async, delay);
        }
        else
        {
            // A prefab-based instance has no snapshot yet, so the first reopen takes one before
            // restoring.
            if (rectTransform == null)
            {
                rectTransform = instance.GetComponent<RectTransform>();
                foreach (var comp in instance.GetComponentsInChildren<UiResource>(true))
                {
                    comp.copyTransform();
                }
            }
            instance.transform.SetParent(parent.transform, false);
            foreach (var comp in instance.GetComponentsInChildren<UiResource>(true))
            {
                comp.restoreTransform();
            }
            instance.gameObject.SetActive(true);
            UiManager.OnOpenPanel(instance as UiPanel);
        }
    }

    private void onCompleted(AsyncOperation op)
    {
        var scene = SceneManager.GetSceneByName(name);
        foreach (var go in scene.GetRootGameObjects())
        {
            // Root objects are searched in order and the first UiPanel found, even an inactive
            // one, becomes the instance; roots checked before it are deactivated.
            instance = go.GetComponentInChildren<UiPanel>(true);

            if (instance != null)
            {
                rectTransform = instance.GetComponent<RectTransform>();
                foreach (var comp in instance.GetComponentsInChildren<UiResource>(true))
                {
                    comp.copyTransform();
                }
                break;
            }
            go.SetActive(false);
        }

        Scene tempScene = scene;

        if (instance != null)
        {
            tempScene = instance.gameObject.scene;
            // Unparenting first lets the instance move to the parent's scene; it is then hidden so
            // OnOpenPanel can reveal it with its open effect.
            instance.transform.SetParent(null, false);
            instance.gameObject.SetActive(false);
            SceneManager.MoveGameObjectToScene(instance.gameObject, _parent.scene);
            instance.transform.SetParent(_parent.transform, false);
            foreach (var comp in instance.GetComponentsInChildren<UiResource>(true))
            {
                comp.restoreTransform();
            }
            instance.gameObject.SetActive(false);

            IsLoading = false;
            LoadCoroutine = null;
            UiManager.OnOpenPanel(instance as UiPanel);
            OnLoaded.Invoke();
        }
        else
        {
            // A scene with no UiPanel leaves the screen unloaded, so a later Load tries again.
            IsLoading = false;
            LoadCoroutine = null;
        }
        // The instance was moved out before this, so unloading the loaded scene leaves it intact.
        SceneManager.UnloadSceneAsync(tempScene);
    }

    public void resetTransform()
    {
        instance.restoreTransform();
        instance.gameObject.SetActive(true);
    }

    /// <summary>
    /// Waits one frame after LoadScene because an additive load only finishes at the next frame.
    /// </summary>
    IEnumerator doLoad(GameObject parent, bool async, float delay = 0f)
    {
        if (delay != 0f)
        {
            yield return new WaitForSecondsRealtime(delay);
        }

        _parent = parent;
        SceneManager.LoadScene(name, LoadSceneMode.Additive);
        yield return null;
        onCompleted(null);
    }
}

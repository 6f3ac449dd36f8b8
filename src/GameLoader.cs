/*
 * Loads the listed scenes additively with activation held back, then steps each frame through
 * three gates: all loads reach the hold point, all scenes finish activating, and every
 * IGameLoaderCondition in them, inactive ones included, reports ready. Only then does it open the
 * main menu, disable itself and unload its own scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Advertisements;
using IxdaBex;
using Debug = IxdaBex.Debug;
using TMPro;

public class GameLoader : MonoBehaviour {
	public string[] loadScenes;
	public TMP_Text progress;

	bool scenesLoaded = false;
	bool scenesInitialised = false;
	bool scenesReady = false;

	List<AsyncOperation> tasks = new List<AsyncOperation>();

	void Start() {
		foreach (string scn in loadScenes) {
			AsyncOperation task = SceneManager.LoadSceneAsync(scn, LoadSceneMode.Additive);
			task.allowSceneActivation = false;
			tasks.Add(task);
		}
	}

    void Update() {
        Debug.Log("Loading...");
		if (!scenesLoaded) {
            Debug.Log("Scenes not loaded...");
			int loading = 0;
			foreach(AsyncOperation task in tasks) {
				// While activation is held back, Unity's load progress stops at 0.9, so 0.9 means
				// loaded but not yet activated.
				if (task.progress < 0.9f) loading++;
			}

			if (loading == 0) scenesLoaded = true;
		}

		if (scenesLoaded && !scenesInitialised) {
            Debug.Log("Scenes not initialised...");
            int outstandingTasks = 0;
			foreach (AsyncOperation task in tasks) {
				// Activation is released only once every scene has loaded.
				task.allowSceneActivation = true;
				if (!task.isDone) outstandingTasks++;
			}

			if (outstandingTasks == 0) scenesInitialised = true;
		}            

		if (scenesInitialised && !scenesReady) {
			int notReady = 0;
			foreach(string scn in loadScenes) {
				Scene scene = SceneManager.GetSceneByName(scn);
				
				foreach(GameObject go in scene.GetRootGameObjects()) {
					foreach(IGameLoaderCondition cond in go.GetComponentsInChildren<IGameLoaderCondition>(true)) {
						if (!cond.IsReady) notReady++;
					}
				}
			}

			if (notReady == 0) scenesReady = true;
		}

		if (scenesReady) {
            Singleton.get<BallGameUI>().openMainMenu();
            Debug.Log("Scenes initialised...");
			tasks.Clear();
			enabled = false;
			SceneManager.UnloadSceneAsync(gameObject.scene);
		}
	}

	/// <summary>
	/// Maps averaged progress onto one scale: while loading, an average of 0.45 divided by 9 gives
	/// 0.05; after loading, an average of 0.9 gives (0.9 − 0.89) × 10 = 0.1.
	/// </summary>
	float totalProgress() {
		float progress = 0f;
		foreach(AsyncOperation task in tasks) {
			progress += task.progress;
		}
		progress /= tasks.Count;

		if (!scenesLoaded) progress /= 9f;
		else {
			progress -= 0.89f;
			progress *= 10f;
		}

		return progress;
	}

}

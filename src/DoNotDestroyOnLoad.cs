/*
 * Keeps this object alive across scene loads and re-enables the chosen behaviour when the active
 * scene changes and again when a scene loads.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DoNotDestroyOnLoad : MonoBehaviour {
	public Behaviour toKeepEnabled;

	private void Start() {
		DontDestroyOnLoad(this.gameObject);
		SceneManager.activeSceneChanged += sceneChange;
		SceneManager.sceneLoaded += sceneLoad;
	}

	private void OnDisable() {
		SceneManager.activeSceneChanged -= sceneChange;
		SceneManager.sceneLoaded -= sceneLoad;

	}

	private void sceneChange(Scene arg0, Scene arg1) {
		Debug.Log("SCENE CHANGE");
		// Unity's bool conversion skips a missing or destroyed behaviour.
		if (toKeepEnabled) {
			toKeepEnabled.enabled = true;
		}
	}

	private void sceneLoad(Scene arg0, LoadSceneMode arg1) {
		Debug.Log("SCENE CHANGE");
		if (toKeepEnabled) {
			toKeepEnabled.enabled = true;
		}
	}
}

/*
 * Exposes parameterless public methods that toggle this object, a chosen object, or an image's
 * visibility and raycast blocking, or load a scene, so each can be called from animation events.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class AnimationEventHelper : MonoBehaviour {
	public Image ImageComponent;
	public GameObject WantedGameObject;
	public string SceneName;

	public void DisableThis() {
		this.gameObject.SetActive (false);
	}

	public void EnableWantedGameObject() {
		WantedGameObject.SetActive (true);
	}

	public void DisableWantedGameObject() {
		WantedGameObject.SetActive (false);
	}

	public void DisableImage() {
		this.ImageComponent.enabled = false;
	}

	public void EnableImage() {
		this.ImageComponent.enabled = true;
	}

	public void DisableImageRaycast() {
		this.ImageComponent.raycastTarget = false;
	}

	public void EnableImageRaycast() {
		this.ImageComponent.raycastTarget = true;
	}

	public void LoadScene() {
		// Loads by name in single mode, so SceneName must match a scene added to the build.
		SceneManager.LoadScene (SceneName);
	}
}

using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    public string AISceneName;

    // Start is called before the first frame update
    void Start()
    {
        // The AI scene is added alongside the current one, only if it is not already loaded, so it
        // is never loaded twice.
        if (!SceneManager.GetSceneByName(AISceneName).isLoaded)
        {
            SceneManager.LoadScene(AISceneName, LoadSceneMode.Additive);
        }
    }
}

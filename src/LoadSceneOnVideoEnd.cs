/*
 * Loads the scene at build index sceneIndex when mediaControl raises OnEnd, after Start has
 * subscribed to it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneOnVideoEnd : MonoBehaviour
{
    public MediaPlayerCtrl mediaControl;
    public int sceneIndex;

	// Use this for initialization
	void Start ()
    {
        mediaControl.OnEnd += LoadScene;
	}

    void LoadScene()
    {
        SceneManager.LoadScene(sceneIndex);
    }
}

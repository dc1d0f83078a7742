/*
 * Builds prompts from prefabs under Resources/PromptPrefabs as children of this object and tracks
 * only the most recent one. Closing plays that prompt's exit animation and destroys it when the
 * exit event fires. Pressing N shows a sample one-button prompt.
 */
using UnityEngine;

public class UIPromptController : MonoBehaviour
{
	public static UIPromptController Instance;

	const string PROMPT_FOLDER = "PromptPrefabs";
	

	UIPromptBehaviour currentPrompt;

	void OnEnable ()
	{
		// The most recently enabled controller becomes the shared instance.
		Instance = this;
	}

	// test
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.N))
		{
			ShowPrompt("OneButtonPrompt", "Win 2 classic games today for a reward!", ()=>{ClosePrompt();},
			()=>{
				Application.OpenURL("https://play.google.com/store/apps/details?id=com.brarora.solitaire&hl=en");
        ClosePrompt();
			}
			);
		}
	}

	public UIPromptBehaviour ShowPrompt(string prefabName, string message, UnityEngine.Events.UnityAction closeButtonCallback, params UnityEngine.Events.UnityAction[] callbacks)
	{
  
		GameObject go = CreatePrompt(prefabName);
		// The new prompt replaces the tracked one, so close and destroy act only on the latest
		// prompt.
		currentPrompt = go.GetComponent<UIPromptBehaviour>();
		go.transform.SetParent(transform, false);
		if (currentPrompt == null)
		{
			Debug.LogError("There're no UIPromptBehaviour on the prefab: " + prefabName);
			return null;
		}

		currentPrompt.Init(message, closeButtonCallback, callbacks);
		return currentPrompt;
  }

  public void ClosePrompt()
  {
    if (currentPrompt == null)
    {
      return;
    }
    // Removing before adding keeps a single subscription when ClosePrompt is called more than
    // once.
    currentPrompt.OnFinishedExitAnimtionEvent -= DestroyCurrentPrompt;
    currentPrompt.OnFinishedExitAnimtionEvent += DestroyCurrentPrompt;
    currentPrompt.PlayExitAnimation();
  }

  public void DestroyCurrentPrompt()
  {
    if (currentPrompt == null || currentPrompt.gameObject == null)
    {
      Debug.Log("can't destroy gameobject");
      return;
    }
    Destroy(currentPrompt.gameObject);
    // Clearing the reference makes later close or destroy calls return early.
    currentPrompt = null;
  }

  private GameObject CreatePrompt(string prefabName)
  {
    // Joins the folder and the name, for example PromptPrefabs and OneButtonPrompt, into a
    // Resources path.
    string path = System.IO.Path.Combine(PROMPT_FOLDER, prefabName);
    GameObject prefab = Instantiate(Resources.Load(path)) as GameObject;
    prefab.transform.SetParent(transform,false);
    return prefab;
  }

  

}

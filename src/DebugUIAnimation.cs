using UnityEngine;

public class DebugUIAnimation : MonoBehaviour {

    public KeyCode keyChangeUIState;
    public UIState stateToChange;
    // Update is called once per frame
    void Update () {
		// Each press of keyChangeUIState switches the UI directly to stateToChange.
		if(Input.GetKeyDown(keyChangeUIState))
        {
            UIManager.Instance.ChangeState(stateToChange);
        }
	}
}

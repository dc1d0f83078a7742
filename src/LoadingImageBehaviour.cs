/*
 * On start, restores the saved game mode when a save exists and picks the loading animation: 0
 * with saved data, 1 without.
 */
using UnityEngine;
using CardGameFramework;

public class LoadingImageBehaviour : MonoBehaviour {

    void Start()
    {
        if (PlayerStateController.HasSavedData == true)
        {
            GameModeManager.currentGameMode = PlayerStateController.GetSaveGameMode();
        }
        GetComponent<Animator>().SetInteger(AnimationHashID.HasSaveData, PlayerStateController.HasSavedData == true ? 0 : 1);
        // Edits the shared static list, so later entries into LOADING no longer load this image.
        UIManager.Instance.RemoveUIPrefabInUIState(UIState.LOADING, "LoadingImage");
    }
}

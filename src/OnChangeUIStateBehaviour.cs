/*
 * Reacts to UI state changes while enabled, subscribing in OnEnable and unsubscribing in
 * OnDisable. For a state listed in activeGameState it switches the listed objects on; for any
 * other state it switches them off, or destroys them when destroyObject is set. Null entries,
 * including objects destroyed by an earlier change, are skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnChangeUIStateBehaviour : MonoBehaviour
{
    public GameObject[] gameObjects;
    public List<UIState> activeGameState;
    public bool destroyObject;

    public void OnEnable()
    {
        UIManager.OnChangeUIStateEvent += OnChangeState;
    }

    public void OnDisable()
    {
        UIManager.OnChangeUIStateEvent -= OnChangeState;
    }

    private void OnChangeState(UIState newState)
    {
        if (!activeGameState.Contains(newState))
        {
            foreach (GameObject gameObj in gameObjects)
            {
                if (gameObj == null)
                    continue;

                if (destroyObject)
                    Destroy(gameObj);
                else
                {
                    if (!gameObj.activeSelf)
                        return;

                    gameObj.SetActive(false);
                }
            }
        }
        else
        {
            foreach (GameObject gameObj in gameObjects)
            {
                if (gameObj == null)
                    continue;

                if (gameObj.activeSelf)
                    return;

                gameObj.SetActive(true);
            }
        }
    }
}

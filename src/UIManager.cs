/*
 * Shows one UI state at a time by instantiating its listed prefabs under this object's transform
 * and removing elements the new state does not list. Awake loads the state map before Init, and
 * the base Init makes this the Instance and enters LOADING. Subclasses replace both the map and
 * Init. Every change is announced through a static event shared by all managers.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class UIManager : MonoBehaviour {

    public static UIManager Instance;
    private Transform CanvasRoot;
    /// <summary>
    /// NONE is never stored here, so ChangeToPreviousUIState cannot return to an empty screen.
    /// </summary>
    private UIState previousState;
    private UIState currentGameState;
    public UIState currentState
    {
        get
        {
            return currentGameState;
        }
    }
    private List<GameObject> currentUIElements;
    protected Dictionary<UIState, List<string>> m_uiPrefabs;

    public static event Action<UIState> OnChangeUIStateEvent;

    private void Awake()
    {
        CanvasRoot = transform;
        currentUIElements = new List<GameObject>();
        LoadUIPrefabData();
        Init();
    }

    protected virtual void Init()
    {
        Instance = this;
        ChangeState(UIState.LOADING);
    }

    protected virtual void LoadUIPrefabData()
    {
        m_uiPrefabs = PyramidUIPrefabs.m_uiPrefabs;
    }

    public void ChangeToPreviousUIState()
    {
        ChangeState(previousState);
    }

    public void RemoveUIPrefabInUIState(UIState state, string prefabName)
    {
        m_uiPrefabs[state].Remove(prefabName);
    }

    public void ChangeState(UIState newState, Action callback = null)
    {

        // Asking for the current state does nothing: no elements change, the callback is not run
        // and no event fires.
        if (currentGameState == newState) return;
        
        // Walks backwards so RemoveAt does not skip any element. For example, going from HOME to
        // BEST_SCORE keeps DarkBackground, removes Panel-Home Screen and loads Panel-Achievements.
        for (int i = currentUIElements.Count - 1; i >= 0; i--)
        {
            bool destoryUI = false;
            if(m_uiPrefabs[newState] != null)
            {
                destoryUI = m_uiPrefabs[newState].Contains(currentUIElements[i].name);
            }
            if (!destoryUI)
            {
				// Elements with a UIElementBehaviour leave through Exit and are only dropped from
				// the list. All other elements are destroyed at once.
				UIElementBehaviour uiElementBehaviour = currentUIElements [i].GetComponent<UIElementBehaviour> ();
				if (uiElementBehaviour != null) {
					uiElementBehaviour.Exit ();
					currentUIElements.RemoveAt (i);
				} else {
					Destroy (currentUIElements [i]);
					currentUIElements.RemoveAt (i);
				}
            }
        }
        
        if (currentState != UIState.NONE)
            previousState = currentState;
        currentGameState = newState;

        if(newState != UIState.NONE && m_uiPrefabs[currentGameState] != null)
        {

            foreach (var elementName in m_uiPrefabs[currentGameState])
            {
                bool prefabIsLoaded = currentUIElements.Exists((i) => i.name == elementName);
                if (prefabIsLoaded) continue;

                var uiElement = Instantiate(Resources.Load(elementName, typeof(GameObject))) as GameObject;
                // Resets the name to the key so later Contains and Exists checks match it.
                uiElement.name = elementName;
                currentUIElements.Add(uiElement);
                // Only elements with a RectTransform are parented to the canvas, and they keep
                // their local layout.
                if (uiElement.GetComponent<RectTransform>() != null)
                {
                    uiElement.transform.SetParent(CanvasRoot, false);
                }

                UIElementBehaviour uiElementBehaviour = uiElement.GetComponent<UIElementBehaviour>();
                if (uiElementBehaviour != null)
                {
                    uiElementBehaviour.Init(this);
                }
            }
        }
        if (callback != null)
            callback();
        // Fires after the callback, passing the new state.
        if (OnChangeUIStateEvent != null)
        {
            OnChangeUIStateEvent(newState);
        }

    }
}

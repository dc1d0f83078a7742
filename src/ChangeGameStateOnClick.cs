/*
 * Changes the UI state when this object is clicked, through either a Button listener or a pointer
 * click. The state goes to the main UIManager or, when ChangeSettingUI is set, to the settings UI
 * manager.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChangeGameStateOnClick : MonoBehaviour, IPointerClickHandler {

    public UIState newState;
    public bool ChangeSettingUI = false;
    public bool useButtonComponent = false;
    public Button button;
    private static SettingUIManager m_settingUIManager;

    private void Start()
    {
        // If useButtonComponent is set but no button is assigned, neither this listener nor
        // OnPointerClick changes the state.
        if(useButtonComponent && button != null)
        {
            button.onClick.AddListener(ChangeGameState);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {

        if (!useButtonComponent)
        {
            ChangeGameState();

        }
    }

    void ChangeGameState()
    {
        if (!ChangeSettingUI)
        {
            SoundController.Instance.PlaySound(SoundController.Instance.buttonBackSound, 0.1f);
            UIManager.Instance.ChangeState(newState);
        }
        else
        {
            // The settings branch plays no sound. The manager is found once and shared by all
            // instances.
            if (m_settingUIManager == null)
            {

                m_settingUIManager = FindObjectOfType<SettingUIManager>();
            }
            m_settingUIManager.ChangeState(newState);

        }
    }
}

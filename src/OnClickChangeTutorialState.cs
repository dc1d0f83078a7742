/*
 * When this object is clicked, the tutorial UI switches to the state set on this instance. One
 * static field holds the manager for every instance. It is set by registration, or found on the
 * first click if nothing registered.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnClickChangeTutorialState : MonoBehaviour, IPointerClickHandler {

  public UIState newState;

  static TutorialUIManager m_TutorialUIManager;

  public static void RegisterTutorialManager(TutorialUIManager m)
  {
    m_TutorialUIManager = m;
  }

  public void OnPointerClick(PointerEventData eventData)
  {
    if (m_TutorialUIManager == null)
    {
      m_TutorialUIManager = FindObjectOfType<TutorialUIManager>();
    }
    m_TutorialUIManager.ChangeState(newState);
  }
}

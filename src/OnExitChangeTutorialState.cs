/*
 * On leaving an animation state, moves the tutorial UI to the configured state.
 */
using UnityEngine;

/// <summary>
/// Change to specific state of tutorial UI
/// </summary>
public class OnExitChangeTutorialState : StateMachineBehaviour {

	public UIState state;
	static TutorialUIManager m_tutorialUIManager;

	/// <summary>
	/// Registering the manager up front skips the FindObjectOfType search in OnStateExit; all
	/// instances share this static field.
	/// </summary>
	public static void RegisterTutorialUIManager(TutorialUIManager m)
	{
		m_tutorialUIManager = m;
	}

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		if(m_tutorialUIManager == null)
			m_tutorialUIManager = FindObjectOfType<TutorialUIManager>();
		
		m_tutorialUIManager.ChangeState(state, null);
	}


}

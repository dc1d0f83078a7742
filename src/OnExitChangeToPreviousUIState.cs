/*
 * On leaving an animation state, returns the game UI to the state that SettingUIManager recorded
 * before settings opened, finding that manager once and caching it statically.
 */
using UnityEngine;


/// <summary>
/// Change to previous UI state.
/// </summary>
public class OnExitChangeToPreviousUIState : StateMachineBehaviour {

	static SettingUIManager m_settingUIManager;
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		if(m_settingUIManager == null)
			m_settingUIManager = FindObjectOfType<SettingUIManager>();

		UIManager.Instance.ChangeState(m_settingUIManager.UIStateBeforeSetting, null);
	}

}

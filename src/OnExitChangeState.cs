/*
 * Moves a UI state machine on when an animation state ends. The new path hands off to the object's
 * UIPanel. Otherwise the configured state goes to the game UIManager, or to the SettingUIManager
 * when ChangeSettingUIState is set.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class OnExitChangeState : StateMachineBehaviour {

	public bool ChangeSettingUIState;
	public bool UseNewImplementation;
	public UIState state;
	static SettingUIManager m_settingUIManager;

	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) 
	{
		if (UseNewImplementation) {

			UIPanel panel = animator.GetComponent<UIPanel>();
			if (panel != null) {
				panel.ChaneUIState();
			} else {
				Debug.LogError("Missing UIPanel script on " + animator.gameObject.name);
			}

			return;
		}

		//Game UI state manager
		if(!ChangeSettingUIState)
		{
			if(state == UIState.SHOW_AD_BEFORE_GAME_SCREEN)
			{
				// When no ad is to be shown, the ad screen is skipped and the game state is
				// entered directly.
				if(AdController.ShowAd)
				{
					UIManager.Instance.ChangeState(UIState.SHOW_AD_BEFORE_GAME_SCREEN, null);
				}
				else
				{
					UIManager.Instance.ChangeState(UIState.GAME, null);
				}

			}
			else
			{
				UIManager.Instance.ChangeState(state, null);
			}

		}

		//Setting UI state manager
		else
		{
			// The found manager is cached in a static field that all instances of this behaviour
			// share.
			if(m_settingUIManager == null)
				m_settingUIManager = FindObjectOfType<SettingUIManager>();
			
			m_settingUIManager.ChangeState(state, null);
		}


	}
}

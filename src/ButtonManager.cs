/*
 * Handles the menu buttons. Each handler plays a click sound and then usually fires a trigger on
 * the Animator of this GameObject. Some handlers also set shared static state, such as the game
 * mode or the state the settings screen returns to. The settings UI manager is held in a static
 * field and shared by all instances.
 */
using UnityEngine;
using CardGameFramework;
using VoxelBusters.NativePlugins;

public class ButtonManager : MonoBehaviour
{
    /// <summary>
    /// Static, so the first enabled instance looks it up and every later instance reuses it. While
    /// it is still null, each enable searches again.
    /// </summary>
    private static SettingUIManager m_settingUIManager;

    private void OnEnable()
    {
        if(m_settingUIManager == null)
        {
            m_settingUIManager = FindObjectOfType<SettingUIManager>();
        }
    }

    public void OnClickGoToSettings()
    {
        SoundController.Instance.PlaySound(SoundController.Instance.buttonForwardSound, 0.1f);
        // Only HOME and HOME_OVERLAY are recorded. From any other state, the value left by an
        // earlier call is kept.
        if(UIManager.Instance.currentState == UIState.HOME)
        {
            m_settingUIManager.UIStateBeforeSetting = UIState.HOME;
        }
        else if(UIManager.Instance.currentState == UIState.HOME_OVERLAY)
        {
            m_settingUIManager.UIStateBeforeSetting = UIState.HOME_OVERLAY;
        }
        GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerGameSetting);
    }

	public void OnClickBestScore()
	{
        SoundController.Instance.PlaySound(SoundController.Instance.buttonForwardSound, 0.1f);
        // With no connection, the prompt animation plays instead of the best-score screen.
        if(AdController.hasInternet == false)
        {
            GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerGameScreenPrompt);
        }
        else
        {
            GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerBestScore);
        }
	}

    public void OnClickExit()
    {
        Debug.Log("call on click exit");
        SoundController.Instance.PlaySound(SoundController.Instance.buttonBackSound, 0.1f);

    }

    public void OnClickExitOverlayMenu()
    {
        SoundController.Instance.PlaySound(SoundController.Instance.buttonBackSound, 0.1f);
        GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerExitSubMenu);

    }

    /// <summary>
    /// overlayMenu is the name of an Animator bool parameter, and it is set to true.
    /// </summary>
    public void OnClickOpenOverlayMenu(string overlayMenu)
    {
        SoundController.Instance.PlaySound(SoundController.Instance.buttonForwardSound, 0.1f);
        GetComponent<Animator>().SetBool(overlayMenu, true);
    }

    public void OnClickStrategyMode()
    {
        SoundController.Instance.PlayDrawOneCardSound(0.2f);
        PlaySoundOnSelectingGameMode();
        GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerStrategyMode);
        // The mode is static and read elsewhere. For example, OutOfMovePanelBehaviour checks it on
        // enable to decide whether to watch for running out of moves.
        GameModeManager.currentGameMode = GameModeManager.GameMode.Strategy;
    }

    public void OnClickClassicMode()
    {
        SoundController.Instance.PlaySound(SoundController.Instance.buttonForwardSound, 0.1f);
        PlaySoundOnSelectingGameMode();

        GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerClassicMode);
        GameModeManager.currentGameMode = GameModeManager.GameMode.Classic;
    }

    public void OnClickReturnHome()
    {
        SoundController.Instance.PlaySound(SoundController.Instance.buttonBackSound, 0.1f);
        GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerGameExit);
    }

    public void OnClickRestartGame()
    {
        SoundController.Instance.PlaySound(SoundController.Instance.buttonBackSound, 0.1f);

        GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerGameRestart);

        // If there is no CardGamelogic in the scene, only the animation runs. If there is one, the
        // game is reset before new cards are dealt.
        var g = FindObjectOfType<CardGamelogic>();
        if (g != null)
        {
            g.RestartGame();
            g.DealCards();
        }
    }

    public void PlaySoundOnSelectingGameMode()
    {
        SoundController.Instance.PlaySoundWithDelay(SoundController.Instance.mainSource, SoundController.Instance.soundOnSelectingGameMode, 0.0f, 0.1f);
    }

	/// <summary>
	/// Fires the same trigger that OnClickBestScore uses when there is no connection.
	/// </summary>
	public void TurnOffGameScreenPrompt()
	{
		GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerGameScreenPrompt);
	}

    public void OnClickTutorialButton()
    {
		SoundController.Instance.PlaySound(SoundController.Instance.buttonForwardSound, 0.1f);
		GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerGameTutorial);
	}

    public void OpenTermServiceLink()
    {
		SoundController.Instance.PlaySound(SoundController.Instance.buttonForwardSound, 0.1f);
		Application.OpenURL("http://www.cardgamestudio.example/terms-of-service/");
    }

    /// <summary>
    /// Unlike the other handlers, this plays no sound. It asks the billing binding to restore
    /// earlier purchases.
    /// </summary>
    public void OnRestoreIAPButtonPress()
    {
        Debug.Log("Attemp restore IAP purchases");
        NPBinding.Billing.RestorePurchases();
	}
}

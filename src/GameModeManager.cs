/*
 * Turns the gameplay controller objects on and off as the UI state changes, choosing one by the
 * static currentGameMode. Entering GAME shows the controller for the current mode, except that
 * tutorial mode is first restarted, hidden and switched to classic. HOME restarts and hides
 * whichever controller is current. GAME_TUTORIAL switches to tutorial mode and shows its
 * controller.
 */
using UnityEngine;

public class GameModeManager : MonoBehaviour
{

  public GameObject StrategyGameplayController;
  public GameObject ClassicGameplayController;
  public GameObject TutorialGameplayController;

  public enum GameMode
  {
    Strategy,
    Classic,
    Tutorial
  }

  /// <summary>
  /// Static and never set before this point, so it starts as Strategy, the enum's first value.
  /// </summary>
  public static GameMode currentGameMode;
  
  GameObject currentController;

	void Start ()
  {
    UIManager.OnChangeUIStateEvent += DetermineGameMode;
	}

  private void DetermineGameMode (UIState _state)
  {
    if (_state == UIState.GAME)
    {
      // Leaving the tutorial for a game resets the tutorial board and moves on to classic mode.
      if (currentGameMode == GameMode.Tutorial)
      {
        currentController.GetComponent<CardGameFramework.CardGamelogic>().RestartGame();
        currentController.SetActive(false);
        currentGameMode = GameMode.Classic;
        currentController = ClassicGameplayController; 
        currentController.SetActive(true);
      }
      else if (currentGameMode == GameMode.Classic)
      {
        currentController = ClassicGameplayController; 
        currentController.SetActive(true);
      }
      else if (currentGameMode == GameMode.Strategy)
      {
        currentController = StrategyGameplayController; 
        currentController.SetActive(true);
      }
    }
    else if (_state == UIState.HOME)
    {
      // Null until a game state has been entered, so reaching HOME first does nothing.
      if (currentController != null)
      {
        currentController.GetComponent<CardGameFramework.CardGamelogic>().RestartGame();
        currentController.SetActive(false);
      }
    }
    else if (_state == UIState.GAME_TUTORIAL)
    {
       currentGameMode = GameMode.Tutorial;
       currentController = TutorialGameplayController; 
       currentController.SetActive(true);
    }
  }
  
}

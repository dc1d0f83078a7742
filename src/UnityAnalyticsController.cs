/*
 * Sends Unity Analytics custom events about sessions and games. Awake records the session start
 * and subscribes to UI state, undo and hint events; Start sends a login event with platform and
 * device details. Undo and hint presses are counted, then reported and reset each time a game is
 * won or lost; win, loss and played counts keep growing for the component's lifetime. Pausing
 * reports the time since the session start, and resuming restarts that clock.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class UnityAnalyticsController : MonoBehaviour {

    float StartTime;
    float StartGameTime;
    int UndoCalls;
    int HintCalls;

    int GameWin;
    int GameLose;
    int GamePlayed;

    void Awake()
    {
        StartTime = Time.time;
        // These handlers are subscribed in Awake and removed in OnDestroy.
        UIManager.OnChangeUIStateEvent += UIManager_OnChangeUIStateEvent;
        UndoController.OnPressUndoEvent += UndoController_OnPressUndoEvent;
        HintController.OnHintButtonPress += HintController_OnHintButtonPress;
    }

    void OnDestroy()
    {
        UIManager.OnChangeUIStateEvent -= UIManager_OnChangeUIStateEvent;
        UndoController.OnPressUndoEvent -= UndoController_OnPressUndoEvent;
        HintController.OnHintButtonPress -= HintController_OnHintButtonPress;
    }

    void Start()
    {
        TrackDevice();
    }

    private void TrackDevice()
    {
        // Any platform other than Android, including the editor, is reported as "iOS".
        string platform = Application.platform == RuntimePlatform.Android ? "Android" : "iOS";
        string device = CardGameLayout.IsTablet ? "Tablet" : "Phone";
        Analytics.CustomEvent("GameLogin", new Dictionary<string, object>
        {
            { "login", true },
            { "platform", platform },
            { "deviceType", device },
            { "deviceModel", SystemInfo.deviceModel },
            { "deviceID", string.Empty },
            { "deviceLanguage", Application.systemLanguage.ToString() }
        });
    }



    private void HintController_OnHintButtonPress()
    {
        HintCalls += 1;
    }

    private void UndoController_OnPressUndoEvent(CardGameFramework.CardMove obj)
    {
        UndoCalls += 1;
    }

    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            // Seconds from Awake or the last resume until this pause, since resuming resets
            // StartTime.
            float awayTime = Time.time - StartTime;
            Analytics.CustomEvent("Game_Open", new Dictionary<string, object>
            {
                {"Time", awayTime }
            });
        }
        else
        {
            StartTime = Time.time;
        }
    }

    void UIManager_OnChangeUIStateEvent(UIState newState)
    {
        // A state matches at most one of these checks; win and lose each raise their own total and
        // then send the finish event.
        if(newState == UIState.GAME_WIN)
        {
            GameWin += 1;
            TrackNumberGameWin();
            TrackGameFinishedEvent();
        }
        if(newState == UIState.GAME_LOSE)
        {
            GameLose += 1;
            TrackNumberGameLose();
            TrackGameFinishedEvent();
        }
        if(newState == UIState.GAME)
        {
            GamePlayed += 1;
            // Each entry into GAME counts another played game and restarts the clock that
            // GameFinish reports.
            StartGameTime = Time.time;
            TrackNumberGamePlayed();
            TrackGameStartEvent();
        }
    }

    void TrackGameFinishedEvent()
    {
        float gamePlayTime = Time.time - StartGameTime;
        Analytics.CustomEvent("GameFinish", new Dictionary<string, object>
        {
            { "gameFinish", true},
            { "Score", StatTrackingManager.PlayerScore },
            { "Moves", StatTrackingManager.PlayerMoves },
            { "GameTimer", StatTrackingManager.GameTimer },
            { "ModePlayed", GameModeManager.currentGameMode.ToString() },
            { "GameFinishedTime", gamePlayTime }
        });

        // Hint and undo counts are sent and reset after each finished game, so they cover presses
        // since the previous win or loss.
        TrackNumberHintCalls();
        TrackNumberUndoCalls();
    }

    void TrackGameStartEvent()
    {
        Analytics.CustomEvent("GameStart", new Dictionary<string, object>
        {
            { "gameStart", true},
            { "Score", StatTrackingManager.PlayerScore },
            { "Moves", StatTrackingManager.PlayerMoves },
            { "GameTimer", StatTrackingManager.GameTimer },
            { "ModePlayed", GameModeManager.currentGameMode.ToString() }
        });
    }

    void TrackNumberUndoCalls()
    {
        Analytics.CustomEvent("Undo_Calls", new Dictionary<string, object>
        {
            { "Count", UndoCalls },
        });
        UndoCalls = 0;
    }

    void TrackNumberHintCalls()
    {
        Analytics.CustomEvent("Hint_Calls", new Dictionary<string, object>
        {
            { "Count", HintCalls },
        });
        HintCalls = 0;
    }

    void TrackNumberGamePlayed()
    {
        Analytics.CustomEvent("Game_Played", new Dictionary<string, object>
        {
            { "Count", GamePlayed },
        });
    }

    void TrackNumberGameWin()
    {
        Analytics.CustomEvent("Game_Win", new Dictionary<string, object>
        {
            { "Count", GameWin},
        });
    }

    void TrackNumberGameLose()
    {
        Analytics.CustomEvent("Game_Lose", new Dictionary<string, object>
        {
            { "Count", GameLose},
        });
    }
}

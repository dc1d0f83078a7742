/*
 * Keeps a round's score, move count, timer and combo state in static fields, driven by card-game,
 * hint, undo and UI events. The property setters raise the change events that displays listen to,
 * so writes should go through the properties. Dealing starts a one-second timer coroutine and can
 * restore saved stats. Reaching a win or lose state stops the timer and, outside the rating state,
 * reports the score, moves and time to the leaderboards. Returning home sets the stats back to
 * zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CardGameFramework;

public class StatTrackingManager : MonoBehaviour
{
  private bool trackTime = false;
  private const int BonusForCombo = 5;
  private const int PointForEachMove = 10;
  public const int BonusFromTimer = 300; //sec
  public const int BonusFromMoves = 100;
  private const int PenaltyFromUsingUndoOrHint = 1;
  public static StatTrackingManager Instance;
  private static float gameTimer;
  private static int playerScore;
  private static int playerMoves;
  public static int NumberOfCombo = 0;
  /// <summary>
  /// Holds the points added for each card moved to the pile, in order, so that undo can take back
  /// exactly the last amount.
  /// </summary>
  public static List<int> PreviousMovePoints = new List<int>();
  public static int numberOfDrawCard = 0;

  public static Action<int> OnScoresChanged;
  public static Action<int> OnMovesChanged;
  public static Action<float> OnGameTimerChanged;

  private int initSize;

  #region GetterSetter
  public static float GameTimer
  {
    get { return gameTimer; }
    set
    {
      gameTimer = value;
      if (OnGameTimerChanged != null)
      {
        OnGameTimerChanged(gameTimer);
      }
    }
  }

  public static int PlayerScore
  {
    get { return playerScore; }
    set
    {
      // Negative values are clamped to zero, so a hint or undo at a score of 0 leaves the score at
      // 0 and the event reports 0.
      playerScore = (value < 0) ? 0 : value;
      if (OnScoresChanged != null)
      {
        OnScoresChanged(playerScore);
      }
    }
  }

  public static int PlayerMoves
  {
    get { return playerMoves; }
    set
    {
      playerMoves = value;
      if (OnMovesChanged != null)
      {
        OnMovesChanged(playerMoves);
      }
    }
  }
  #endregion

  void Awake()
  {
    Instance = this;
  }

  void OnEnable()
  {
    // A draw counts as a move through AddPlayerMove. It also feeds the combo logic through the
    // second DrawCardEvent handler below.
    CardGamelogic.ValidMoveEvent += AddPlayerMove;
    CardGamelogic.DrawCardEvent += AddPlayerMove;
    CardGamelogic.RestartGameEvent += CardGamelogic_RestartGameEvent;
    CardGamelogic.FinishDealCardsEvent += CardGamelogic_FinishDealCardsEvent;
    CardGamelogic.CardMovedToPileEvent += CardGamelogic_CardMovedToPileEvent;
    CardGamelogic.InValidMoveEvent += CardGamelogic_InValidMoveEvent;
    CardGamelogic.DrawCardEvent += CardGamelogic_DrawCardEvent;
    HintController.OnHintButtonPress += HandleHintEvent;
    UndoController.OnPressUndoEvent += HandleUndoEvent;
    UIManager.OnChangeUIStateEvent += UIManager_OnChangeUIStateEvent;
  }

  void CardGamelogic_DrawCardEvent(CardGamelogic obj)
  {
    Debug.Log("handle draw card event");
    numberOfDrawCard++;
    // Two draws in a row with no card moved to the pile break the combo. Moving a card to the pile
    // resets this counter.
    if (numberOfDrawCard == 2)
    {
      numberOfDrawCard = 0;
      NumberOfCombo = 0;
    }
  }

  void CardGamelogic_InValidMoveEvent(CardGamelogic obj)
  {
    Debug.Log("Handle invalid move event");
    NumberOfCombo = 0;
  }

  void CardGamelogic_CardMovedToPileEvent(CardGamelogic obj)
  {
    Debug.Log("Handle Card Move to Pile event");
    // The score is added before the combo grows, so a streak scores 10, then 15, then 20, and so
    // on.
    AddScore(null);
    NumberOfCombo++;
    numberOfDrawCard = 0;
  }

  void UIManager_OnChangeUIStateEvent(UIState newState)
  {
    // These branches test the UI's current state, not the newState argument.
    if (UIManager.Instance.currentState == UIState.HOME)
    {
      GameTimer = 0;
      PlayerScore = 0;
      PlayerMoves = 0;
    }
    else if (UIManager.Instance.currentState == UIState.GAME_WIN || UIManager.Instance.currentState == UIState.GAME_LOSE || UIManager.Instance.currentState == UIState.GAME_RATING)
    {
      trackTime = false;
      StopCoroutine("StartTimer");
      // The rating prompt comes before GAME_WIN, which saves the stats.
      if (UIManager.Instance.currentState != UIState.GAME_RATING)
        SavePlayerStats();
    }
  }

  void OnDisable()
  {
    CardGamelogic.ValidMoveEvent -= AddPlayerMove;
    CardGamelogic.DrawCardEvent -= AddPlayerMove;
    CardGamelogic.RestartGameEvent -= CardGamelogic_RestartGameEvent;
    CardGamelogic.FinishDealCardsEvent -= CardGamelogic_FinishDealCardsEvent;
    CardGamelogic.CardMovedToPileEvent -= CardGamelogic_CardMovedToPileEvent;
    CardGamelogic.InValidMoveEvent -= CardGamelogic_InValidMoveEvent;
    CardGamelogic.DrawCardEvent -= CardGamelogic_DrawCardEvent;
    HintController.OnHintButtonPress -= HandleHintEvent;
    UndoController.OnPressUndoEvent -= HandleUndoEvent;
    UIManager.OnChangeUIStateEvent -= UIManager_OnChangeUIStateEvent;
  }

  void CardGamelogic_FinishDealCardsEvent(CardGamelogic obj)
  {
    // Saved data restores the whole round state, including the combo and the points list that undo
    // uses.
    if (PlayerStateController.HasSavedData)
    {
      PlayerScore = PlayerStateController.m_CardGameData.ScoreCount;
      PlayerMoves = PlayerStateController.m_CardGameData.MovesCount;
      GameTimer = PlayerStateController.m_CardGameData.GameTimer;
      NumberOfCombo = PlayerStateController.m_CardGameData.NumberOfCombo;
      numberOfDrawCard = PlayerStateController.m_CardGameData.NumberOfDrawCard;
      PreviousMovePoints = PlayerStateController.m_CardGameData.PreviousMovePoints;
    }
    // One timer only: one left waiting from the last deal would count each second twice.
    StopCoroutine("StartTimer");
    StartCoroutine("StartTimer");
  }

  void CardGamelogic_RestartGameEvent(CardGamelogic obj)
  {
    ResetStats();
  }

  void HandleHintEvent()
  {
    Debug.Log("Handle Hint Event");
    // A hint costs one point, breaks the combo and counts as a move.
    PlayerScore--;
    NumberOfCombo = 0;
    AddPlayerMove(null);
  }

  void HandleUndoEvent(CardMove undoMove)
  {
    Debug.Log("Handle Undo Event");
    NumberOfCombo = 0;
    AddPlayerMove(null);
    PlayerScore--;
    // Only an undone pyramid move takes back its pile points, on top of the one-point penalty. For
    // example, undoing a 20-point move from a score of 50 leaves 29.
    if(undoMove is ValidPyramidCardMove)
    {
      this.RemoveScore();
    }
  }

  #region Timer
  public IEnumerator StartTimer()
  {
    trackTime = true;
    while (trackTime)
    {
      yield return new WaitForSeconds(1);
      // ResetStats only clears the flag. The coroutine therefore ends at its next check and does
      // not add one more second.
      if (!trackTime)
        break;
      GameTimer++;
    }
  }
  #endregion

  #region AddScore
  /// <summary>
  /// Add points for a card moved to the pile, with a bonus for each combo in a row.
  /// </summary>
  /// <param name="cgl"></param>
  public void AddScore(CardGamelogic cgl)
  {
    // A null list is replaced so that the points can still be recorded.
    if (PreviousMovePoints == null)
    {
      PreviousMovePoints = new List<int>();
    }
    // With NumberOfCombo at 2, this move is worth 10 + 2 * 5 = 20.
    int moveScore = PointForEachMove + NumberOfCombo * BonusForCombo;

    PreviousMovePoints.Add(moveScore);

    PlayerScore += moveScore;
  }

  /// <summary>
  /// Undo Button Handles
  /// </summary>
  public void RemoveScore()
  {
    if (PreviousMovePoints == null || PreviousMovePoints.Count == 0)
    {
      Debug.Log("No points been added");
      return;
    }
    // Removes the most recent entry, so repeated undos take back moves in reverse order.
    int lastMovePoint = PreviousMovePoints[PreviousMovePoints.Count - 1];
    PreviousMovePoints.RemoveAt(PreviousMovePoints.Count - 1);
    PlayerScore -= lastMovePoint;
  }
  #endregion

  #region AddPlayerMove
  public void AddPlayerMove(CardGamelogic cgl)
  {
    PlayerMoves++;
  }

  #endregion

  #region ResetStats
  public void ResetStats()
  {
    // Clearing trackTime ends a running timer coroutine at its next tick.
    trackTime = false;
    PlayerMoves = 0;
    PlayerScore = 0;
    GameTimer = 0;
    NumberOfCombo = 0;
    numberOfDrawCard = 0;
    PreviousMovePoints = new List<int>();
  }
  #endregion

  public static void SavePlayerStats()
  {
    // Tutorial rounds are never reported.
    if (GameModeManager.currentGameMode == GameModeManager.GameMode.Tutorial)
    {
      return;
    }

    // For example, a score of 180 with 60 moves in 125 seconds gives 180 + 175 + 40 = 395.
    int totalScore = PlayerScore + GetBonusFromTimer() + GetBonusFromMoves();
    int scaleFactor = 1;
    scaleFactor = 1000;
    if (GameModeManager.currentGameMode == GameModeManager.GameMode.Classic)
    {
            GameServicesManager.SetLeaderBoardValue("ClassicBestScore", totalScore);
            GameServicesManager.SetLeaderBoardValue("ClassicBestMoves", PlayerMoves);
            // The time is cut to whole seconds before scaling, so 125.7 becomes 125000.
            GameServicesManager.SetLeaderBoardValue("ClassicBestTime", (int)GameTimer * scaleFactor);
    }
    else
    {
            GameServicesManager.SetLeaderBoardValue("StrategyBestScore", totalScore);
            GameServicesManager.SetLeaderBoardValue("StrategyBestMoves", PlayerMoves);
            GameServicesManager.SetLeaderBoardValue("StrategyBestTime", (int)GameTimer * scaleFactor);
        }
    }

  public static int GetBonusFromMoves()
  {
    // Gives one bonus point for each move under 100, never below zero. 60 moves give 40 and 120
    // moves give 0.
    return Mathf.Max(BonusFromMoves - PlayerMoves, 0);
  }

  public static int GetBonusFromTimer()
  {
    // The time bonus is 300 minus the elapsed whole seconds, never below zero.
    int bonus = Mathf.Max(BonusFromTimer - (int)GameTimer, 0);
    return bonus;
  }
}

/*
 * Shows the live score, moves and timer by listening to the tracker's change events while enabled.
 * OnEnable also writes the current values, because the events fire only when a value changes.
 */
using UnityEngine;
using TMPro;

public class StatUI : MonoBehaviour
{
  public TextMeshProUGUI score;
  public TextMeshProUGUI moves;
  public TextMeshProUGUI time;

  void OnEnable()
  {
    StatTrackingManager.OnGameTimerChanged += UpdateTimeUI;
    StatTrackingManager.OnMovesChanged += UpdateMovesUI;
    StatTrackingManager.OnScoresChanged += UpdateScoreUI;
    score.text = StatTrackingManager.PlayerScore.ToString();
    moves.text = StatTrackingManager.PlayerMoves.ToString();
    time.text = ConvertToTimeUI(StatTrackingManager.GameTimer);
  }

  void OnDisable()
  {
    StatTrackingManager.OnGameTimerChanged -= UpdateTimeUI;
    StatTrackingManager.OnMovesChanged -= UpdateMovesUI;
    StatTrackingManager.OnScoresChanged -= UpdateScoreUI;
  }

  void UpdateScoreUI(int value)
  {
    score.text = value.ToString();
  }

  void UpdateMovesUI(int value)
  {
    moves.text = value.ToString();
  }

  void UpdateTimeUI(float value)
  {
    time.text = ConvertToTimeUI(value);
  }

  public static string ConvertToTimeUI(float inputTime)
  {
    // Minutes are not capped at 59. 125 seconds gives 02:05 and 3725 gives 62:05.
    string minutes = Mathf.Floor(inputTime / 60).ToString("00");
    string seconds = Mathf.Floor(inputTime % 60).ToString("00");
    return minutes + ":" + seconds;
  }
}

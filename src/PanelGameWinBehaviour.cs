/*
 * Fills the win panel from the tracked stats and animates the score counting up. The first count
 * goes to the base score and the second goes on to the score with bonuses. Each count ends by
 * firing the animator's bonus trigger after a pause.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class PanelGameWinBehaviour : MonoBehaviour {

  public Animator animator;

  int points;
  int bonusFromMoves;
  int bonusFromTime;

  public TextMeshProUGUI ScoreUI;
  public TextMeshProUGUI MovesUI;
  public TextMeshProUGUI TimerUI;
  public TextMeshProUGUI BonusFromMoveUI;
  public TextMeshProUGUI BonusFromTimeUI;

  public float increasePointRate = 0.2f;

	void OnEnable () {
	  // The points value carries over between the two counts, so AddBonusPoints continues from the
	  // base score rather than from zero.
	  points = 0;
	  bonusFromMoves = StatTrackingManager.GetBonusFromMoves();
	  bonusFromTime = StatTrackingManager.GetBonusFromTimer();
    BonusFromMoveUI.text = string.Format("+{0}",bonusFromMoves.ToString());
	  BonusFromTimeUI.text = string.Format("+{0}", bonusFromTime.ToString());
    MovesUI.text = StatTrackingManager.PlayerMoves.ToString();
    TimerUI.text = StatUI.ConvertToTimeUI(StatTrackingManager.GameTimer);
	  ScoreUI.text = string.Empty;
	}

  public void ShowPoints()
  {
    StartCoroutine(ShowPointsCoroutine(StatTrackingManager.PlayerScore, 1f));
  }

  public void AddBonusPoints()
  {
    int TotalPoints = StatTrackingManager.PlayerScore + bonusFromMoves + bonusFromTime;
    StartCoroutine(ShowPointsCoroutine(TotalPoints, 1f));
  }

  /// <summary>
  /// Animate counting up score
  /// </summary>
  IEnumerator ShowPointsCoroutine(int TotalPoints,float timeToWaitBeforeNextAnimation=0)
  {
    while (points < TotalPoints)
    {
      // Adds 10 per frame and stops at the target. For a target of 135 the text shows 10, 20, ...
      // 130, then 135. If the points already meet the target, the loop is skipped and only the
      // wait and the trigger run.
      points = Mathf.Min(points + 10, TotalPoints);
      ScoreUI.text = points.ToString();
      yield return null;
    }

    yield return new WaitForSeconds(timeToWaitBeforeNextAnimation);
    animator.SetTrigger(AnimationHashID.TriggerCalculateBonusPoint);
  }
}

/*
 * Plays the score animation by setting the Animator's score trigger each time CardGamelogic
 * reports a card moved to a pile, listening only while the object is enabled.
 */
using TMPro;
using UnityEngine;

public class FlyingScore : MonoBehaviour
{
  public static FlyingScore Instance;

  public TextMeshProUGUI text;
  public Transform ScorePoint;

  Vector3 m_initPos;

  public Animator animator;

  void OnEnable()
  {
    CardGameFramework.CardGamelogic.CardMovedToPileEvent += CardGamelogic_CardMovedToPileEvent;
  }

  void CardGamelogic_CardMovedToPileEvent (CardGameFramework.CardGamelogic obj)
  {
    animator.SetTrigger(AnimationHashID.ScoreTrigger);
  }


  void OnDisable()
  {
    CardGameFramework.CardGamelogic.CardMovedToPileEvent -= CardGamelogic_CardMovedToPileEvent;
  }
}

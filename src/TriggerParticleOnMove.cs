/*
 * Plays the draw-card sound and then emits gold particles at this object every frameRate frames.
 * It stops once the animator is in StateName or the object is disabled; with no animator it emits
 * one burst and stops.
 */
using System.Collections;
using CardGameFramework;
using UnityEngine;

public class TriggerParticleOnMove : MonoBehaviour
{
  public string StateName;
  public Animator animator;

  bool isOn = true;

  public float triggerDistance = 0.2f;
  public bool DisableOnAnimationFinish = true;

  public int frameRate = 3;

  IEnumerator Start ()
  {
    SoundController.Instance.PlayDrawOneCardSound(0.2f);

    int frameCount = 0;
    while (isOn)
    {
      // Because the count resets to 0 and then rises, a frameRate of 3 fires on the fourth frame
      // and then every third frame.
      if (frameCount >= frameRate)
      {
         frameCount = 0;
        CardGameParticles.Instance.ShowGoldParticle(gameObject, triggerDistance, Vector3.zero);
        if (animator == null)
        {
          break;
        }
        else
        {
          if (animator.GetCurrentAnimatorStateInfo(0).IsName(StateName))
          {
            isOn = false;
          }
        }
      }
      frameCount += 1;
      yield return null;
    }

  }

  void OnDisable ()
  {
    // Clearing the flag ends the particle loop at its next check.
    isOn = false;
  }

}

/*
 * Its PlaySound method plays the draw-one-card sound, passing 0.2.
 */
using CardGameFramework;
using UnityEngine;
// animation event receiver
public class TriggerSoundOnMove : MonoBehaviour
{
    

  void PlaySound (){
    SoundController.Instance.PlayDrawOneCardSound(0.2f);
  }
}

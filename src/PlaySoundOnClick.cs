/*
 * On each click, plays the assigned clip through SoundController's shared audio source after
 * delayTime seconds, or logs an error if no clip is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using VoxelBusters.NativePlugins;

public class PlaySoundOnClick : MonoBehaviour, IPointerClickHandler
{
  public AudioClip audioClip;
  public float delayTime;
  public void OnPointerClick(PointerEventData eventData)
  {
    if (audioClip != null)
    {
      SoundController.Instance.PlaySoundWithDelay(SoundController.Instance.audioSource, audioClip, delayTime);
    }
    else
    {
      Debug.LogError("Missing audio clip");
    }
  }
}

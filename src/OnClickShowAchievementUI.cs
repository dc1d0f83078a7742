/*
 * Opens the platform achievements view when this object is clicked, playing a click sound first;
 * GameServicesManager handles sign-in.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnClickShowAchievementUI : MonoBehaviour, IPointerClickHandler
{

	public AudioClip soundOnClick;
	#region IPointerClickHandler implementation
	public void OnPointerClick(PointerEventData eventData)
	{
		SoundController.Instance.PlaySound(soundOnClick, 0.1f);
		GameServicesManager.ShowAchievement();
	}

	#endregion
}

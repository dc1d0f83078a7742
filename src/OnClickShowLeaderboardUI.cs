/*
 * On click, plays a sound and opens the leaderboard whose global ID is the selected enum member's
 * name, so the enum names must match the leaderboard IDs.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OnClickShowLeaderboardUI : MonoBehaviour, IPointerClickHandler
{
	public AudioClip soundOnClick;
	public GameServicesManager.LeaderboardType leaderboardType;
	#region IPointerClickHandler implementation
	public void OnPointerClick(PointerEventData eventData)
	{
		SoundController.Instance.PlaySound(soundOnClick, 0.1f);
		GameServicesManager.ShowLeaderBoard(leaderboardType.ToString());
	}
	#endregion
}

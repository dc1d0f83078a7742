/*
 * On Awake, enables the assigned AudioListener only when GameSettings.SoundOn is true.
 */
using UnityEngine;

public class LoadingSceneBehaviour : MonoBehaviour 
{
	public AudioListener audioListener;

	private void Awake()
	{
		audioListener.enabled = GameSettings.SoundOn;
	}
}

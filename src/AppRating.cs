/*
 * Handles a three-button app rating prompt. Yes stores a rated flag and opens the store page, No
 * stores a declined flag, and Later only resets the win counter. Each button then returns the UI
 * to the GAME_WIN state.
 */
using CardGameFramework;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Retrieve App rating from the user.
/// </summary>
public class AppRating : MonoBehaviour {

	public Button YesButton;
	public Button NoButton;
	public Button LaterButton;
	int gameWinCount = 0;
	static string appRatingKey = "appRating";

	public static bool IsAppRated
	{
		get
		{
			// An absent key reads as 0, so only an unanswered prompt counts as unrated; Yes (1)
			// and No (-1) both count as rated.
			return PlayerPrefs.GetInt(appRatingKey, 0) == 0 ? false : true;
		}
	}
	void OnEnable()
	{
		// Listeners are added on every enable and removed in OnDisable, so they never pile up.
		YesButton.onClick.AddListener(OnPressYesButton);
		NoButton.onClick.AddListener(OnPressNoButton);
		LaterButton.onClick.AddListener(OnPressLaterButton);
	}

	void OnDisable()
	{
		YesButton.onClick.RemoveListener(OnPressYesButton);
		NoButton.onClick.RemoveListener(OnPressNoButton);
		LaterButton.onClick.RemoveListener(OnPressLaterButton);
	}

	private void OnPressYesButton() {
		PlayerPrefs.SetInt(appRatingKey, 1);
		Application.OpenURL(Constants.storeURL);
		UIManager.Instance.ChangeState(UIState.GAME_WIN, null);
	}

	private void OnPressNoButton() {
		PlayerPrefs.SetInt(appRatingKey, -1);
		UIManager.Instance.ChangeState(UIState.GAME_WIN, null);
	}

	private void OnPressLaterButton() {
		// Later writes no preference, so IsAppRated stays false; only the static win counter in
		// CardGamelogic is reset.
		CardGamelogic.gameWinCount = 0;
		UIManager.Instance.ChangeState(UIState.GAME_WIN, null);
	}

}

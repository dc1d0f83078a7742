/*
 * Connects the game to the native game services plugin: it authenticates the local user, loads
 * achievements into a dictionary, and reports achievement progress and leaderboard scores. Start
 * subscribes to UI state changes, hint presses and game restarts. A win state waits one second,
 * raises the stored win count for the current mode and reports progress toward the win-count
 * achievements. Win counts persist in PlayerPrefs and are cached in fields where -1 means not yet
 * read. The static availability flag gates progress reports; score reports and the two view
 * methods do not consult it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

public class GameServicesManager : MonoBehaviour {

	#region Achievements
	public const string Solitaire_Savvy = "Solitaire Savvy";
	public const string Classic_Adept = "Classic Adept";
	public const string Game_Planner = "Game Planner";
	public const string Classic_Master = "Classic Master";
	public const string Grand_Schemer = "Grand Schemer";
	public const string Pyramid_Master = "Pyramid Master";
	public const string Grand_Master = "Grand Master";
	public const string Make_it_seem_easy = "Make it seem easy";
	public const string So_many_possibilities = "So many possibilities";
	public const string No_Luck_Needed = "No Luck Needed";
	#endregion

	#region Leaderboard
	public const string ClassicBestScore = "ClassicBestScore";
	public const string StrategyBestScore = "StrategyBestScore";
	public const string ClassicBestMoves = "ClassicBestMoves";
	public const string StrategyBestMoves = "StrategyBestMoves";
	public const string ClassicBestTime = "ClassicBestTime";
	public const string StrategyBestTime = "StrategyBestTime";
	#endregion
	/// <summary>
	/// Cap on the results fetched, applied to each leaderboard created below.
	/// </summary>
	private int m_maxScoreResults			= 20;


	/// <summary>
	/// The last leaderboard created; each call to CreateLeaderboardWithGlobalID replaces it.
	/// </summary>
	private Leaderboard m_curLeaderboard;

	/// <summary>
	/// -1 marks the cache as not yet loaded, so the first get or set reads the stored PlayerPrefs
	/// value, which defaults to 0.
	/// </summary>
	private int numberOfClassicGameWin = -1;
	private int numberofStrategyGameWin = -1;

	/// <summary>
	/// The setter only raises the count: a lower value is ignored, but the current count is still
	/// written back. With 7 stored, setting 4 keeps 7 and setting 9 stores 9.
	/// </summary>
	private int NumberOfClassicGameWin
	{
		get
		{
			if (numberOfClassicGameWin == -1)
			{
				numberOfClassicGameWin = PlayerPrefs.GetInt("NumberOfClassicGameWin", 0);
			}
			return numberOfClassicGameWin;
		}
		set
		{
			if (numberOfClassicGameWin == -1)
			{
				numberOfClassicGameWin = PlayerPrefs.GetInt("NumberOfClassicGameWin", 0);
			}
				

			if (numberOfClassicGameWin < value)
			{
				numberOfClassicGameWin = value;
				
			}
			PlayerPrefs.SetInt("NumberOfClassicGameWin", numberOfClassicGameWin);
		}
	}

	/// <summary>
	/// Follows the same load-once, only-raise rule as the classic count, under its own PlayerPrefs
	/// key.
	/// </summary>
	private int NumberOfStrategyGameWin
	{
		get
		{
			if (numberofStrategyGameWin == -1)
			{
				numberofStrategyGameWin = PlayerPrefs.GetInt("NumberOfStrategyGameWin", 0);
			}
			return numberofStrategyGameWin;
		}
		set
		{
			if (numberofStrategyGameWin == -1)
			{
				numberofStrategyGameWin = PlayerPrefs.GetInt("NumberOfStrategyGameWin", 0);
				
			}
			if(numberofStrategyGameWin < value)
			{
				numberofStrategyGameWin = value;
			}
			PlayerPrefs.SetInt("NumberOfStrategyGameWin", numberofStrategyGameWin);
		}
		
	}

	/// <summary>
	/// Kept only in memory, so it starts at 0 for each instance. A loss sets it back to 0.
	/// </summary>
	private int NumberOfConsecutiveGameWin;
	/// <summary>
	/// Counts hint presses since the last restart event; reaching exactly 5 reports the hint
	/// achievement.
	/// </summary>
	private int hintCountInOneGame;

	/// <summary>
	/// Member names match the leaderboard ID constants above, so OnClickShowLeaderboardUI can pass
	/// a member's ToString() as the global ID.
	/// </summary>
	public enum LeaderboardType
	{
		ClassicBestScore            = 0,
		StrategyBestScore           = 1,
		ClassicBestMoves            = 2,
		StrategyBestMoves           = 3,
		ClassicBestTime             = 4,
		StrategyBestTime            = 5,
	}
	// Use this for initialization
	void Start ()
    {
		#region Local _achievements
		// The flag turns true as soon as the service exists and drops to false only if
		// authentication fails. Achievements load only for an authenticated user.
		if (NPBinding.GameServices.IsAvailable())
        {
            isAvailable = true;
            Debug.Log("Game service is available");
            if (NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                isAvailable = true;
                LoadAchievements();
            }
            else
            {
                // Authentication is asynchronous, so achievements load inside the callback rather
                // than right after this call.
                NPBinding.GameServices.LocalUser.Authenticate((_success, _error) =>
                {
                    Debug.Log("Local user authentication finished.");
                            Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
                            if (_success)
                    {
                        isAvailable = true;
                        Debug.Log(string.Format("Local user details= {0}.", NPBinding.GameServices.LocalUser));
                        LoadAchievements();
                    }
                    else
                    {
                        isAvailable = false;
                    }
                });

            }
        }
        else
        {
            isAvailable = false;
        }
		#endregion

		// These handlers drive achievements: state changes handle wins and losses, hint presses
		// feed the hint count, and restarts reset that count.
		UIManager.OnChangeUIStateEvent += SetAchievements;

		HintController.OnHintButtonPress += HintController_OnHintButtonPress;
		CardGameFramework.CardGamelogic.RestartGameEvent += CardGamelogic_RestartGameEvent;
	}

	private void CardGamelogic_RestartGameEvent(CardGameFramework.CardGamelogic obj)
	{
		hintCountInOneGame = 0;
	}

	private void HintController_OnHintButtonPress()
	{
		hintCountInOneGame++;
		if (hintCountInOneGame == 5)
		{
			UnlockAchievements(So_many_possibilities);
		}

	}

	private void SetAchievements(UIState newState)
	{
		StartCoroutine(SetAchievementsCoroutine(newState));
	}

	private IEnumerator SetAchievementsCoroutine(UIState newState)
	{
		// Because of the one-second delay, the state handled is the one passed in, even if the UI
		// has moved on since.
		yield return new WaitForSeconds(1);
		if (newState == UIState.GAME_WIN)
		{
			if (GameModeManager.currentGameMode == GameModeManager.GameMode.Classic)
			{
				// The ++ goes through the property. Get loads the cached count and set stores
				// count+1 in PlayerPrefs, so the new total survives a restart.
				NumberOfClassicGameWin++;
				UnlockAchievements(Classic_Adept);
				// The count-based achievements receive the total wins as completed steps, which
				// ReportProgressWithGlobalID turns into a percentage. The one-step achievement
				// above uses the default of 1.
				UnlockAchievements(Classic_Master,NumberOfClassicGameWin);
				UnlockAchievements(Pyramid_Master, NumberOfClassicGameWin);
			}
			else if (GameModeManager.currentGameMode == GameModeManager.GameMode.Strategy)
			{
				NumberOfStrategyGameWin++;
				UnlockAchievements(Game_Planner);
				UnlockAchievements(Grand_Schemer, NumberOfStrategyGameWin);
				UnlockAchievements(Grand_Master, NumberOfStrategyGameWin);
			}
			// Counts wins in any mode. Only the third consecutive win reports the streak
			// achievement, because the test is for exactly 3.
			NumberOfConsecutiveGameWin++;
			if (NumberOfConsecutiveGameWin == 3)
			{
				UnlockAchievements(No_Luck_Needed);
			}
			// Any win with the game timer below 90 reports Make_it_seem_easy.
			if(StatTrackingManager.GameTimer < 90)
			{
				UnlockAchievements(Make_it_seem_easy);
			}
		}
		else if(newState == UIState.GAME_WIN_TUTORIAL)
		{
			Debug.Log("Set unlock tutorial complete");
			UnlockAchievements(Solitaire_Savvy);
		}
		else if(newState == UIState.GAME_LOSE)
		{
			// Only a loss breaks the streak; other states leave it unchanged.
			NumberOfConsecutiveGameWin = 0;
		}
	}

	/// <summary>
	/// Skips the report only when the achievement is loaded and already completed. An ID not yet in
	/// the dictionary, for example before loading finishes, is still reported.
	/// </summary>
	private void UnlockAchievements(string globalID, int numberOfIncrement = 1)
	{
		if(m_achievements.ContainsKey(globalID) && m_achievements[globalID].Completed)
		{
			Debug.Log(globalID + "Achievement already completed");
			return;
		}
		ReportProgressWithGlobalID(globalID, numberOfIncrement);
	}

	#region Local _achievements
	/// <summary>
	/// Filled by LoadAchievements and keyed by global identifier; UnlockAchievements reads it to
	/// skip completed achievements.
	/// </summary>
	private Dictionary<string, Achievement> m_achievements = new Dictionary<string, Achievement>();

    void LoadAchievements()
    {
        NPBinding.GameServices.LoadAchievements((Achievement[] _achievements, string _error) =>{
            Debug.Log("Request to load achievements finished.");
            Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
            if (_achievements != null)
            {
                int _achievementCount = _achievements.Length;
                Debug.Log(string.Format("Total loaded achievements= {0}.", _achievementCount));
                for (int _iter = 0; _iter < _achievementCount; _iter++)
                {
                    Debug.Log(string.Format("[Index {0}]: {1}", _iter, _achievements[_iter]));
                    m_achievements.Add(_achievements[_iter].GlobalIdentifier, _achievements[_iter]);
					// The server-side percentage restores the local win counts: 50 percent of a
					// 10-step achievement gives 5 wins. Because the setter only raises, a higher
					// local count is kept.
					if(_achievements[_iter].GlobalIdentifier == Grand_Master)
					{
						NumberOfStrategyGameWin = (int)(_achievements[_iter].PercentageCompleted / 100 
							* NPBinding.GameServices.GetNoOfStepsForCompletingAchievement(Grand_Master));
						Debug.Log("Number of strategy win before: " + NumberOfStrategyGameWin);
					}
					else if (_achievements[_iter].GlobalIdentifier == Pyramid_Master)
					{
						NumberOfClassicGameWin =  (int)(_achievements[_iter].PercentageCompleted / 100
							* NPBinding.GameServices.GetNoOfStepsForCompletingAchievement(Pyramid_Master));

						Debug.Log("Number of classic win before: " + NumberOfClassicGameWin);
					}
				}
            }
        });
    }

    /// <summary>
    /// Does nothing until Start has marked the service available.
    /// </summary>
    static void ReportProgressWithGlobalID(string _achievementGID, int noOfCompletedSteps)
    {
        // Check if service is available
        if (!isAvailable)
        {
            return;
        }

        // Updating achievement progress
		int _noOfSteps = NPBinding.GameServices.GetNoOfStepsForCompletingAchievement(_achievementGID);
        // Both operands are cast to double, so 3 steps of 10 reports 30 rather than the 0 that
        // integer division would give.
        double _progress = (double) noOfCompletedSteps / (double)_noOfSteps * 100;
        NPBinding.GameServices.ReportProgressWithGlobalID(_achievementGID, _progress, (_status, _error) => {
            if (_status)
            {
                Debug.Log(string.Format("Request to report progress of achievement with GID= {0} finished successfully.", _achievementGID));
                Debug.Log(string.Format("Percentage completed= {0}.", _progress));
            }
            else
            {
                Debug.Log(string.Format("Request to report progress of achievement with GID= {0} failed.", _achievementGID));
                Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
            }
        });
    }
    #endregion

    #region Local _leaderboard
    /// <summary>
    /// Creates a leaderboard capped at m_maxScoreResults results and keeps it in m_curLeaderboard.
    /// </summary>
    private Leaderboard CreateLeaderboardWithGlobalID (string _leaderboardGID)
    {
        m_curLeaderboard = NPBinding.GameServices.CreateLeaderboardWithGlobalID(_leaderboardGID);
        m_curLeaderboard.MaxResults = m_maxScoreResults;
        return m_curLeaderboard;
    }

    /// <summary>
    /// Sends the score without checking isAvailable; the outcome is only logged.
    /// </summary>
    static void ReportScoreWithGlobalID(string _leaderboardGID, int score)
    {
        NPBinding.GameServices.ReportScoreWithGlobalID(_leaderboardGID, score, (_success, _error) => {
            if (_success)
            {
                Debug.Log(string.Format("Request to report score to leaderboard with GID= {0} finished successfully.", _leaderboardGID));
                Debug.Log(string.Format("New score= {0}.", score));
            }
            else
            {
                Debug.Log(string.Format("Request to report score to leaderboard with GID= {0} failed.", _leaderboardGID));
                Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
            }
        });
    }

	/// <summary>
	/// If the user is not signed in, authentication runs first and the view opens from its
	/// callback. The early return keeps the unauthenticated show request below from running.
	/// </summary>
	public static void ShowLeaderBoard(string globalID)
	{
		// First authencate local user
		if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
		{
			NPBinding.GameServices.LocalUser.Authenticate((_success, _error) => {
				if (_success)
				{
					NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(globalID, eLeaderboardTimeScope.ALL_TIME, (error) => {
						Debug.Log("Leaderboard view dismissed.");
						Debug.Log(string.Format("Error= {0}.", error.GetPrintableString()));
					});
				}
				else
				{
					Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
				}
			});
			return;
		}

		Debug.Log("Sending request to show leaderboard view.ID: " + globalID);

		NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(globalID, eLeaderboardTimeScope.ALL_TIME, (_error) => {
			Debug.Log("Leaderboard view dismissed.");
			Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
		});
	}

	/// <summary>
	/// Uses the same sign-in-then-show pattern as ShowLeaderBoard, for the achievements view.
	/// </summary>
	public static void ShowAchievement()
	{
		Debug.Log("Sending request to show achievements view.");

		if (!NPBinding.GameServices.LocalUser.IsAuthenticated)
		{
			NPBinding.GameServices.LocalUser.Authenticate((_success, _error) => {
				if (_success)
				{
					NPBinding.GameServices.ShowAchievementsUI((error) => {
						Debug.Log("Achievements view dismissed.");
						Debug.Log(string.Format("Error= {0}.", error.GetPrintableString()));
					});
				}
				else
				{
					Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
				}
			});
			return;
		}

		NPBinding.GameServices.ShowAchievementsUI((_error) => {
			Debug.Log("Achievements view dismissed.");
			Debug.Log(string.Format("Error= {0}.", _error.GetPrintableString()));
		});
	}
    #endregion
    /// <summary>
    /// Static so that the static report method can read it; Start and its authentication callback
    /// write it.
    /// </summary>
    private static bool isAvailable = false;
	/// <summary>
	/// Thin public wrapper over ReportScoreWithGlobalID for other classes.
	/// </summary>
	public static void SetLeaderBoardValue(string globalBoardID, int valueToSet)
	{
		ReportScoreWithGlobalID(globalBoardID, valueToSet);
	}
	
}

/*
 * Maps each main UI state to the prefabs loaded from Resources while that state is active. When
 * the state changes, UIManager keeps any element listed for both the old and new state and
 * replaces the rest.
 */
using System.Collections.Generic;

public class PyramidUIPrefabs
{

    /// <summary>
    /// Every state passed to the main UIManager must be a key here, because ChangeState indexes the
    /// map directly. The lists are shared, so RemoveUIPrefabInUIState changes them for the rest of
    /// the run.
    /// </summary>
    public static Dictionary<UIState, List<string>> m_uiPrefabs = new Dictionary<UIState, List<string>>
	{
		{UIState.NONE, new List <string> {"DarkBackground"} },
        {UIState.LOADING, new List <string> {"DarkBackground", "LoadingImage"} },
        {UIState.HOME, new List <string> { "DarkBackground" , "Panel-Home Screen" } },
        {UIState.SHOW_AD_BEFORE_GAME_SCREEN, new List <string> { "Panel-Game Screen" } },
		{UIState.GAME, new List <string> { "Panel-Game Screen" , "OutOfMoveNotif", "RewardedVideoPanel", "RewardedVideoNotReadyPanel" } },
        {UIState.GAME_SETTINGS , new List <string>{"Panel-Game Screen" , "DarkBackground"}},
		{UIState.GAME_WIN, new List <string> {"Panel-Game Win"} },
		{UIState.GAME_LOSE, new List <string> {"Panel-Game Lose"} },
        {UIState.GAME_INFO, new List <string> {"Panel-Home Screen" ,"LoadingImage" , "Panel-Info"} },
		{UIState.HOME_OVERLAY , new List <string>{ "Panel-Game Screen" , "DarkBackground", "Panel-Home Menu Overlay" } },
        {UIState.BEST_SCORE , new List <string>{ "DarkBackground", "Panel-Achievements" }},
        {UIState.LEADERBOARD, new List <string>{ "DarkBackground", "Panel-LeaderBoards" }},
        {UIState.GAME_RATING, new List <string>{ "AppRatingPanel" }},
        {UIState.GAME_TUTORIAL, new List <string>{ "Panel-Game Screen Tutorial" }},
        {UIState.GAME_WIN_TUTORIAL, new List <string>{ "Panel-Game Win Tutorial" }},
        {UIState.TUTORIAL_PROMPT, new List <string>{ "DarkBackground", "Panel-Home Screen Tutorial" }}
    };
}

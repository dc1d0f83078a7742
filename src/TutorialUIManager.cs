/*
 * Holds the tutorial prefab map and a UIManager subclass that uses it. The subclass's Init
 * registers it with the tutorial components instead of setting Instance or entering LOADING.
 */
using UnityEngine;
using System.Collections.Generic;

public class PyramidTutorialUIPrefabs
{
	/// <summary>
	/// States mapped to null load no overlay, so entering TUTORIAL_IDLE or END_TUTORIAL removes the
	/// current tutorial prefab.
	/// </summary>
	public static Dictionary <UIState,List<string>> m_uiPrefabs = new Dictionary<UIState, List<string>>
	{
		{UIState.NONE,null},
        {UIState.TUTORIAL_MATCH_CARDS , new List <string> { "Tutorial-Match-2-Cards" } },
        {UIState.TUTORIAL_SELECT_KING , new List <string> { "Tutorial-Select-King" } },
        {UIState.TUTORIAL_DRAW_CARD , new List <string> { "Tutorial-Draw-Card" } },
        {UIState.TUTORIAL_FINISH_GAME, new List <string> { "Tutorial-Finish-Game" } },
        {UIState.TUTORIAL_IDLE, null },
        {UIState.END_TUTORIAL, null }
    };
}
public class TutorialUIManager : UIManager
{
    public UIState PreviousMainUIState;

    protected override void LoadUIPrefabData()
    {
        Debug.Log("set ui prefab in setting manager");
        m_uiPrefabs = PyramidTutorialUIPrefabs.m_uiPrefabs;
    }

    protected override void Init()
    {
        OnExitChangeTutorialState.RegisterTutorialUIManager(this);
        PyramidTutorialLogic.RegisterTutorialUIManager(this);
        OnClickChangeTutorialState.RegisterTutorialManager(this);
    }
}

/*
 * Prefab lists per state for the settings UI manager. NONE maps to null, so entering it removes
 * every settings element.
 */
using System.Collections.Generic;
public class PyramidSettingUIPrefabs
{
	public static Dictionary <UIState,List<string>> m_uiPrefabs = new Dictionary<UIState, List<string>>
	{
		{UIState.NONE,null},
		{
			UIState.SETTINGS , new List <string> {
				"Panel-Settings",
				"RestorePurchaseConfirmationUI"
			} 
		},
	};
}

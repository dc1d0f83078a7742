/*
 * A UIManager for the settings screen that uses the settings prefab map. Its empty Init means it
 * neither sets Instance nor enters LOADING.
 */
using UnityEngine;

public class SettingUIManager : UIManager
{
    public UIState UIStateBeforeSetting;

    protected override void LoadUIPrefabData()
    {
        Debug.Log("set ui prefab in setting manager");
        m_uiPrefabs = PyramidSettingUIPrefabs.m_uiPrefabs;
    }

    protected override void Init()
    {
        
    }
}

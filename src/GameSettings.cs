/*
 * Holds three global switches, right-hand layout, sound and notifications, as statics cached from
 * PlayerPrefs. Each getter loads its value on first read. The Change methods update the cache and
 * raise the matching event only when the value differs. The values are written back to PlayerPrefs
 * only when the application is paused.
 */
using System;
using UnityEngine;

public class GameSettings : MonoBehaviour
{
    public static event Action<bool> OnRightHandSettingChange; //boolean input ~  on/off
    public static event Action<bool> OnSoundSettingChange;
    public static event Action<bool> OnNotificationSettingChange;

    private const string rightHangLayoutKey = "RightHandLayout";
    private const string soundSettingKey = "SoundOn";
    private const string notificationOnKey = "NotificationOn";

    //this setting is global for the whole game

    static int rightHand = -1;
    /// <summary>
    /// Cache encoding: -1 means not yet loaded, 0 means on and 1 means off. A missing PlayerPrefs
    /// key reads as 0, so each setting defaults to on. The setter changes only the cache and raises
    /// no event, the same as for the other two settings.
    /// </summary>
    public static bool RightHandLayout
	{
		get {
			if(rightHand == -1) {
				rightHand = PlayerPrefs.GetInt(rightHangLayoutKey, 0);
			    return rightHand == 0;
			} else {
				return rightHand == 0;
			}
		}
		set{
			rightHand = value ? 0:1;
		}
	}

    static int soundOn = -1;
    public static bool SoundOn
    {
        get
        {
            if (soundOn == -1)
            {
                soundOn = PlayerPrefs.GetInt(soundSettingKey, 0);
                return soundOn == 0;
            }
            else
            {
                return soundOn == 0;
            }
        }
        set
        {
            soundOn = value ? 0 : 1;
        }
    }

    static int notificationOn = -1;
    public static bool NotificationOn
    {
        get
        {
            if (notificationOn == -1)
            {
                notificationOn = PlayerPrefs.GetInt(notificationOnKey, 0);
                return notificationOn == 0;
            }
            else
            {
                return notificationOn == 0;
            }
        }

        set
        {
            notificationOn = value ? 0 : 1;
        }
    }

    /// <summary>
    /// The settings panel goes through this method, so subscribers hear only real changes, and
    /// setting the same value twice does nothing.
    /// </summary>
    public static void ChangeRightHandSetting(bool val)
	{
        if (RightHandLayout == val)
        {
            return;
        }
		
		RightHandLayout = val;
		if(OnRightHandSettingChange != null) {
			OnRightHandSettingChange(RightHandLayout);
		}
	}

    public static void ChangeSoundSetting(bool val)
    {
        if(SoundOn == val)
        {
            return;
        }
        SoundOn = val;
        if (OnSoundSettingChange != null)
        {
            OnSoundSettingChange(SoundOn);
        }
    }

    public static void ChangeNotificationSetting(bool val)
    {
        if (NotificationOn == val)
        {
            return;
        }
        NotificationOn = val;
        if (OnNotificationSettingChange != null)
        {
            OnNotificationSettingChange(NotificationOn);
        }
    }

    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            Debug.Log("Save Game Setting");
            // Writes 0 for on and 1 for off, the same encoding the getters read back.
            PlayerPrefs.SetInt(rightHangLayoutKey, RightHandLayout ? 0 : 1);
            PlayerPrefs.SetInt(soundSettingKey, SoundOn ? 0 : 1);
            PlayerPrefs.SetInt(notificationOnKey, NotificationOn ? 0 : 1);
        }
        
    }
}

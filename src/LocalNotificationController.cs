/*
 * Schedules one repeating local reminder whose text is picked at random on Start. Scheduling is
 * redone whenever the notification setting changes and once when the UI first reaches HOME. Each
 * pass cancels every pending local notification; if notifications are on, it saves the next fire
 * time, registers alert, badge and sound types, and schedules a notification using the delay and
 * repeat interval from ServerDataController.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class LocalNotificationController : MonoBehaviour
{
  int randomIndex;
  /// <summary>
  /// Static, so the first-HOME scheduling happens once per app run, even across instances.
  /// </summary>
  private static bool firstRun = true;

  /// <summary>
  /// Loaded lazily from PlayerPrefs. With no saved value it falls back to now plus the server
  /// delay. The setter writes the value back, so it persists as text.
  /// </summary>
  public static DateTime nextLocalNotifSchedule 
  {
    get
    {  
      if (m_nextLocalNotifSchedule == null)
      {
        DateTime dt = DateTime.Now.AddSeconds(ServerDataController.Instance.SecondsToFireLocalNotification);
        string scheduleString = PlayerPrefs.GetString("NextScheduleNotif", dt.ToString());
        // DateTime.ToString and DateTime.Parse both use the current culture, so the stored text is
        // read back in the same format it was written.
        m_nextLocalNotifSchedule = DateTime.Parse(scheduleString);
      }
      return m_nextLocalNotifSchedule.Value;
    }
    set
    {
      m_nextLocalNotifSchedule = value;
      PlayerPrefs.SetString("NextScheduleNotif", m_nextLocalNotifSchedule.ToString());
    }
  }

  static DateTime? m_nextLocalNotifSchedule;

  string[] messages = {
    "Need to relax? How about a game of Solitaire?",
    "It\'s been a while since you played Pyramid Solitaire",
    "The Pyramid is ready for you to solve!",
    "Have you mastered Pyramid Solitaire yet?",
    "Need to take a break? Play Pyramid Solitaire"
  };
  
  void Start ()
  {
    // The integer Random.Range excludes its maximum, so for five messages the index is 0 to 4.
    randomIndex = UnityEngine.Random.Range(0, messages.Length);
    GameSettings.OnNotificationSettingChange += GameSettings_OnNotificationSettingChange;
    UIManager.OnChangeUIStateEvent  += UIManager_OnChangeUIStateEvent;
  }

  void UIManager_OnChangeUIStateEvent (UIState newState)
  {
    if (newState == UIState.HOME && firstRun)
    {
      firstRun = false;
      // The first visit to HOME schedules using the current saved setting, without waiting for it
      // to change.
      GameSettings_OnNotificationSettingChange(GameSettings.NotificationOn);
    }
  }

  void OnDisable ()
  {
    // The settings listener is dropped when the object is disabled, but the UI listener stays
    // until the object is destroyed.
    GameSettings.OnNotificationSettingChange-= GameSettings_OnNotificationSettingChange;
  }

  void OnDestroy ()
  {
    UIManager.OnChangeUIStateEvent -= UIManager_OnChangeUIStateEvent;
  }

  void GameSettings_OnNotificationSettingChange (bool notificationOn)
  {
    // Cancelling first means switching off leaves nothing pending and switching on again does not
    // stack a second reminder.
    NPBinding.NotificationService.CancelAllLocalNotification();
    if (notificationOn)
    {
      nextLocalNotifSchedule = DateTime.Now.AddSeconds(ServerDataController.Instance.SecondsToFireLocalNotification);
      NPBinding.NotificationService.RegisterNotificationTypes( NotificationType.Alert | NotificationType.Badge | NotificationType.Sound  );            
      NPBinding.NotificationService.ScheduleLocalNotification( CreateNotification( ServerDataController.Instance.SecondsToFireLocalNotification , ServerDataController.Instance.LocalNotificationRepeatInterval) );
    }
  }


  /// <summary>
  /// Builds the notification with the same chosen message as the iOS alert action and as the body.
  /// It fires _fireAfterSec seconds from now, so 86400 fires a day later, and then repeats at
  /// _repeatInterval.
  /// </summary>
  CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
  {       
    // Adding custom data
    IDictionary _customDataDict     = new Dictionary<string, string>(){
                                        {"data", "custom data"}
                                    };

    
    // Adding iOS platform specific properties
    CrossPlatformNotification.iOSSpecificProperties _iosProperties     = new CrossPlatformNotification.iOSSpecificProperties();
    _iosProperties.HasAction    = true;
    _iosProperties.AlertAction  = messages[randomIndex];
    
    // Adding Android platform specific properties
    CrossPlatformNotification.AndroidSpecificProperties _androidProperties     = new CrossPlatformNotification.AndroidSpecificProperties();
    _androidProperties.ContentTitle   = "Pyramid Solitaire";
    _androidProperties.TickerText     = "ticker ticks over here";
    _androidProperties.LargeIcon      = "PyramidSolitaireNotificationIcon.png";

    CrossPlatformNotification _notification     = new CrossPlatformNotification()
    {
      AlertBody       = messages[randomIndex],
      FireDate        = DateTime.Now.AddSeconds(_fireAfterSec),
      RepeatInterval  = _repeatInterval,
      SoundName       = "Notification.mp3",
      UserInfo        = _customDataDict,
      iOSProperties   = _iosProperties,
      AndroidProperties  = _androidProperties,
    };

    return _notification;
  }
}

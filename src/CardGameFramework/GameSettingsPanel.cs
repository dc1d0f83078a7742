/*
 * Drives the settings panel's three toggles for hand layout, notifications and sound. On enable it
 * attaches handlers and loads each toggle's state from GameSettings. A change plays a tap sound,
 * fires an animator trigger that shows the on or off art, and passes the new value to
 * GameSettings, which raises its change event only when the value really differs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CardGameFramework
{
    public class GameSettingsPanel : MonoBehaviour
    {
        public Toggle handSettingToggle;
        public Toggle NotificationSettingToggle;
        public Toggle SoundSettingToggle;

        public GameObject RightHandOnUI;
        public GameObject RightHandOffUI;

        public GameObject NotificationOnUI;
        public GameObject NotificationOffUI;

        public GameObject SoundSettingOnUI;
        public GameObject SoundSettingOffUI;

        /// <summary>
        /// Listeners are added on every enable and removed in OnDisable, so reopening the panel
        /// keeps one of each.
        /// </summary>
        public void OnEnable() 
		{
			handSettingToggle.onValueChanged.AddListener(ToggleHandSetting);
            NotificationSettingToggle.onValueChanged.AddListener(ToggleNotificationSetting);
            SoundSettingToggle.onValueChanged.AddListener(ToggleSoundSetting);

            //set state for buttons
            handSettingToggle.isOn = GameSettings.RightHandLayout;
            // Because the handlers are already attached, an isOn assignment that changes a toggle
            // also runs that toggle's handler. The sound and animation then follow the stored
            // setting, and the GameSettings call inside returns early because the value already
            // matches.
            NotificationSettingToggle.isOn = GameSettings.NotificationOn;
            SoundSettingToggle.isOn = GameSettings.SoundOn;
        }

        void OnDisable()
        {
            handSettingToggle.onValueChanged.RemoveListener(ToggleHandSetting);
            NotificationSettingToggle.onValueChanged.RemoveListener(ToggleNotificationSetting);
            SoundSettingToggle.onValueChanged.RemoveListener(ToggleSoundSetting);
        }

        /// <summary>
        /// Shows onUI and hides offUI when isOn is true, and the reverse when it is false.
        /// </summary>
        void SetButtonState(GameObject onUI, GameObject offUI, bool isOn) {
            onUI.SetActive(isOn);
            offUI.SetActive(!isOn);
        }

        /// <summary>
        /// The trigger picks the right-hand or left-hand animation, and the setting itself changes
        /// last, after the sound and animation.
        /// </summary>
        void ToggleHandSetting(bool val)
        {
            SoundController.Instance.PlaySound(SoundController.Instance.UISettingTapSound, .1f);

            if (val)
                GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerRightHandSetting);
            else
                GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerLeftHandSetting);

            GameSettings.ChangeRightHandSetting(val);
        }

        void ToggleNotificationSetting(bool val)
        {
            SoundController.Instance.PlaySound(SoundController.Instance.UISettingTapSound, .1f);

            if (val)
                GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerNotificationOn);
            else
                GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerNotificationOff);

            GameSettings.ChangeNotificationSetting(val);
        }

        void ToggleSoundSetting(bool val)
        {
            SoundController.Instance.PlaySound(SoundController.Instance.UISettingTapSound, .1f);

            if (val)
                GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerSoundOn);
            else
                GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerSoundOff);

            GameSettings.ChangeSoundSetting(val);
        }
    }
}

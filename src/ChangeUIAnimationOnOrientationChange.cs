/*
 * Keeps a UI animator's layout in step with screen orientation: it applies the current orientation
 * once in Start and again whenever OrientationController reports a change while the object is
 * enabled.
 */
using UnityEngine;

public class ChangeUIAnimationOnOrientationChange : MonoBehaviour
{
    private void OnEnable()
    {
        OrientationController.OnChangeOrientation += ChangeUILayout;
    }

    private void Start()
    {
        ChangeUILayout(OrientationController.CurrentScreenOrientation);
    }

    private void OnDisable()
    {
        OrientationController.OnChangeOrientation -= ChangeUILayout;
    }

    /// <summary>
    /// LandscapeLeft picks the tablet layout on tablets, the phone landscape layout in Classic
    /// mode, and the phone strategy layout otherwise. Portrait has a single layout, and any other
    /// value leaves the animator untouched.
    /// </summary>
    void ChangeUILayout(ScreenOrientation newOrientation)
    {
        if(newOrientation == ScreenOrientation.LandscapeLeft)
        {
            if (CardGameLayout.IsTablet)
            {
                GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerTabletLandscapeLayout);
            }
            else
            { 
                if(GameModeManager.currentGameMode == GameModeManager.GameMode.Classic)
                    GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerLandscapeLayout);
                else
                    GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerPhoneLandscapeStrategyLayout);

            }
        }
        else if(newOrientation == ScreenOrientation.Portrait)
        {
            GetComponent<Animator>().SetTrigger(AnimationHashID.TriggerPortraitLayout);
        }
    }
}

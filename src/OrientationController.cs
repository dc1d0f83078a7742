/*
 * Tracks device orientation and publishes it to the rest of the game as either LandscapeLeft or
 * Portrait. Awake enables auto-rotation and picks the starting value from the main camera's aspect
 * ratio. Update polls Screen.orientation every frame. When the orientation crosses between the
 * landscape and portrait families, Update starts a coroutine that waits 0.2 seconds, then updates
 * CurrentScreenOrientation and raises OnChangeOrientation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OrientationController : MonoBehaviour
{
    public static event System.Action<ScreenOrientation> OnChangeOrientation;

    private ScreenOrientation currentOrientation;
    private ScreenOrientation previousOrientation;

    public static ScreenOrientation CurrentScreenOrientation;//global, other script can access this variable

    Coroutine changeOrientationCoroutine;

    public ScreenOrientation DebugCurrentOrientation;

    void Awake()
    {
        previousOrientation = currentOrientation = Screen.orientation;

        //reset screen auto orientation on start up
        Screen.orientation = ScreenOrientation.AutoRotation;

        //depending on screen's aspect ratio, set the current orientation
        float ratio = Camera.main.aspect;

        // An aspect above 1 means wider than tall, so 1.78 gives LandscapeLeft, while 1.0 and
        // below count as Portrait.
        if (ratio > 1)
            CurrentScreenOrientation = ScreenOrientation.LandscapeLeft;
        else
            CurrentScreenOrientation = ScreenOrientation.Portrait;

        Debug.Log("Start screen orientation: " + CurrentScreenOrientation);
    }

    void Update()
    {
        // Turns within one family, such as LandscapeLeft to LandscapeRight, are ignored; only a
        // change from landscape to portrait or from portrait to landscape starts an update.
        currentOrientation = Screen.orientation;

        //landscape layout is reverted
        if ((previousOrientation == ScreenOrientation.LandscapeLeft || previousOrientation == ScreenOrientation.Landscape )
            || (previousOrientation == ScreenOrientation.LandscapeRight))
        {
            if ((currentOrientation == ScreenOrientation.Portrait) 
                || (currentOrientation == ScreenOrientation.PortraitUpsideDown))
            {
                Debug.Log("Change orientation to: " + currentOrientation);
                previousOrientation = currentOrientation;

                // A change still waiting out its delay is cancelled, so quick back-and-forth turns
                // publish only the latest one.
                if (changeOrientationCoroutine != null)
                    StopCoroutine(changeOrientationCoroutine);

                changeOrientationCoroutine = StartCoroutine(ChangeOrientation(ScreenOrientation.Portrait));
            }
        }
        else if ((previousOrientation == ScreenOrientation.Portrait) 
            || (previousOrientation == ScreenOrientation.PortraitUpsideDown))
        {
            //portrait layout is changed
            if ((currentOrientation == ScreenOrientation.LandscapeLeft 
                || currentOrientation == ScreenOrientation.LandscapeRight) || currentOrientation == ScreenOrientation.Landscape)
            {
                previousOrientation = currentOrientation;

                Debug.Log("Change orientation to: " + currentOrientation);
                if (changeOrientationCoroutine != null)
                    StopCoroutine(changeOrientationCoroutine);
                changeOrientationCoroutine = StartCoroutine(ChangeOrientation(ScreenOrientation.LandscapeLeft));
            }
        }
    }

    /// <summary>
    /// Every landscape variant is reported as LandscapeLeft and both portrait variants as Portrait,
    /// so listeners only need to compare against those two values.
    /// </summary>
    IEnumerator ChangeOrientation(ScreenOrientation newOrientation)
    {
        yield return new WaitForSeconds(0.2f); //for a transition effect

        CurrentScreenOrientation = newOrientation;

        if (OnChangeOrientation != null)
            OnChangeOrientation(newOrientation);

        changeOrientationCoroutine = null;
    }
}

/*
 * Opens and closes one ad window by setting an Animator bool named after the ad type, and
 * remembers that name so CloseAdWindow clears the same parameter.
 */
using UnityEngine;

public class AdManager : MonoBehaviour {

    private Animator animator;
    public enum AdType { Interstitial, Video };

    string activeAdWindow;

	/// <summary>
	/// Uses an Animator on the same object when none is assigned.
	/// </summary>
	void Start ()
    {
        if (animator == null)
            animator = GetComponent<Animator>();
        activeAdWindow = null;
    }

    public void OpenAdWindow(AdType _type)
    {
        Debug.Log(_type.ToString());
        switch (_type)
        {
            case AdType.Interstitial:
                activeAdWindow = "Interstitial";
                break;

            // Video and any other value map to the Video parameter.
            default:
                activeAdWindow = "Video";
                break;
        }

        animator.SetBool(activeAdWindow, true);
    }

    /// <summary>
    /// Needs an earlier OpenAdWindow, since the name is null until then.
    /// </summary>
    public void CloseAdWindow()
    {
        animator.SetBool(activeAdWindow, false);
        activeAdWindow = null;
    }
}

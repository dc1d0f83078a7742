/*
 * Holds the layout settings for a card game and turns them into world positions and spacing for
 * the current screen. Every getter first checks the orientation: only LandscapeLeft picks the
 * landscape values, and any other orientation uses the portrait ones. Landscape spacing, card
 * scale and every viewport position then pick a tablet or phone value through the cached IsTablet
 * check. Position properties map a viewport point (0 to 1 on each axis) to world space at a fixed
 * depth just in front of the main camera's far clip plane. Subclasses supply the real layout
 * through the virtual hooks, whose base bodies do nothing or return null.
 */
using System.Collections.Generic;
using CardGameFramework;
using UnityEngine;

/// <summary>
/// card game layout
/// </summary>
public class CardGameLayout : MonoBehaviour
{
    [HideInInspector]
    public const float offsetOnZ = 0.002f;
    [HideInInspector]
	public const float offsetOnCameraFarClipPlane = 0.1f;
    public Transform CardHolder;
    public Transform DeckHolder;
    public Transform DrawnCardHolder;
    public AnimationCurve CardAnimationCurve;
    public List<Vector3> CardSlots;
    public CardGamelogic cardGameLogic;

    /// <summary>
    /// Static, so it is shared by every layout instance.
    /// </summary>
    private static float deviceDiagonalSizeInInces;

    public float ScaleCardOffset = 0.0015f;
    public float TriggerScaleMag = 500;
    public float LargeSuitOffset = 0.01f;
    public float SmallSuitOffset = 0.005f;
    public float CardNumberOffset = 0.001f;

    public float ParallaxDuration = 0.5f;
    public float ParallaxThreshold = 0.3f;

    /// <summary>
    /// -1 marks the screen aspect as not yet measured; IsTablet fills it on first use.
    /// </summary>
    private static float aspect = -1;

    public float Portrait_horizontalSpace = 0.263f;
    public float Portrait_verticalSpace = 0.24f;
    public float Phone_Landscape_horizontalSpace = 0.35f;
    public float Phone_Landscape_verticalSpace = 0.3f;
    public float Tablet_Landscape_horizontalSpace = 0.35f;
    public float Tablet_Landscape_verticalSpace = 0.3f;
    public float Portrait_CardScaleMultiply = 1;
    public float Phone_Landscape_CardScaleMultiply = 1.3f;
    public float Tablet_Landscape_CardScaleMultiply = 1.3f;

    [HideInInspector]
    public float ShowHintDuration = 0.7f;

    public Vector2 RandomDealingAngle = new Vector2(-8f, 8f);
    public Vector2 RandomDealingDelay = new Vector2(0.01f, 0.05f);
    public Vector2 RandomDealingDuration = new Vector2(0.07f, 0.75f);

    public Vector2 Phone_Portrait_DeckHolderViewPortPos = new Vector2(0.899f, 0.869f);
    public Vector2 Phone_Portrait_TopPileViewPortPos = new Vector2(0.17f, 0.869f);
    public Vector2 Phone_Portrait_TipLayoutViewPortPos = new Vector2(0.5f, 0.742f);

    public Vector2 Tablet_Portrait_DeckHolderViewPortPos = new Vector2(0.899f, 0.869f);
    public Vector2 Tablet_Portrait_TopPileViewPortPos = new Vector2(0.17f, 0.869f);
    public Vector2 Tablet_Portrait_TipLayoutViewPortPos = new Vector2(0.5f, 0.742f);

    public Vector2 Phone_Landscape_DeckHolderViewPortPos = new Vector2(0.567f, 0.888f);
    public Vector2 Phone_Landscape_TopPileViewPortPos = new Vector2(0.246f, 0.888f);
    public Vector2 Phone_Landscape_TipLayoutViewPortPos = new Vector2(0.392f, 0.888f);

    public Vector2 Tablet_Landscape_DeckHolderViewPortPos = new Vector2(0.567f, 0.888f);
    public Vector2 Tablet_Landscape_TopPileViewPortPos = new Vector2(0.246f, 0.888f);
    public Vector2 Tablet_Landscape_TipLayoutViewPortPos = new Vector2(0.392f, 0.888f);

    /// <summary>
    /// find a game stack by index
    /// </summary>
    public virtual Transform GetTopPileTransform(int i = 0)
    {
        // The base has no piles and returns null, so a caller gets a usable transform only from a
        // subclass override.
        return null;
    }

    protected virtual void CalculateLandscapeLayout()
    {
                    
    }

    protected virtual void CalculatePortraitLayout()
    {
                   
    }

    /// <summary>
    /// start the deal card logic
    /// </summary>
    protected virtual void StartDealCardLogic()
    {
                    
    }

    /// <summary>
    /// adhjust the offset between each drawn card
    /// </summary>
    protected virtual void AdjustDrawnCardHolder(bool righHandLayout)
    {

    }

    /// <summary>
    /// get card slots to put cards in it
    /// </summary>
    public virtual List<int> GetInitCardSlots()
    {
        // The base returns null rather than an empty list, so callers must handle null unless a
        // subclass overrides this.
        return null;
    }

    /// <summary>
    /// Gets the horizontal space.
    /// </summary>
    /// <value>The horizontal space.</value>
    public float HorizontalSpace
    {
        get
        {
            // Only LandscapeLeft counts as landscape here; LandscapeRight and both portrait
            // orientations return the portrait spacing.
            if (OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
            {
                return Landscape_horizontalSpace;
            }

            // Portrait spacing has no tablet or phone split, unlike the landscape values.
            return Portrait_horizontalSpace;
        }
    }

    /// <summary>
    /// Gets the vertical space.
    /// </summary>
    /// <value>The vertical space.</value>
    public float VerticalSpace
    {
        get
        {
            if (OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
            {
                return Landscape_verticalSpace;
            }

            return Portrait_verticalSpace;
        }
    }

    /// <summary>
    /// Chooses between the tablet and phone fields by the cached aspect test, so the choice stays
    /// fixed for the session.
    /// </summary>
    public float Landscape_horizontalSpace
    {
        get
        {
            return IsTablet ? Tablet_Landscape_horizontalSpace : Phone_Landscape_horizontalSpace;
        }
    }

    public float Landscape_verticalSpace
    {
        get
        {
            return IsTablet ? Tablet_Landscape_verticalSpace : Phone_Landscape_verticalSpace;
        }
    }

    public float Landscape_CardScaleMultiply
    {
        get
        {
            return IsTablet ? Tablet_Landscape_CardScaleMultiply : Phone_Landscape_CardScaleMultiply;
        }
    }

    /// <summary>
    /// Same orientation rule as HorizontalSpace: landscape uses the tablet or phone multiplier, and
    /// everything else uses the single portrait multiplier.
    /// </summary>
    public float CardScaleMultiply
    {
        get
        {
            if (OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
            {
                return Landscape_CardScaleMultiply;
            }

            return Portrait_CardScaleMultiply;
        }
    }

    /// <summary>
    /// These six getters are virtual, so a subclass can move the deck, top pile or tip layout
    /// without redefining the world-position properties that call them.
    /// </summary>
    protected virtual Vector2 Get_Landscape_TipLayoutViewPortPos()
    {
        return IsTablet ? Tablet_Landscape_TipLayoutViewPortPos : Phone_Landscape_TipLayoutViewPortPos;
    }

    protected virtual Vector2 Get_Landscape_TopPileViewPortPos()
    {
        return IsTablet ? Tablet_Landscape_TopPileViewPortPos : Phone_Landscape_TopPileViewPortPos;
    }

    protected virtual Vector2 Get_Landscape_DeckHolderViewPortPos()
    {
        return IsTablet ? Tablet_Landscape_DeckHolderViewPortPos : Phone_Landscape_DeckHolderViewPortPos;
    }

    protected virtual Vector2 Get_Portrait_DeckHolderViewPortPos()
    {
        return IsTablet ? Tablet_Portrait_DeckHolderViewPortPos : Phone_Portrait_DeckHolderViewPortPos;
    }

    protected virtual Vector2 Get_Portrait_TopPileViewPortPos()
    {
        return IsTablet ? Tablet_Portrait_TopPileViewPortPos : Phone_Portrait_TopPileViewPortPos;
    }

    protected virtual Vector2 Get_Portrait_TipLayoutViewPortPos()
    {
        return IsTablet ? Tablet_Portrait_TipLayoutViewPortPos : Phone_Portrait_TipLayoutViewPortPos;
    }

    /// <summary>
    /// Gives the same result as HorizontalSpace through a method instead of a property.
    /// </summary>
    public float GetHorizontalSpaceBetweenEachCard()
    {
        if (OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
        {
            return Landscape_horizontalSpace;
        }
        
        return Portrait_horizontalSpace;
    }

    /// <summary>
    /// Switches between the two deck positions on the current orientation each time it is read, so
    /// its value follows rotation.
    /// </summary>
    protected Vector3 DeckHolderPosition
    {
        get
        {
            if (OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
            {
                return Landscape_DeckHolderPosition;
            }
            return Portrait_DeckHolderPosition;
        }
    }

    protected Vector3 Portrait_DeckHolderPosition
    {
        get
        {
			// ViewportToWorldPoint reads z as a distance from the camera in world units, so this
			// depth keeps the point just inside the far plane whatever the viewport x and y are.
			float z = Camera.main.farClipPlane - CardGameLayout.offsetOnCameraFarClipPlane;
			// Reads Camera.main on every access, so a main camera must exist when this is read;
			// e.g. the phone portrait value (0.899, 0.869) maps to a point near the top right of
			// the view.
			return Camera.main.ViewportToWorldPoint (new Vector3 (Get_Portrait_DeckHolderViewPortPos().x, Get_Portrait_DeckHolderViewPortPos().y, z));
        }
    }

    protected Vector3 Landscape_DeckHolderPosition
    {
        get
        {
			float z = Camera.main.farClipPlane - CardGameLayout.offsetOnCameraFarClipPlane;
			return Camera.main.ViewportToWorldPoint (new Vector3 (Get_Landscape_DeckHolderViewPortPos().x, Get_Landscape_DeckHolderViewPortPos().y, z));
        }
    }

    protected Vector3 TopPilePosition
    {
        get
        {
            if (OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
            {
                return Landscape_TopPilePosition;
            }

            return Portrait_TopPilePosition;
        }
    }

    /// <summary>
    /// Virtual, unlike the deck positions, so a subclass can compute the top pile by some other
    /// means than a viewport point.
    /// </summary>
    protected virtual Vector3 Portrait_TopPilePosition
    {
        get
        {
			float z = Camera.main.farClipPlane - CardGameLayout.offsetOnCameraFarClipPlane;
			return Camera.main.ViewportToWorldPoint (new Vector3 (Get_Portrait_TopPileViewPortPos().x, Get_Portrait_TopPileViewPortPos().y, z));
        }
    }

    protected virtual Vector3 Landscape_TopPilePosition
    {
        get
        {
			float z = Camera.main.farClipPlane - CardGameLayout.offsetOnCameraFarClipPlane;
			return Camera.main.ViewportToWorldPoint(new Vector3(Get_Landscape_TopPileViewPortPos().x, Get_Landscape_TopPileViewPortPos().y, z));
        }
    }

    /// <summary>
    /// Base point for the tip layout, resolved the same way as the deck and top pile positions.
    /// </summary>
    protected Vector3 StartLayoutPosition
    {
        get
        {
            if (OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
            {
                return Landscape_StartLayoutPosition;
            }
            return Portrait_StartLayoutPosition;
        }
    }

    protected Vector3 Portrait_StartLayoutPosition
    {
        get
        {
			float z = Camera.main.farClipPlane - CardGameLayout.offsetOnCameraFarClipPlane;
			return Camera.main.ViewportToWorldPoint(new Vector3(Get_Portrait_TipLayoutViewPortPos().x, Get_Portrait_TipLayoutViewPortPos().y, z));
        }
    }

    protected Vector3 Landscape_StartLayoutPosition
    {
        get
        {
			float z = Camera.main.farClipPlane - CardGameLayout.offsetOnCameraFarClipPlane;
			return Camera.main.ViewportToWorldPoint(new Vector3(Get_Landscape_TipLayoutViewPortPos().x, Get_Landscape_TipLayoutViewPortPos().y, z));
        }
    }

    public static bool IsTablet
    {
        get
        {
            // Measured only once per run; later changes to Screen.width or Screen.height are not
            // seen after the first call.
            if (aspect == -1)
            {
                float width = Screen.width;
                float height = Screen.height;
                // Dividing the longer side by the shorter gives the same ratio in either
                // orientation, e.g. 1536x2048 and 2048x1536 both give about 1.333.
                aspect = Mathf.Max(width, height) / Mathf.Min(width, height);
            }
            // Lower bound inclusive, upper bound exclusive; any aspect outside this range is
            // treated as a phone.
            return (aspect >= Constants.aspect43_min && aspect < Constants.aspect43_max);
        }
    }

    /// <summary>
    /// Converts each pixel side to inches by dividing by Screen.dpi, then takes the diagonal with
    /// Pythagoras. Example: 1080x1920 at 440 dpi gives about 2.45 and 4.36 inches, so a diagonal of
    /// about 5.0.
    /// </summary>
    public static float DeviceDiagonalSizeInInches()
    {
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;
        float diagonalInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        // Logs on every call, since nothing is cached here.
        Debug.Log("Getting device inches: " + diagonalInches);
        return diagonalInches;
    }
}

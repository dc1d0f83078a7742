/*
 * Stretches the table so it fits the screen's height-to-width ratio, once on Start and again on
 * each orientation change from OrientationController. It scales x and z by how far the ratio is
 * from a default, places the table just inside the camera's far clip plane and shifts it
 * vertically to offset the z change.
 */
using UnityEngine;

public class TableScale : MonoBehaviour
{
  /// <summary>
  /// Base x and z scales for a screen whose ratio equals defaultRatio.
  /// </summary>
  float localScaleX = 1.96f;
  float localScaleZ = 3.47f;

  void Start ()
  {
    float ratio = (float)Screen.height / Screen.width;
    ScaleTableFit(ratio);
    OrientationController.OnChangeOrientation += AdjustTableOnOrientationChange;
	}

  void OnDisable ()
  {
    OrientationController.OnChangeOrientation -= AdjustTableOnOrientationChange;
  }

  void AdjustTableOnOrientationChange (ScreenOrientation newOrientation)
  {
    float w = 0;
    float h = 0;

    if (newOrientation == ScreenOrientation.LandscapeLeft)
    {
      // In landscape the larger screen dimension is taken as the width; in portrait it is taken as
      // the height.
      w = Screen.width > Screen.height? Screen.width: Screen.height;
      h =  Screen.width > Screen.height? Screen.height: Screen.width;
    }
    else if (newOrientation ==  ScreenOrientation.Portrait)
    {
      w =   Screen.width > Screen.height? Screen.height: Screen.width ;
      h = Screen.width > Screen.height? Screen.width : Screen.height;
    }
    Debug.Log("Screen: " + newOrientation.ToString() +"width: " + w + "height: " + h);
    ScaleTableFit(h/w);
  }

  const float defaultRatio = 1.775f;
  const float defaultScreenWidth = 239f;
	const float defaultScreenHeight = 424f;

  void ScaleTableFit (float screenRatio)
  {
    // The scale falls as the screen gets taller. For a ratio of 2.0: 1.775 / 2 = 0.8875, giving x
    // ≈ 1.74 and z ≈ 3.08.
    float ratio = defaultRatio / screenRatio;

    float scaleX = localScaleX * ratio;
    float scaleZ = localScaleZ * ratio;

    transform.localScale = new Vector3(scaleX, transform.localScale.y, scaleZ );

    // Places the table 0.05 units inside the main camera's far clip plane along its forward
    // direction.
    transform.position = Camera.main.transform.position + (Camera.main.transform.forward * (Camera.main.farClipPlane - 0.05f));

    float diffZ = scaleZ - localScaleZ ;
    // Moves down by half the z change. In the example diffZ ≈ -0.39, so the table rises by about
    // 0.195.
    transform.position -= new Vector3(0, diffZ/2, 0);
    
  }
  
  /// <summary>
  /// Reads the editor Game view size by calling a non-public static method through reflection. The
  /// type resolves only where the UnityEditor assembly is loaded.
  /// </summary>
  public static Vector2 GetMainGameViewSize()
  {
    System.Type T = System.Type.GetType("UnityEditor.GameView,UnityEditor");
    System.Reflection.MethodInfo GetSizeOfMainGameView = T.GetMethod("GetSizeOfMainGameView",System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

    object Res = GetSizeOfMainGameView.Invoke(null,null);
    return (Vector2)Res;
  }


}

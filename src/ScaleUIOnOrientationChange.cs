using UnityEngine;

public class ScaleUIOnOrientationChange : MonoBehaviour 
{
	public float ScaleOnLandScape;
	Vector3 ScaleOnPortrait;

	void OnEnable () 
	{
		OrientationController.OnChangeOrientation += ScaleUI;

		// The scale at enable time is taken as the portrait scale, so enabling while in landscape
		// would store the landscape scale as the portrait one.
		ScaleOnPortrait = this.transform.localScale;
		ScaleUI(OrientationController.CurrentScreenOrientation);
	}

	void OnDisable()
	{
		OrientationController.OnChangeOrientation -= ScaleUI;
	}

	void ScaleUI(ScreenOrientation newOrientation)
	{
		// Only LandscapeLeft and Portrait are handled; any other orientation leaves the current
		// scale unchanged.
		if (newOrientation == ScreenOrientation.LandscapeLeft)
		{
			this.transform.localScale = Vector3.one * ScaleOnLandScape;
		}
		else if (newOrientation == ScreenOrientation.Portrait)
		{
			this.transform.localScale = ScaleOnPortrait;
		}
	}
}

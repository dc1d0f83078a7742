using UnityEngine;

public class ScaleUIOnOrientationChange : MonoBehaviour 
{
	public float ScaleOnLandScape;
	Vector3 ScaleOnPortrait;

	void OnEnable () 
	{
		OrientationController.OnChangeOrientation += ScaleUI;

		// The scale at enable time is taken as the portrait scale; OnDisable puts it back, so an
		// object disabled in landscape does not come back with the landscape scale as its portrait one.
		ScaleOnPortrait = this.transform.localScale;
		ScaleUI(OrientationController.CurrentScreenOrientation);
	}

	void OnDisable()
	{
		OrientationController.OnChangeOrientation -= ScaleUI;
		this.transform.localScale = ScaleOnPortrait;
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

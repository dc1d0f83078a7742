/*
 * Keeps the gyroscope on only while the UI manager is in the GAME state. Each frame it scales the
 * unbiased y rotation rate by MaxTiltAngle. When the result's magnitude exceeds the threshold it
 * raises OnTiltLeftRight with that value, and otherwise it raises OnNonTilt. The UI subscription
 * is added in Start and removed in OnDestroy.
 */
using UnityEngine;

public class TiltDeviceController : MonoBehaviour 
{
	public static event System.Action<float> OnTiltLeftRight;
	public static event System.Action<float> onTiltUpDown;
	public static event System.Action OnNonTilt;
	
	public static float ReturnSpeed = 1;
	
	public static float CenterCardsScale = 0.1f;
	public static float BetweenCardScale = 0.5f;
	public static float EdgeCardsScale = 1;
	
	float tiltLeftRightAmount;
	float tiltUpDownAmount;
	
	public bool debugUI;
	
	float tiltThresholdNormalize = 0.3f;
	float MaxTiltAngle = 0.75f;

	void Start()
	{
		UIManager.OnChangeUIStateEvent += EnableGyro;		
	}

	void OnDestroy()
	{
		UIManager.OnChangeUIStateEvent -= EnableGyro;
	}

	void EnableGyro(UIState newState)
	{
		// Reads the manager's current state: a change made inside another change's event (to GAME
		// from SHOW_AD_BEFORE_GAME_SCREEN) reaches this handler before the outer one.
		if(UIManager.Instance.currentState == UIState.GAME)
		{
			Input.gyro.enabled = true;
		}
		else
		{
			Input.gyro.enabled = false;
		}
	}

	/// <summary>
	/// float.Parse throws a FormatException on text that is not a number, leaving the current value
	/// unchanged.
	/// </summary>
	void ChangeInputMaxTiltAngle(string v)	{		
		MaxTiltAngle = float.Parse(v);
	}
	void ChangeInputThresholdNormalize(string v)	{		
		tiltThresholdNormalize = float.Parse(v);
	}	
	
	void Update()
	{
		// With the defaults 0.75 and 0.3, the y rate must exceed 0.4 in either direction to count
		// as tilt, since 0.4 × 0.75 = 0.3.
		tiltLeftRightAmount = Input.gyro.rotationRateUnbiased.y * MaxTiltAngle;
		
		if (Mathf.Abs(tiltLeftRightAmount) > tiltThresholdNormalize)
		{
			if (OnTiltLeftRight != null)
			{
				OnTiltLeftRight(tiltLeftRightAmount);
			}
		}
		else if (OnNonTilt != null)
		{
			OnNonTilt();
		}		
	}	
}

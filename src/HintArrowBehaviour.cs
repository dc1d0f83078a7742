using UnityEngine;
using CardGameFramework;

/// <summary>
/// Hint arrow behaviour.
/// </summary>
public class HintArrowBehaviour : MonoBehaviour {

	CardGamelogic gameLogic;
	int currentPointingSlot;
	ScreenOrientation currentOrientation;
	/// <summary>
	/// Vertical world offsets below the target. Only LandscapeLeft counts as landscape; every other
	/// orientation uses the portrait offsets, which are 0.
	/// </summary>
	float Landscape_Phone_OffsetArrow = 0.07f, Landscape_Tablet_OffsetArrow = 0.075f;
	float Portrait_Phone_OffsetArrow = 0f, Portrait_Tablet_OffsetArrow = 0f;
	Transform cardHolderTransform;

	/// <summary>
	/// For example, a tablet in LandscapeLeft sits the arrow 0.075 units below its target.
	/// </summary>
	float OffsetArrow
	{
		get
		{
			if(currentOrientation == ScreenOrientation.LandscapeLeft)
			{
				return CardGameLayout.IsTablet ? Landscape_Tablet_OffsetArrow : Landscape_Phone_OffsetArrow;
			}
			else
			{
				return CardGameLayout.IsTablet ? Portrait_Tablet_OffsetArrow : Portrait_Phone_OffsetArrow;
			}
		}
	}

	/// <summary>
	/// Init the specified hint arrow behaviour with CardGameLogic component. slotToPoint will point the direction of the hint arrow.
	/// </summary>
	/// <param name="cgl">Cgl.</param>
	/// <param name="slotToPoint">Slot to point.</param>
	public void Init(CardGamelogic cgl, int slotToPoint, Transform holderTransform = null)
	{
		gameLogic = cgl;
		currentPointingSlot = slotToPoint;
		cardHolderTransform = holderTransform;
		currentOrientation = OrientationController.CurrentScreenOrientation;
		MoveArrow();
	}

	/// <summary>
	/// Move the arrow based on the CardGamelogic slot position.
	/// </summary>
	void MoveArrow()
	{
		if(cardHolderTransform != null)
		{
			transform.position = cardHolderTransform.position - new Vector3(0, OffsetArrow, 0);
		}
		else
		{
			transform.position = gameLogic.GetSlotPosition(currentPointingSlot) - new Vector3(0, OffsetArrow, 0);
		}

	}

	void OnEnable()
	{
		// Subscribe and unsubscribe in matching pairs, so a disabled arrow gets no orientation
		// callbacks.
		OrientationController.OnChangeOrientation += ChangeArrowPosition;
	}

	void OnDisable()
	{
		OrientationController.OnChangeOrientation -= ChangeArrowPosition;
	}

	/// <summary>
	/// Changes the arrow position .
	/// </summary>
	/// <param name="newScreenOrientation">New screen orientation.</param>
	void ChangeArrowPosition(ScreenOrientation newScreenOrientation)
	{
		// Moves only when the orientation really changes, so repeat events cost nothing.
		if(currentOrientation == newScreenOrientation)
		{
			return;
		}

		currentOrientation = newScreenOrientation;

		MoveArrow();
	}
}

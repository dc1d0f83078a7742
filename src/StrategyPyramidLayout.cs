/*
 * Extends the classic pyramid layout with a grid of 24 extra card slots, 8 columns by 3 rows,
 * placed around a viewport anchor with spacing that depends on orientation and on phone or tablet.
 * On enable it starts a fresh CardSlots list and positions the deck and top pile for the current
 * orientation. It then runs the matching layout calculation, where the base slots are added first
 * and the grid is appended after them. Finally it subscribes to orientation changes and asks the
 * game logic to deal.
 */
using UnityEngine;
using System.Collections.Generic;
using CardGameFramework;

public class StrategyPyramidLayout : ClassicPyramidLayout 
{
	/// <summary>
	/// Each orientation offset picks the tablet or phone field. All four defaults are 0.7, so the
	/// split only matters once the fields are changed.
	/// </summary>
	public float LandscapeVerticalSpaceOffset { get { 	return CardGameLayout.IsTablet ? Tablet_Landscape_VerticalSpaceOffset	: Phone_Landscape_VerticalSpaceOffset; } }
	public float PortraitVerticalSpaceOffset { get {	return CardGameLayout.IsTablet ? Tablet_Portrait_VerticalSpaceOffset  : Phone_Portrait_VerticalSpaceOffset; } }

	public float Phone_Landscape_VerticalSpaceOffset = 0.7f;
	public float Tablet_Landscape_VerticalSpaceOffset = 0.7f;

	public float Phone_Portrait_VerticalSpaceOffset = 0.7f;
	public float Tablet_Portrait_VerticalSpaceOffset = 0.7f;

	public Vector2 Portrait_BottomCards_ViewPortPos = new Vector2(0.5f, 0.4f);
	public Vector2 Landscape_BottomCards_ViewPortPos { get { return CardGameLayout.IsTablet ? Tablet_Landscape_BottomCards_ViewPortPos : Phone_Landscape_BottomCards_ViewPortPos; } }

	public Vector2 Phone_Landscape_BottomCards_ViewPortPos = new Vector2(0.73f, 0.83f);
	public Vector2 Tablet_Landscape_BottomCards_ViewPortPos = new Vector2(0.392f, 0.26f);

	void OnEnable()
	{ 
		// A new list on every enable keeps a second enable from appending another full set of
		// slots.
		CardSlots = new List<Vector3>(); 
		
		Vector3 DeckPosition, PilePosition;
		if(OrientationController.CurrentScreenOrientation == ScreenOrientation.LandscapeLeft)
		{
			DeckPosition = Landscape_DeckHolderPosition;
			PilePosition = Landscape_TopPilePosition;
			CalculateLandscapeLayout();
		}
		else
		{			
			DeckPosition = Portrait_DeckHolderPosition;
			PilePosition = Portrait_TopPilePosition;
			CalculatePortraitLayout();
		}
		
		DeckHolder.position = DeckPosition;
		TopPile.position = PilePosition;

		// Removed in OnDisable, so each enable adds exactly one handler. DealCards is called on
		// every enable as well.
		OrientationController.OnChangeOrientation += OrientationController_OnChangeOrientation;
		cardGameLogic.DealCards();
	}

	void OnDisable()
	{
		OrientationController.OnChangeOrientation -= OrientationController_OnChangeOrientation;
	}

	protected override void CalculateLandscapeLayout()
	{
		base.CalculateLandscapeLayout();

		// The anchor's depth is the camera's far clip distance minus offsetOnCameraFarClipPlane.
		Vector3 BottomCards_WorldSpacePos = Camera.main.ViewportToWorldPoint(new Vector3(Landscape_BottomCards_ViewPortPos.x, Landscape_BottomCards_ViewPortPos.y, Camera.main.farClipPlane - offsetOnCameraFarClipPlane));

		// Columns i = -3..4 give x offsets from -3.5 to +3.5 spacings, so the 8 columns are
		// centred on the anchor. Rows j = 0..2 step down by the vertical spacing times the offset,
		// and z drops by offsetOnZ per row. Slots are appended column by column, three per column,
		// top row first.
		for(int i = -3; i <= 4; i++)
		{
			for(int j = 0; j < 3; j++)
			{
				Vector3 pos = new Vector3( BottomCards_WorldSpacePos.x + ((float)i - 0.5f) * Landscape_horizontalSpace, 
					                       BottomCards_WorldSpacePos.y - ((float)j) * Landscape_verticalSpace * LandscapeVerticalSpaceOffset, 
					                       BottomCards_WorldSpacePos.z - ((float)j) * offsetOnZ);

				CardSlots.Add(pos);
			}
		}
	}

	/// <summary>
	/// Same grid as landscape, but it uses the fixed portrait anchor and the portrait spacing and
	/// offset.
	/// </summary>
	protected override void CalculatePortraitLayout()
	{
		base.CalculatePortraitLayout();

		Vector3 BottomCards_WorldSpacePos = Camera.main.ViewportToWorldPoint(new Vector3(Portrait_BottomCards_ViewPortPos.x, Portrait_BottomCards_ViewPortPos.y, Camera.main.farClipPlane - offsetOnCameraFarClipPlane));

		for(int i = -3; i <= 4; i++)
		{
			for(int j = 0; j < 3; j++)
			{
				Vector3 pos = new Vector3( BottomCards_WorldSpacePos.x + ((float)i - 0.5f) * Portrait_horizontalSpace, 
					                       BottomCards_WorldSpacePos.y - ((float)j) * Portrait_verticalSpace * PortraitVerticalSpaceOffset, 
					                       BottomCards_WorldSpacePos.z - ((float)j) * offsetOnZ);
				CardSlots.Add(pos);
			}
		}

	}

}

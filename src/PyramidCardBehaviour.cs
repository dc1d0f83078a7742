/*
 * Controls a pyramid card. Its activity shows through the materials on two child renderers and
 * through a half-second eased scale between initScale and 95% of it. A move is valid when two card
 * values add up to 13. Block dims the card only for the first blocker. Selection turns on a glow
 * that StartBlink can flash until StopBlink or UnSelected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CardGameFramework;
using UnityEngine.UI;

public class PyramidCardBehaviour : CardBehaviour
{

	int blockIndex;
	public bool fromDeck;
	private int m_index;
	public Vector3 originalPosition;
  public Vector3 originalScale;
	public GameObject GlowObject;

	private Quaternion originalRotation;
	public Material activeFaceMat;
	public Material inactiveFaceMat;
	public Material inactiveMat;
	public Material activeMat;

	public RectTransform scoreBoard;

	/// <summary>
	/// Found in OnEnable: child 0 takes the active or inactive card material and child 1 the face
	/// material, so the card needs at least two children with renderers.
	/// </summary>
	private Renderer child0;
	private Renderer child1;

	public static Text floatingPoints;

	List<int> debugblockcards = new List<int>();
	

	void OnEnable()
	{
		// The stored position is reset to zero on every enable.
		originalPosition = Vector3.zero;
		child0 = transform.GetChild(0).GetComponent<Renderer>();
		child1 = transform.GetChild(1).GetComponent<Renderer>();
	}

	public override void Unblock ()
	{
		StartCoroutine(EnableActiveCard());
	}

	public override void SetCardActive (bool scaleUp = true)
	{
    Interactable = true;
		// With scaleUp false, only the materials change, immediately and without the scale
		// animation.
		if (scaleUp)
		{	
			StartCoroutine(EnableActiveCard ());
		}
		else
		{
			child0.material = activeMat;
			child1.material = activeFaceMat;
		}
	}

	public override void SetCardInActive (bool scaleDown = true)
	{
    Interactable = false;
		if (scaleDown)
		{
			StartCoroutine(DisableInactiveCards ());
		}
		else 
		{
			child0.material =  inactiveMat;
			child1.material = inactiveFaceMat;
		}
	}
	
	public override void Block ()
	{
	  // Only the first blocker starts the dimming; later blockers just raise the count.
	  if (numberOfBlockerCards == 0)
		{
			StartCoroutine (DisableInactiveCards ());
		}
		numberOfBlockerCards += 1;
	}

	IEnumerator DisableInactiveCards ()
	{	
		child0.material = inactiveMat;
		child1.material = inactiveFaceMat;
		Interactable = false;

		// For an initScale of (1, 1, 1) the card shrinks to (0.95, 0.95, 0.95).
		Vector3 inactiveScale = initScale * 0.95f;

		Vector3 startScale = transform.localScale;

		float t = 0;

		while (t <= 1)
		{
			// Dividing by 0.5 makes t pass 1 after about half a second. SmoothStep clamps t, so
			// the last frame lands exactly on the target scale.
			t += Time.deltaTime / 0.5f;
			float ratio = Mathf.SmoothStep(0, 1, t);
			transform.localScale = Vector3.Lerp(startScale, inactiveScale, ratio);
			yield return null;
		}
	}

	IEnumerator EnableActiveCard ()
	{
		child0.material = activeMat;
		child1.material = activeFaceMat;
		Interactable = true;

		Vector3 activeScale = initScale;

		Vector3 startScale = transform.localScale;
		float t = 0;


		while (t <= 1)
		{
			t += Time.deltaTime / 0.5f;
			float ratio = Mathf.SmoothStep(0, 1, t);
			transform.localScale = Vector3.Lerp(startScale, activeScale, ratio);
			yield return null;
		}
	}

	public override bool IsValidMove(Card moveToCar)
	{
		// Valid when the two values sum to 13; for example, values 6 and 7 pair up and 6 and 8 do
		// not.
		return GetCard().GetCardIntValue() + moveToCar.GetCardIntValue() == 13;
	}

	public override void Undo (List<ValidMoveInfo> info)
	{
		gameLogic.UndoValidMove(this, info);
	}

	public override void Selected()
	{
		base.Selected();
		GlowObject.SetActive(true);
	}

  /// <summary>
  /// Read by the Blink coroutine on each loop pass; clearing it ends the loop.
  /// </summary>
  bool blink = false;

	/// <summary>
	/// The glow toggles every quarter second after a half-second wait, until StopBlink clears the
	/// flag, also during the wait.
	/// </summary>
	IEnumerator Blink()
	{
		yield return new WaitForSeconds(0.5f);
		while (blink)
		{
			GlowObject.SetActive(!GlowObject.activeSelf);
			yield return new WaitForSeconds(0.25f);
		}
	}

	public void StartBlink ()
	{
    blink = true;
		StartCoroutine(Blink());
	}
	
	public void StopBlink()
	{
    blink = false;
		// Stopping leaves the glow on; UnSelected then turns it off.
		GlowObject.SetActive(true);
	}
	

	public override void UnSelected()
	{
		base.UnSelected();
		StopBlink();
		GlowObject.SetActive(false);
	}
}

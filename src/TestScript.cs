/*
 * Start runs two nested coroutines that each wait a frame and then log. Context menu commands give
 * MeshRenderer children whose names start with "Card" the opaque material and the other
 * MeshRenderer children the fade material, or flip this object with Utilities.FlipCard half a unit
 * along its negative right axis while turning 180 degrees about its up axis.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestScript : MonoBehaviour
{
	public AnimationCurve curve;
	public Material opaque;
	public Material fade;

	public float modifier;

	float duration = 2f;

	void Start ()
	{
		StartCoroutine(TestIenumerator_1());
	}

	IEnumerator TestIenumerator_1()
	{
		// Yielding a nested IEnumerator runs it to completion first, so "Call in 2" logs one frame
		// before "Call in 3".
		yield return TestIenumerator_2();
		yield return TestIenumerator_3();
	}

	IEnumerator TestIenumerator_2()
	{
		yield return null;
		Debug.Log("Call in 2");
	}

	IEnumerator TestIenumerator_3()
	{
		yield return null;
		Debug.Log("Call in 3");
	}

	[ContextMenu("AssignMaterial")]
	public void AssignMats()
	{
		foreach (Transform child in transform)
		{
			if (child.name.StartsWith("Card") && child.GetComponent<MeshRenderer>())
			{
				child.GetComponent<MeshRenderer>().material = opaque;
			}
			else if (child.GetComponent<MeshRenderer>())
			{
				child.GetComponent<MeshRenderer>().material = fade;
			}
		}
	}

	[ContextMenu("TestAnim")]
	public void TestAnim()
	{
		StartCoroutine(Utilities.FlipCard(transform, transform.position - transform.right * 0.5f, Quaternion.AngleAxis(180, transform.up), curve));
	}

	IEnumerator TestRotate()
	{
		float startTime = Time.time;
		float dif = Time.time - startTime;
		Quaternion initRotation = transform.rotation;
		while (dif <= duration)
		{
			transform.rotation = Quaternion.Slerp(initRotation, Quaternion.AngleAxis(-180, transform.up), dif / duration);

			dif = Time.time - startTime;
			yield return null;
		}
	}
}

/*
 * Shakes the camera whenever CardGamelogic raises its invalid-move event, listening only while
 * enabled. Each shake is a coroutine that nudges the position every frame for shakeDuration
 * seconds, and a shared counter lets overlapping shakes restore one saved position.
 */
namespace CardGameFramework
{
	using UnityEngine;
	using System.Collections;


	public class CameraBehaviour : MonoBehaviour 
	{
		

		public float shakeDuration;
		public Vector2 ShakeRange;
		Vector3 initPos;
		int runningShakes;

		void OnEnable ()
		{
			CardGamelogic.InValidMoveEvent += CardBehaviour_OnInValidMove;
		}

		void OnDisable ()
		{
			CardGamelogic.InValidMoveEvent -= CardBehaviour_OnInValidMove;
		}

		void CardBehaviour_OnInValidMove (CardGamelogic cgl)
		{
			ShakeEffect();
		 }


		public void ShakeEffect ()
		{
			StartCoroutine(StartShakeEffect());
		}

		/// <summary>
		/// Offsets accumulate each frame from the previous position; the last of overlapping shakes
		/// restores the position from before the first.
		/// </summary>
		IEnumerator StartShakeEffect ()
		{
			float startTime = Time.time; 
			// Starts at zero, so the loop runs for at least one frame even when shakeDuration is
			// 0.
			float dif = Time.time - startTime;


			if (runningShakes++ == 0)
				initPos = transform.position;

			while (dif <= shakeDuration)
			{
				// Each axis moves by a random value in ShakeRange scaled by 0.1; for a range of
				// (-1, 1) that is up to ±0.1 per frame, and z never changes.
				transform.position = transform.position + new Vector3( Random.Range(ShakeRange.x, ShakeRange.y)*0.1f, Random.Range(ShakeRange.x , ShakeRange.y)*0.1f, 0);
				dif = Time.time - startTime; 
				yield return null;
			}
			if (--runningShakes == 0)
				transform.position = initPos;
		}

    

  
  }
}

/*
 * Runs a repeating sheen on a UI element. After a 2.5 second delay it slides buttonEffect left at
 * speed units per second until it is cutoff units left of its start. It then snaps the element
 * back, waits 3 seconds and slides again. OnEnable starts the coroutine and OnDisable stops it, so
 * each enable restarts the first delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ButtonEffects : MonoBehaviour {

    public GameObject buttonEffect;
    private bool isMoving;
    /// <summary>
    /// Vector3.zero means the start has not been captured yet. The first run stores the element's
    /// world position, and later enables keep that value even if the object was disabled mid-slide.
    /// </summary>
    public Vector3 originalPos = Vector3.zero;
    private float speed = 450f;
    /// <summary>
    /// With speed 450 and cutoff 150, one sweep lasts about a third of a second.
    /// </summary>
    private float cutoff = 150f;
    private Coroutine sheenRoutine;

    private void OnEnable()
    {
        if (buttonEffect == null)
        {
            buttonEffect = gameObject.transform.gameObject;
        }
        isMoving = true;
        sheenRoutine = StartCoroutine(StartButtonSheen());
    }


    private void OnDisable()
    {
        if (sheenRoutine != null)
        {
            StopCoroutine(sheenRoutine);
            sheenRoutine = null;
        }
    }

    IEnumerator StartButtonSheen()
    {
        yield return new WaitForSeconds(2.5f);
        if (originalPos == Vector3.zero)
        {
            originalPos = buttonEffect.transform.position;
        }
        while (gameObject.activeSelf)
        {
            if (buttonEffect.GetComponent<Image>().rectTransform.position.x <= originalPos.x - cutoff)
            {
                isMoving = false;
                buttonEffect.transform.position = originalPos;
                yield return new WaitForSeconds(3f);
                isMoving = true;
            }

            if (isMoving)
            {
                buttonEffect.transform.Translate(-Vector3.right * speed * Time.deltaTime);
                yield return null;
            }
            
        }
    }
}

/*
 * Static helpers for card objects: a layer-index lookup and three coroutines that move and rotate
 * a Transform frame by frame. Each coroutine stops if the Transform is destroyed, snaps a
 * surviving Transform to the target position, then runs the optional callback. They must be
 * started with StartCoroutine or yielded from another coroutine.
 */
using UnityEngine;
using System.Collections;

public static class Utilities
{
    public static int GetLayerNumber(LayerMask layerMask)
    {
        // Counts how often the mask halves before reaching 1, giving the index of its highest set
        // bit: 256 gives 8. Masks 0 and 1 give 0, and a mask with bit 31 set is negative and also
        // gives 0.
        var layerNumber = 0;
        var layer = layerMask.value;
        while (layer > 1)
        {
            layer = layer / 2;
            layerNumber++;
        }

        return layerNumber;
    }

    /**
     * Animate a card translation and rotaion using Keyframe array and Animation Curve
     */
    public static IEnumerator FlipCard(Transform currentTransform, Vector3 newPosition, Quaternion newRotation, AnimationCurve curve, System.Action callback = null)
    {
        var startTime = Time.time;
        var currentAnimationTime = Time.time - startTime;
        // The duration is the time of the curve's last key, and keys[1] splits the flip, so the
        // curve needs at least two keys. With keys at 0, 0.3 and 1.0, the card rises until 0.3,
        // starting to turn at 0.15, then moves to the target over the remaining 0.7.
        var lastIndex = curve.keys.Length - 1;
        var animationDuration = curve.keys[lastIndex].time;
        var initPos = currentTransform.position;
        var initRotation = currentTransform.rotation;
        while (currentAnimationTime <= animationDuration)
        {
            if (currentTransform == null)
                break;

            var pos = currentTransform.position;
            if (currentAnimationTime < curve.keys[1].time)
            {
                // Position is read from the transform each frame, so these z offsets add up across
                // frames.
                pos.z -= curve.Evaluate(currentAnimationTime) * 0.01f;
                // Rotation progress is measured against the whole duration, so the card is only
                // part-way turned when the second phase snaps it to newRotation.
                if (currentAnimationTime > curve.keys[1].time * 0.5f)
                    currentTransform.rotation = Quaternion.Slerp(initRotation, newRotation, currentAnimationTime / animationDuration);
            }
            else
            {
                currentTransform.rotation = newRotation;
                var startLerp = curve.keys[1].time;
                var dif = currentAnimationTime - startLerp;
                var amount = animationDuration - startLerp;
                // Lerping from the current position rather than the start makes each frame close a
                // share of the remaining distance.
                pos = Vector3.Lerp(pos, newPosition, dif / amount);
            }
            if (currentTransform != null)
                currentTransform.position = pos;
            
            currentAnimationTime = Time.time - startTime;
            yield return null;
        }

        if (currentTransform != null)
            currentTransform.position = newPosition;

        if (callback != null)
            callback();
    }

    /**
     * Moves the card to a new position over a given time.
     */
    public static IEnumerator MoveCard(Transform currentTransform, Vector3 newPosition, float moveDuration, System.Action callback = null, AnimationCurve curve = null)
    {
        var t = 0.0f;
        var initPos = currentTransform.position;
        // The loop stops when the object is destroyed mid-move; the callback still runs.
        while (t <= 1.0f && currentTransform != null)
        {
            // t grows by the fraction of moveDuration each frame took: 0.5 seconds at 60 fps takes
            // about 30 frames. Without a curve, SmoothStep clamps t, and a duration of 0 makes t
            // infinite, so the move ends after one frame.
            t += Time.deltaTime / moveDuration;
            float ratio = curve == null ? Mathf.SmoothStep(0.0f, 1.0f, t) : curve.Evaluate(t);
            currentTransform.position = Vector3.Lerp(initPos, newPosition, ratio);
            yield return null;
        }
        if (currentTransform != null)
            currentTransform.position = newPosition;

        if (callback != null)
            callback();
    }

    /**
	 * After a delay, moves the card slightly for a visual effect. The final position is at the 
	 * end of this coroutine.
	 */
    public static IEnumerator MoveCardSlightRotation(Transform currentTransform, Vector3 newPosition, float offsetZAngle, float moveDuration, System.Action callback = null)
    {
        float startTime = Time.time;
        float dif = Time.time - startTime;
        var initPos = currentTransform.position;
        Quaternion initRotation = currentTransform.rotation;
        // The offset rotates about the object's current forward axis in world space; only position
        // is snapped at the end, so rotation keeps its last interpolated value.
        Quaternion desiredRotation = Quaternion.AngleAxis(offsetZAngle, currentTransform.forward) * currentTransform.rotation;

        while (dif <= moveDuration && currentTransform != null)
        {
            float ratio = dif / moveDuration;
            currentTransform.position = Vector3.Lerp(initPos, newPosition, ratio);
            currentTransform.rotation = Quaternion.Slerp(initRotation, desiredRotation, ratio);

            dif = Time.time - startTime;
            // WaitForEndOfFrame resumes after the frame has rendered, so each update shows on the
            // next frame.
            yield return new WaitForEndOfFrame();
        }

        if (currentTransform != null)
            currentTransform.position = newPosition;

        if (callback != null)
            callback();
    }
}

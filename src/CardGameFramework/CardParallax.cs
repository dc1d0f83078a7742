/*
 * Shifts one visual part of a card sideways as the device tilts, giving a parallax look. On Start
 * each part records its resting local position and subscribes to the tilt, no-tilt and
 * deal-finished events. When dealing ends, it picks a strength factor from its horizontal screen
 * position. Each tilt then moves it by the layout's ratio for that part times that factor and
 * clamps the result, and no-tilt events ease it back toward rest. The game logic reference is
 * static and shared by every instance.
 */
using UnityEngine;
using System.Collections;

namespace CardGameFramework
{
    public class CardParallax : MonoBehaviour
    {
        public CardComponentType myType;
        Vector3 initLocalPosition;
        /// <summary>
        /// Looked up once by the first instance to start; later instances reuse it.
        /// </summary>
        static CardGamelogic gameLogic;
        public float offsetAmount;
        IEnumerator currentCoroutine;

        /// <summary>
        /// Set in CalculateOffsetBaseOnScreenPort; it scales both the tilt step and the clamp
        /// range.
        /// </summary>
        public float OffsetValueBasedOnViewPortPos;

        public enum CardComponentType
        {
            LargeSuit,
            SmallSuit,
            CardNumber,
            Face,    
            SuitForTen
        }

        void Start()
        {
            initLocalPosition = transform.localPosition;

            if(gameLogic == null)
            {
                gameLogic = FindObjectOfType<CardGamelogic>();
            }

            // Subscribed in Start and removed in OnDestroy, so a disabled and re-enabled part still
            // follows the tilt.
            TiltDeviceController.OnTiltLeftRight += OnTiltLeftRight;
            TiltDeviceController.OnNonTilt += ResetPosition;
            CardGamelogic.FinishDealCardsEvent += CalculateOffsetBaseOnScreenPort;
        }

        private void OnDestroy()
        {
            TiltDeviceController.OnTiltLeftRight -= OnTiltLeftRight;
            TiltDeviceController.OnNonTilt -= ResetPosition;
            CardGamelogic.FinishDealCardsEvent -= CalculateOffsetBaseOnScreenPort;
        }

        /// <summary>
        /// Viewport x runs from 0 to 1 across the screen. Below 0.2 or above 0.8 gets the edge
        /// scale, 0.45 to 0.55 the center scale, and anything else, for example 0.3 or 0.7, the
        /// between scale.
        /// </summary>
        void CalculateOffsetBaseOnScreenPort(CardGamelogic cgl)
        {
            Vector3 viewportPos = Camera.main.WorldToViewportPoint(transform.position);

            if(viewportPos.x< 0.2f || viewportPos.x> 0.8f)
            {
                OffsetValueBasedOnViewPortPos = TiltDeviceController.EdgeCardsScale; // Scale for 2 edge cards of a row
            }
            else if(viewportPos.x >= 0.45f && viewportPos.x <= 0.55f)
            {
                OffsetValueBasedOnViewPortPos = TiltDeviceController.CenterCardsScale; // Scale for center cards of a row
            }
            else
            {
                OffsetValueBasedOnViewPortPos = TiltDeviceController.BetweenCardScale; // Scale for inner cards of a row
            }
         
        }
        void ResetPosition()
        {
            // Each call closes a fraction Time.deltaTime * ReturnSpeed of the remaining gap. A
            // fraction of 0.1, for example, leaves 90 percent of the gap, so the part nears rest
            // ever more slowly rather than in a fixed time.
            transform.localPosition = Vector3.Lerp(transform.localPosition, initLocalPosition, Time.deltaTime * TiltDeviceController.ReturnSpeed);
        }

        void OnTiltLeftRight(float tiltAmount)
        {
            // The step is the layout ratio for this part times the tilt amount times the frame
            // time times the screen-position factor, applied along the part's right axis; clamping
            // follows at once, so the part ends each tilt inside its band.
            transform.localPosition += transform.right * GetOffsetRation(myType, gameLogic.GetGameLayout()) * tiltAmount * Time.deltaTime * OffsetValueBasedOnViewPortPos;
            CapParallaxMovement();
        }

        /// <summary>
        /// Face uses the large-suit ratio, and SmallSuit and SuitForTen share the small-suit ratio;
        /// any other value gives 0, which means no movement.
        /// </summary>
        float GetOffsetRation(CardComponentType myType, CardGameLayout layout)
        {
            switch (myType)
            {
                case CardComponentType.LargeSuit:
                    return layout.LargeSuitOffset;
                case CardComponentType.Face:
                    return layout.LargeSuitOffset;
                case CardComponentType.SmallSuit:
                case CardComponentType.SuitForTen :
                    return layout.SmallSuitOffset;
                case CardComponentType.CardNumber:
                    return layout.CardNumberOffset;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Eases from the current position to rest over animDuration seconds with SmoothStep.
        /// SmoothStep clamps t, so the last frame lands exactly on initLocalPosition, and a zero
        /// duration makes t infinite so the part snaps back in one frame.
        /// </summary>
        IEnumerator GoBackToInitPosCoroutine(float animDuration)
        {
            float t = 0f;
            Vector3 pos = transform.localPosition;
            while (t <= 1f)
            {
                t += Time.deltaTime / animDuration;
                transform.localPosition = Vector3.Lerp(pos, initLocalPosition, Mathf.SmoothStep(0f, 1f, t));
                yield return null;
            }
        }

        /// <summary>
        /// Only x is limited. Most bands are symmetric and scale with the screen factor; LargeSuit
        /// with a factor of 2, for example, stays within plus or minus 0.02. SuitForTen is held to
        /// the fixed range -0.06 to -0.05 whatever the factor.
        /// </summary>
        void CapParallaxMovement()
        {
            Vector3 localPos = transform.localPosition;

            switch (myType)
            {
                case CardComponentType.LargeSuit:
                    localPos.x = Mathf.Clamp(localPos.x, -0.01f* OffsetValueBasedOnViewPortPos, 0.01f* OffsetValueBasedOnViewPortPos);
                    break;
                case CardComponentType.SmallSuit:
                    localPos.x = Mathf.Clamp(localPos.x, -0.005f* OffsetValueBasedOnViewPortPos, 0.005f* OffsetValueBasedOnViewPortPos);
                    break;
                case CardComponentType.CardNumber:
                    localPos.x = Mathf.Clamp(localPos.x, -0.007f* OffsetValueBasedOnViewPortPos, 0.007f* OffsetValueBasedOnViewPortPos);
                    break;
                case CardComponentType.SuitForTen:
                    localPos.x = Mathf.Clamp(localPos.x, -0.06f, -0.05f);
                    break;
                case CardComponentType.Face:
                    localPos.x = Mathf.Clamp(localPos.x, -0.001f* OffsetValueBasedOnViewPortPos, 0.001f* OffsetValueBasedOnViewPortPos);
                    break;
                default:
                    break;
            }
            transform.localPosition = localPos;
        }
    }
}

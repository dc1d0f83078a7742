/*
 * Plays particle effects for cards: one-shot bursts at a pile or on a card, and a trail of pooled
 * particle systems that follows a moving card. While enabled, the component publishes itself as
 * the static Instance and listens to CardBehaviour.OnDragEvent, so drag trails appear without any
 * caller. Every trail request shares previousCardPosition as a distance throttle. Stopped systems
 * are reused before new ones are instantiated. The material for each trail is chosen by the card's
 * suit index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace CardGameFramework
{
    public class CardGameParticles : MonoBehaviour
    {
        /// <summary>
        /// Indexed by the card suit cast to int. StartShowCardParticle plays from this array when
        /// num is 1 and from particleForCard2 when num is 2.
        /// </summary>
        [Tooltip("Order is specified in Card.CardType")]
        public ParticleSystem[] particleForCard1;

        public ParticleSystem[] particleForCard2;

        public ParticleSystem particleOnPile;

        public ParticleSystem TrailParticle;

        [Tooltip("Order is specified in Card.CardType")]
        public Material[] dragParticleMat;

        [Tooltip("Order is specified in Card.CardType")]
        public Material[] ToPileTrailParticleMat;

        /// <summary>
        /// The x and y values bound the random threshold for drag trails. The threshold is compared
        /// with a squared distance, so a range of (0.04, 0.09) means the card must move about 0.2
        /// to 0.3 units between emissions.
        /// </summary>
        public Vector2 TriggerDragParticleDistance;

        /// <summary>
        /// The last position where any trail was emitted. Drag, regular and gold trails all share
        /// it.
        /// </summary>
        private Vector3 previousCardPosition = Vector3.zero;
        public float TriggerTrailToMoveParticleDistance = 0.01f;
        /// <summary>
        /// Cap on the pool. A new system is instantiated only while the pool count is not above
        /// this value.
        /// </summary>
        private int MaxTrailParticle = 20;
        private List<ParticleSystem> dragParticleList = new List<ParticleSystem>();

        public void ShowOnPileParticle(Vector3 shownPos, Action callback = null)
        {
            particleOnPile.transform.position = shownPos;
            particleOnPile.Play();
            // The callback runs right after Play, without waiting for the effect to end.
            if (callback != null)
                callback();
        }

        public void ShowCardParticle(CardBehaviour card, Action callback, int num = 1)
        {
            StartCoroutine(StartShowCardParticle(card, callback, num));
        }

        public IEnumerator StartShowCardParticle(CardBehaviour card, Action callback = null, int num = 1)
        {
            if (particleForCard1 == null || particleForCard1.Length == 0)
            {
                Debug.LogError("Unassigned particle prefabs");
                yield break;
            }

            int index = (int)card.GetCard().GetCardSuit();

            // Any num other than 1 or 2 plays nothing, and the callback still runs at once.
            if (num == 1)
            {
                particleForCard1[index].transform.position = card.transform.position;
                particleForCard1[index].Play();
                // Waiting until the system stops makes the callback fire after the burst finishes
                // rather than when it starts.
                yield return new WaitUntil(() => particleForCard1[index].isStopped);
            }
            else if (num == 2)
            {
                particleForCard2[index].transform.position = card.transform.position;
                particleForCard2[index].Play();
                yield return new WaitUntil(() => particleForCard2[index].isStopped);
            }

            if (callback != null)
            {
                callback();
            }
        }

        public static CardGameParticles Instance;


        void OnEnable()
        {
            Instance = this;
            // Subscribing here and unsubscribing in OnDisable means a disabled component gets no
            // drag events.
            CardBehaviour.OnDragEvent += ShowTrailParticleOnDrag;
        }

        void OnDisable()
        {
            Instance = null;
            CardBehaviour.OnDragEvent -= ShowTrailParticleOnDrag;
        }

        void ShowTrailParticleOnDrag(GameObject card)
        {
            // A new random threshold is drawn on every drag event, so emission spacing varies
            // along the drag.
            float triggerDistance = UnityEngine.Random.Range(TriggerDragParticleDistance.x, TriggerDragParticleDistance.y);
            ShowTrailParticle(card, dragParticleMat, triggerDistance, Vector3.zero);
        }

        public void ShowRegularSuitParticle(GameObject card, float triggerDistance)
        {
            ShowTrailParticle(card, dragParticleMat, triggerDistance, Vector3.zero);
        }

        public void ShowGoldParticle(GameObject card, float triggerDistance, Vector3 offset)
        {
            ShowTrailParticle(card, ToPileTrailParticleMat, triggerDistance, offset);
        }

        void ShowTrailParticle(GameObject cardObject, Material[] mat, float triggerDistance, Vector3 offset)
        {
            // The squared distance avoids a square root, which is why the thresholds are squared
            // values.
            float curDistance = Vector3.SqrMagnitude(cardObject.transform.position - previousCardPosition);
            if (curDistance < triggerDistance)
            {
                return;
            }

            // The position is updated before the pool check. When the pool is full, the emission
            // is skipped but the throttle still moves on.
            previousCardPosition = cardObject.transform.position;
            CardBehaviour realCb = cardObject.GetComponent<CardBehaviour>();
            // Without a CardBehaviour, the integer Random.Range excludes the upper bound, so only
            // indices 0 to 2 are picked.
            int index = (realCb != null) ? realCb.GetCard().GetCardSuitIntValue() : UnityEngine.Random.Range(0, 3);
            ParticleSystem nextPs = GetFreeParticle();
            if (nextPs == null)
            {
                if (dragParticleList.Count > MaxTrailParticle)
                {
                    return;
                }
                nextPs = Instantiate(TrailParticle, Vector3.zero, Quaternion.identity) as ParticleSystem;
                // Pooled systems are parented under this component rather than under the card, so
                // they stay where they were emitted.
                nextPs.transform.SetParent(transform);
                dragParticleList.Add(nextPs);
            }
            nextPs.transform.position = cardObject.transform.position + offset;

            nextPs.GetComponent<ParticleSystemRenderer>().material = mat[index];
            nextPs.Play();
        }

        ParticleSystem GetFreeParticle()
        {
            foreach (var ps in dragParticleList)
            {
                // A stopped system counts as free. The first free one found in list order is
                // reused.
                if (ps.isStopped)
                {
                    return ps;
                }
            }
            return null;
        }

        void AssignParticleMaterial(ParticleRenderer renderer, Material mat)
        {
            renderer.material = mat;
        }
    }
}

/*
 * Drives one card object: it links a Card model to the game logic and to the list the card
 * currently sits in, turns press, drag and release input into calls on gameLogic, and animates
 * flips and moves with coroutines. Input runs OnMouseDown (records the press), then OnMouseDrag
 * (starts and follows the drag), then OnMouseUp or OnMouseUpAsButton (drop or tap).
 * gameLogic.isCardMoving is set while this card drags, and it stops other cards from taking a
 * press. initPosition is stored when a drag starts and is read later to send the card back.
 * Blocking counts decide whether a card may move, and most virtual members are empty defaults.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;

namespace CardGameFramework
{
    public class CardBehaviour : MonoBehaviour
    {

        #region CardBehaviour EventProperty

        public event Action FinishAnimationEvent;

        public static event Action<CardBehaviour> OnValidMove;

        public static event Action<CardBehaviour> OnInValidMove;

        public static event Action<GameObject> OnDragEvent;

        public static event Action<CardBehaviour> OnEndDragEvent;

        public static event Action<CardBehaviour, bool> OnCardMoving;

        public static event Action OnMoveToPile;
        #endregion
        #region public var
        public Vector3 positionOnPile;
        public List<CardBehaviour> BlockedCards = new List<CardBehaviour>();
        public CardBehaviour m_parentCard;
        /// <summary>
        /// Changing the parent clears the old parent's childCard so it stops pointing here; the new
        /// parent's childCard is not set by this setter.
        /// </summary>
        public CardBehaviour parentCard { get { return m_parentCard; } set { if (value != m_parentCard && m_parentCard != null) { m_parentCard.childCard = null; } m_parentCard = value; } }
        public CardBehaviour childCard;
        public int blockerCardsCount; // On the Tableau Shuffle card, how many cards are blocking them
        /// <summary>
        /// Only the upper end is clamped: setting 3 stores 2.
        /// </summary>
        public int numberOfBlockerCards
        {
            get { return blockerCardsCount; }
            set
            {
                blockerCardsCount = value;
                if (blockerCardsCount > 2)
                {
                    blockerCardsCount = 2;
                }
            }
        }
        public bool isInTransition;
        public bool isDebugMode;
        public int m_cardslot = -1;

        public List<ValidMoveInfo> validMoveInfo = new List<ValidMoveInfo>();

        public List<Vector3> positionHistory = new List<Vector3>();
        #endregion
        #region private var

        protected Card m_card;
        public CardGamelogic gameLogic;
        public List<CardBehaviour> myCardList;

        private int TapCardTrigger, DragCardTrigger;
        private Animator animator;

        public int indexOnTableCards;

        public int CardSlot
        {
            // -1 : on deck
            // 0 : on the pile / talon card
            // 1,2,3,4 : foundation card
            // 7,8,9,10,11,12,13 : on the table
            // 17,18,19,20,21,22,23 : table cards + foundation cards
            // 30: temporary added on the table
            // Cell card : while playing freecell
            // 31,32,33,34,35,36,37 : table cards + freecell cards
            get { return m_cardslot; }
            // The new slot is pushed down the child chain recursively, each level adding 7:
            // setting 10 gives the child 17 and that child's child 24.
            set {
                m_cardslot = value;
                if (childCard != null)
                {
                    childCard.CardSlot = value + 7;
                }
            }
        }

        /// <summary>
        /// Null when no drag is under way; MoveBackToOriginalPosition reads .Value, so it needs a
        /// value stored by a drag that has started.
        /// </summary>
        private Vector3? initPosition = null;
        private bool m_drag;

        public bool m_interactable = true;

        private Vector2? mouseEnterPos;
        private float startTimeMouseEnter = -1;

        private Vector3 previousMousePos = Vector3.zero;

        public float halfWidth, halfHeight;

        public Vector3 initScale;
        private Vector3 maxScale;
        /// <summary>
        /// Static, so all cards share it; Start fills it only while it is still 0, and every press
        /// overwrites it.
        /// </summary>
        private static float initScaleMag = 0;
        #endregion
        #region CardBehaviourPublicMethod

        /// <summary>
        /// Only stores the references; the card is not added to mylist here.
        /// </summary>
        public void AssignCard(Card assignedCard, CardGamelogic logic, List<CardBehaviour> mylist)
        {
            gameLogic = logic;
            m_card = assignedCard;
            myCardList = mylist;
        }
        /// <summary>
        /// Appends without checking for duplicates, so calling it twice puts the card in the list
        /// twice.
        /// </summary>
        public void AddCardToList(List<CardBehaviour> list)
        {
            myCardList = list;
            list.Add(this);
        }

        /// <summary>
        /// Refuses, with an error log, unless the card already belongs to this list; myCardList
        /// still points at the list afterwards, so GetCurrentIndexInMyCardList then returns -1.
        /// </summary>
        public void RemoveCardFromList(List<CardBehaviour> list)
        {
            if(myCardList != list)
            {
                Debug.LogError("card has wrong list");
                return;
            }
            myCardList = list;
            list.Remove(this);
        }

        public virtual bool CanMove()
        {
            return numberOfBlockerCards == 0;
        }

        public virtual bool IsValidMove(Card moveToCar)
        {
            return true;
        }

        public virtual Vector3? FindValidPositionToMove()
        {
            return null;
        }
        public virtual Card GetCard()
        {
            return m_card;
        }
        public virtual void Selected()
        {
        }

        public virtual void UnSelected()
        {
        }

        public virtual Vector3 GetSlotPosition(int slot)
        {
            return Vector3.zero;
        }

        public virtual void OnFinishDealCard(List<CardBehaviour> _list)
        {

        }

        /// <summary>
        /// Setting true enables the collider, but setting false leaves the collider as it was; the
        /// input handlers check the flag themselves.
        /// </summary>
        public bool Interactable
        {
            get { return m_interactable; }
            set
            {
                m_interactable = value;
                if (value)
                {
                    this.GetComponent<Collider>().enabled = m_interactable;
                }
            }
        }

        #endregion

        #region CardBehaviourProtectedMethod

        protected virtual bool OnEndDrag(CardBehaviour collideCard)
        {
            return true;
        }

        protected virtual bool OnTap()
        {
            return true;
        }

        /// <summary>
        /// The setter acts only on a change. On start it plays the tap sound, notifies gameLogic,
        /// records the current position in positionHistory and initPosition, and hides the cursor.
        /// On end it keeps initPosition if isInTransition is set, so a move back can still read it.
        /// </summary>
        bool IsDrag
        {
            get { return m_drag; }
            set
            {
                // Only do something if its a new value
                if (value == m_drag)
                    return;

                m_drag = value;
                if (m_drag)
                {
                    SoundController.Instance.PlaySound(SoundController.Instance.tapCardSound, 0.4f);
                    gameLogic.OnBeginDragCard(this);
                    Selected();
                    positionHistory.Add(transform.position);
                    initPosition = transform.position;
                    Cursor.visible = false;
                }
                else
                {
                    Cursor.visible = true;
                    UnSelected();
                    if (!isInTransition)
                        initPosition = null;
                }
            }
        }

        /// <summary>
        /// Unity calls this when the press is released over the same collider. A card that is not
        /// interactable plays the blocked-tap sound instead, and a release that ends a drag does
        /// not count as a tap unless isDebugMode is set.
        /// </summary>
        void OnMouseUpAsButton()
        {
            if (!Interactable)
            {
                SoundController.Instance.PlaySound(SoundController.Instance.tapBlockCardSound, 0.4f);
                return;
            }
            if (isInTransition || (IsDrag && !isDebugMode))
                return;
            gameLogic.OnTapCard(this);
        }

        /// <summary>
        /// Does nothing unless a drag was started. OnEndDragCard runs before IsDrag is cleared, so
        /// initPosition is still set while gameLogic handles the drop, and it stays set afterwards
        /// only if isInTransition is true by then.
        /// </summary>
        public void OnMouseUp()
        {
            if (!Interactable || isInTransition || !IsDrag)
            {
                return;
            }
            Debug.Log("Mouse Up");
            mouseEnterPos = null;
            transform.localScale = initScale;
            startTimeMouseEnter = -1;
            previousMousePos = Vector3.zero;
            gameLogic.isCardMoving = false;
            gameLogic.OnEndDragCard(this);
            IsDrag = false;
        }

        /// <summary>
        /// Records the press without starting a drag. It refuses while another card is moving or
        /// this card is blocked, and it caps drag growth at 1.2 times the current scale.
        /// </summary>
        void OnMouseDown()
        {
            if (!Interactable || gameLogic.isCardMoving)
            {
                return;
            }
            if (isInTransition || !CanMove())
            {
                return;
            }
            initScale = transform.localScale;
            maxScale = transform.localScale * 1.2f;
            initScaleMag = initScale.magnitude;
            mouseEnterPos = GetTouchInput();
            startTimeMouseEnter = Time.time;
        }

        /// <summary>
        /// Before dragging, a drag starts once the press has been held for more than 0.5 s, or once
        /// the touch has moved 17 pixels or more. For example, a 10-pixel move at 0.3 s returns,
        /// while the same move at 0.6 s starts the drag. After that, both checks are skipped.
        /// </summary>
        public void OnMouseDrag()
        {
            if (!Interactable) return;
            if (isInTransition || mouseEnterPos == null)
            {
                return;
            }
            Vector2 curreMousePos = GetTouchInput();
            if (!IsDrag && startTimeMouseEnter != -1 && Time.time - startTimeMouseEnter > 0.5f)
            {
                startTimeMouseEnter = Time.time;
            }
            else if (!IsDrag && Vector3.Distance((Vector3)curreMousePos, (Vector3)mouseEnterPos) < 17)
            {
                return;
            }

            gameLogic.isCardMoving = true;
            IsDrag = true;
            // Screen-pixel movement since the last frame, used only to choose the drag scale.
            Vector2 posOffset = curreMousePos - (Vector2)mouseEnterPos;
            mouseEnterPos = curreMousePos;
            // Only the x and y change of this world point is applied, so the depth passed in does
            // not move the card in z.
            Vector3 positionOnScreen = Camera.main.ScreenToWorldPoint(new Vector3(curreMousePos.x, curreMousePos.y, Camera.main.farClipPlane));
            Vector3 adjustPosOffSet;
            // first time trigger
            if (previousMousePos == Vector3.zero)
            {
                previousMousePos = positionOnScreen;
                adjustPosOffSet = Vector3.zero;
                transform.position = new Vector3(transform.position.x, transform.position.y, initPosition.Value.z - 0.3f);
            }
            else
            {
                adjustPosOffSet = positionOnScreen - previousMousePos;
                previousMousePos = positionOnScreen;
            }

            transform.position += new Vector3(adjustPosOffSet.x, adjustPosOffSet.y, 0);

            ScaleBaseOnMoveSpeed(posOffset, gameLogic.GetGameLayout().TriggerScaleMag, gameLogic.GetGameLayout().ScaleCardOffset);

            if (OnDragEvent != null)
            {
                OnDragEvent(gameObject);
            }
        }

        /// <summary>
        /// Grows the card while it moves fast and restores it when it slows. With v = (10, 0) and
        /// checkMag 50, the squared length 100 exceeds 50, so x grows by 10 × scaleOffset and y
        /// stays put. Both axes are clamped between initScale and maxScale, and z is never changed.
        /// </summary>
        void ScaleBaseOnMoveSpeed(Vector2 v, float checkMag, float scaleOffset)
        {
            if (v.sqrMagnitude > checkMag)
            {
                Vector3 scaleV = transform.localScale + new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), 0) * scaleOffset;
                scaleV.x = Mathf.Clamp(scaleV.x, initScale.x, maxScale.x);
                scaleV.y = Mathf.Clamp(scaleV.y, initScale.y, maxScale.y);
                transform.localScale = scaleV;
            }
            else
            {
                transform.localScale = initScale;
            }
        }

        public void Start()
        {
            animator = GetComponent<Animator>();
            initScale = transform.localScale;
            if (initScaleMag == 0)
            {
                initScaleMag = initScale.magnitude;
            }
            // Half extents come from the BoxCollider's size and are used as the card's rectangle
            // in the overlap tests.
            halfWidth = GetComponent<BoxCollider>().size.x / 2;
            halfHeight = GetComponent<BoxCollider>().size.y / 2;
        }

        /// <summary>
        /// Axis-aligned overlap test that treats the slot as a rectangle the same size as this
        /// card, with y growing upward. Edges that touch count as overlap: with halfWidth 1, a card
        /// at x 0 and a slot at x 2 share the edge x = 1, and the test passes on x.
        /// </summary>
        public bool IsCollide(Vector3 slotPosition)
        {
            Vector2 myTopLeft = GetTopLeftCoord();
            Vector2 myBottomRight = GetBottomRightCoord();

            Vector2 otherTopLeft = new Vector2(slotPosition.x - halfWidth, slotPosition.y + halfHeight);
            Vector2 otherBottomRight = new Vector2(slotPosition.x + halfWidth, slotPosition.y - halfHeight);

            if (myTopLeft.x > otherBottomRight.x || otherTopLeft.x > myBottomRight.x)
            {
                return false;
            }

            if (myTopLeft.y < otherBottomRight.y || otherTopLeft.y < myBottomRight.y)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same test against another card's own rectangle; a size mismatch is only logged, and the
        /// test still runs with each card's extents.
        /// </summary>
        public bool IsCollide(CardBehaviour otherCard)
        {
            if (halfWidth != otherCard.halfWidth || halfHeight != otherCard.halfHeight)
            {
                Debug.LogError("Width is different. Check collider setting");
            }

            Vector2 myTopLeft = GetTopLeftCoord();
            Vector2 myBottomRight = GetBottomRightCoord();

            Vector2 otherTopLeft = otherCard.GetTopLeftCoord();
            Vector2 otherBottomRight = otherCard.GetBottomRightCoord();

            if (myTopLeft.x > otherBottomRight.x || otherTopLeft.x > myBottomRight.x)
            {
                return false;
            }
            if (myTopLeft.y < otherBottomRight.y || otherTopLeft.y < myBottomRight.y)
            {
                return false;
            }
            return true;
        }

        Vector2 GetTopLeftCoord()
        {
            return new Vector2(transform.position.x - halfWidth, transform.position.y + halfHeight);
        }

        Vector2 GetBottomRightCoord()
        {
            return new Vector2(transform.position.x + halfWidth, transform.position.y - halfHeight);
        }

        public void PlayInvalidAnimation(int TapOrDragTrigger)
        {
            animator.SetTrigger(TapOrDragTrigger);
        }

        /// <summary>
        /// Sends the card back to its drag start over 0.15 s; when the move ends, the callback
        /// clears isInTransition and initPosition.
        /// </summary>
        public void MoveBackToOriginalPosition()
        {
            Vector3 finalPositon = initPosition.Value;
            StartCoroutine(MoveCardCoroutine(finalPositon, 0.15f, null, false, delegate
            {
                isInTransition = false;
                initPosition = null;
            }));
        }

        /// <summary>
        /// Releases blocked cards from last to first, then raises the static OnMoveToPile. Entries
        /// stay in BlockedCards, because RemoveBlockedCard only changes counts.
        /// </summary>
        public virtual void MoveToPile(float moveDuration)
        {
            if (BlockedCards != null && BlockedCards.Count > 0)
            {
                int cardCount = BlockedCards.Count;
                for (int i = cardCount - 1; i >= 0; i--)
                {
                    RemoveBlockedCard(BlockedCards[i]);
                }
            }
            if (OnMoveToPile != null)
                OnMoveToPile();
        }

        public virtual void MoveToCard(CardBehaviour cardPosition, float moveDuration)
        {
        }

        /// <summary>
        /// Raises the blocked card's count, which its setter caps at 2, and records the card so
        /// MoveToPile can release it later.
        /// </summary>
        public virtual void AddBlockedCard(CardBehaviour card)
        {
            if (BlockedCards == null)
            {
                BlockedCards = new List<CardBehaviour>();
            }
            card.numberOfBlockerCards += 1;
            BlockedCards.Add(card);

        }

        /// <summary>
        /// Unblock is called only when the count lands exactly on 0.
        /// </summary>
        public virtual void RemoveBlockedCard(CardBehaviour card)
        {
            card.numberOfBlockerCards -= 1;
            if (card.numberOfBlockerCards == 0)
            {
                card.Unblock();
            }
        }

        public virtual void Unblock()
        {
        }

        public virtual void Block()
        {
        }

        #endregion

        #region CardAnimationMethod

        Vector2 GetTouchInput()
        {
            // Reads the first touch's position in screen pixels, the same units as the 17-pixel
            // drag threshold.
            return Input.GetTouch(0).position;
        }

        /// <summary>
        /// Runs the flip and then the move one after the other, and calls the callback only after
        /// both finish.
        /// </summary>
        public IEnumerator PlayDealingCardAnimation(Vector3 finalPosition, Vector3 positionWhenCompletedFlip, Quaternion finalRotation, float flipDuration, float moveDuration, AnimationCurve curve = null, Action callback = null)
        {
            yield return StartCoroutine(FlipCardCoroutine(positionWhenCompletedFlip, finalRotation, flipDuration, curve));
            yield return StartCoroutine(MoveCardCoroutine(finalPosition, moveDuration, curve));
            if (callback != null)
            {
                callback();
            }
        }

        /// <summary>
        /// coroutine function used when card is flipped
        /// </summary>
        public IEnumerator FlipCardCoroutine(Vector3 finalPosition, Quaternion finalRotation, float animationDuration, AnimationCurve curve = null, Action callBack = null, bool disableAnimatorAfterFinish = false)
        {
            // The Animator is turned off so it cannot override the position and rotation set by
            // hand below. The local initPosition hides the field, so the drag start point is left
            // alone.
            this.GetComponent<Animator>().enabled = false;
            float t = 0;
            Vector3 initPosition = transform.position;
            Quaternion initRotation = transform.rotation;
            Vector3 temp = transform.position;
            SoundController.Instance.PlayDrawOneCardSound(0.2f);
            while (t <= 1)
            {
                // t rises by the frame time over the duration: at 60 fps and 0.14 s it rises by
                // about 0.12 a frame, so the loop takes about nine frames. The final pass can push
                // t past 1, which SmoothStep clamps to a ratio of 1.
                t += Time.deltaTime / animationDuration;
                float ratio = curve != null ? curve.Evaluate(t) : Mathf.SmoothStep(0, 1, t);
                transform.position = Vector3.Lerp(initPosition, finalPosition, ratio);
                transform.rotation = Quaternion.Slerp(initRotation, finalRotation, ratio);
                yield return null;
            }
            if (callBack != null) callBack();
            if (!disableAnimatorAfterFinish)
                this.GetComponent<Animator>().enabled = true;
        }

        public IEnumerator MoveCardCoroutine(Vector3 finalPosition, float animationDuration = 0.2f, AnimationCurve curve = null, bool disableColliderAfterMove = false, Action callBack = null, float showRegularParticle = 0, float showGoldenParticle = 0)
        {
            // The collider is off for the whole move, so the card cannot be pressed while it
            // travels.
            this.GetComponent<Collider>().enabled = false;
            float t = 0;
            Vector3 initPosition = transform.position;
            initPosition.z = initPosition.z - 0.04f;
            var curOrientation = OrientationController.CurrentScreenOrientation;
            while (t <= 1)
            {
                // If the screen orientation changes mid-move, the card snaps to gameLogic's slot
                // position and the loop stops; the callback and the collider re-enable still run.
                if (OrientationController.CurrentScreenOrientation != curOrientation)
                {
                    transform.position = gameLogic.GetSlotPosition(CardSlot);
                    break;
                }
                Vector3 temp = transform.position;
                t += Time.deltaTime / animationDuration;
                float ratio = curve != null ? curve.Evaluate(t) : Mathf.SmoothStep(0, 1, t);
                transform.position = Vector3.Lerp(initPosition, finalPosition, ratio);
                // A particle is spawned every frame while its value is positive, and the regular
                // particle takes precedence over the golden one.
                if (showRegularParticle > 0)
                {
                    CardGameParticles.Instance.ShowRegularSuitParticle(gameObject, showRegularParticle);
                }
                else if (showGoldenParticle > 0)
                {
                    CardGameParticles.Instance.ShowGoldParticle(gameObject, showGoldenParticle, transform.forward * 0.5f);
                }
                yield return null;
            }

            if (callBack != null) callBack();
            if (!disableColliderAfterMove)
                this.GetComponent<Collider>().enabled = true;
        }

        /// <summary>
        /// Same timing scheme as the flip, but only the rotation changes; the Animator is restored
        /// unless enableAnimator is false.
        /// </summary>
        public IEnumerator RotateCardCoroutine(Quaternion finalRotation, float animationDuration, AnimationCurve curve = null, Action callBack = null, bool enableAnimator = true)
        {
            this.GetComponent<Animator>().enabled = false;
            float t = 0;
            Quaternion initRotation = transform.rotation;
            while (t <= 1)
            {
                t += Time.deltaTime / animationDuration;
                float ratio = curve != null ? curve.Evaluate(t) : Mathf.SmoothStep(0, 1, t);
                transform.rotation = Quaternion.Slerp(initRotation, finalRotation, ratio);
                yield return null;
            }
            if (callBack != null) callBack();
            if (enableAnimator)
                this.GetComponent<Animator>().enabled = true;
        }

        public IEnumerator DrawnCardAnimation(Transform cardHolderTransform, int count, float adjustSpeed = 1)
        {
            // move to the final destination
            Vector3 moveToPos = cardHolderTransform.position - new Vector3(0, 0, count * 0.002f);
            // The flip ends halfway between the card and the holder in x, at the card's own
            // height, and 0.1 lower in z.
            Vector3 posWhenCompleteFlip = (cardHolderTransform.position + transform.position) * 0.5f;
            posWhenCompleteFlip.y = transform.position.y;
            posWhenCompleteFlip.z = transform.position.z - 0.1f;
            // The flip direction is mirrored for the right-hand layout.
            float angle = GameSettings.RightHandLayout ? -180 : 180;
            Quaternion finalRotation = Quaternion.AngleAxis(angle, transform.up) * transform.rotation;
            yield return StartCoroutine(FlipCardCoroutine(posWhenCompleteFlip, finalRotation, 0.14f * adjustSpeed));
            // The collider stays disabled after the move, so a drawn card cannot be pressed until
            // something re-enables it.
            yield return StartCoroutine(MoveCardCoroutine(moveToPos, 0.35f * adjustSpeed, null, true));
            transform.SetParent(cardHolderTransform);
        }


        public IEnumerator ReverseDrawnCardAnimation(Transform cardHolderTransform, int offsetIndex = 0)
        {
            // move to the final destination
            Interactable = false;
            // Each offset step lowers the target z by 0.002, so a card with offsetIndex 3 sits
            // 0.006 lower than one with offset 0.
            Vector3 moveToPos = cardHolderTransform.position - new Vector3(0, 0, 0.002f * offsetIndex);
            Vector3 posWhenCompleteFlip = (cardHolderTransform.position + transform.position) * 0.5f;
            posWhenCompleteFlip.y = transform.position.y;
            posWhenCompleteFlip.z = transform.position.z - 0.1f;
            Quaternion finalRotation = GameSettings.RightHandLayout ? Quaternion.identity : Quaternion.Euler(0, -360, 0);
            // The Animator stays disabled after this flip, and the move below leaves the collider
            // off as well.
            yield return StartCoroutine(FlipCardCoroutine(posWhenCompleteFlip, finalRotation, 0.14f, null, null, true));
            yield return StartCoroutine(MoveCardCoroutine(moveToPos, 0.35f, null, true, null));
            transform.SetParent(cardHolderTransform);
            // Tells the deck view whether the deck is now empty.
            gameLogic.UpdateDeckView(gameLogic.CardsOnDeck.Count == 0);
        }

        #endregion
        public virtual IEnumerator UndoPreviousMove()
        {
            yield return null;
        }

        public virtual void OnUndo()
        {

        }

        public virtual List<int> GetBlockers()
        {
            return null;
        }

        /// <summary>
        /// Returns -1 both when no list is assigned, which is also logged, and when the card is not
        /// found in its list.
        /// </summary>
        public int GetCurrentIndexInMyCardList()
        {
            if(myCardList == null)
            {
                Debug.LogError(string.Format("{0} doesn't belong to any list", name));
                return -1;
            }
            return myCardList.FindIndex(c => c == this);
        }
        public virtual void Undo(List<ValidMoveInfo> info)
        {

        }

        /// <summary>
        /// One-shot: the handlers run once and are then all removed, so each listener must
        /// subscribe again before the next animation.
        /// </summary>
        public void OnFinishAnimation()
        {
            if (FinishAnimationEvent != null)
            {
                FinishAnimationEvent();
                FinishAnimationEvent = null;
            }
        }

        public virtual void SetCardInActive(bool scaleDown = true)
        {

        }

        public virtual void SetCardActive(bool scaleUp = true)
        {

        }
    }
}

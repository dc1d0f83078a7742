/*
 * Releasing a click on this object's collider asks cardGameLogic to draw a card.
 */
using CardGameFramework;
using UnityEngine;
using UnityEngine.EventSystems;

public class DrawCardTrigger : MonoBehaviour
{
    public CardGamelogic cardGameLogic;

    void OnMouseUpAsButton()
    {
        cardGameLogic.DrawCard();
    }
}

/*
 * Keeps the cards on one foundation pile and the transform that holds them, and derives the next
 * expected position from the pile's card count.
 */
using CardGameFramework;
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class CardFoundation
{
    #region Properties
    public List<CardBehaviour> CardsOnFoundation;
	public Transform FoundationTransform;


	#endregion

	#region Constructor
	public CardFoundation(CardType type, Transform holder)
    {
        FoundationTransform = holder;
        CardsOnFoundation = new List<CardBehaviour>();
	}

	#endregion

	#region Logic Methode

    public int NextValidCardOnFoundation()
    {
        if(CardsOnFoundation == null)
        {
            Debug.LogError(" CardsOnFoundation is null");
            return -1;
        }

        // An empty pile gives 1 and a pile of three cards gives 4.
        return CardsOnFoundation.Count + 1;
    }
    #endregion

}

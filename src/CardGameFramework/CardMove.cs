/*
 * Base for undoable moves: by default UndoMove yields once and does nothing, and ToCardMoveData
 * returns null, so subclasses override both.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace CardGameFramework
{
	[System.Serializable]
	public class CardMove 
	{
		public CardMove()
		{

		}

		public virtual IEnumerator UndoMove()
		{
			yield return null;
		}

		public virtual CardMoveData ToCardMoveData()
		{
			return null;
		}
	}
}

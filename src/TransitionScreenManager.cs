/*
 * On every UI state change while enabled, picks a random sprite from spriteImages and shows it in
 * this object's UI Image.
 */
using UnityEngine;
using System.Collections.Generic;

public class TransitionScreenManager : MonoBehaviour
{

    [SerializeField]
    private List<Sprite> spriteImages;

    private void OnEnable()
    {
        UIManager.OnChangeUIStateEvent += DetermineImage;
    }

    private void OnDisable()
    {
        UIManager.OnChangeUIStateEvent -= DetermineImage;
    }

    private void DetermineImage(UIState _state)
    {
        // The int overload of Random.Range excludes the maximum, so the index stays within
        // 0..Count-1; an empty list makes the indexing throw.
        int ranNum = Random.Range(0, spriteImages.Count);
        GetComponent<UnityEngine.UI.Image>().sprite = spriteImages[ranNum];
    }
}

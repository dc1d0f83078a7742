/*
 * Hides its object each time it is enabled once remove-ads is purchased.
 */
using UnityEngine;

public class DisableObjectIfPremium : MonoBehaviour
{
    void OnEnable()
    {
        if (IAPController.IsPurchasedRemoveAds) gameObject.SetActive(false);
    }
}

using UnityEngine;

public class DisableObjectIfPremium : MonoBehaviour
{
    void OnEnable()
    {
    }
}

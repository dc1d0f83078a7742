/*
 * Listens for restore-purchase responses while enabled and shows a panel with the result. No
 * internet gives a connection message; otherwise the text depends on whether any transactions came
 * back. The OK button hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;

public class RestorePurchaseConfirmationUI : MonoBehaviour
{

  public GameObject confirmationUI;
  public TextMeshProUGUI message;
  public Button okButton;

  void OnEnable()
  {
    confirmationUI.SetActive(false);
    okButton.onClick.AddListener(CloseConfirmationUI);
    Billing.DidFinishRestoringPurchasesEvent  += OnDidFinishRestoringPurchases;
  }

  void OnDisable()
  {
    Billing.DidFinishRestoringPurchasesEvent -= OnDidFinishRestoringPurchases;
  }
  void CloseConfirmationUI ()
  {
    confirmationUI.SetActive(false);
  }

  void OpenConfirmationUI()
  {
    confirmationUI.SetActive(true);
  }

  void OnDidFinishRestoringPurchases(BillingTransaction[] _transactions, string _error)
  {
    if (AdController.hasInternet == false)
    {
      message.text = "Please Enable Internet Connection!";
      OpenConfirmationUI();
      return;
    }

    // A null transaction array leaves the panel hidden; an empty one reports that there was
    // nothing to restore.
    if (_transactions != null)
    {
      if (_transactions.Length > 0)
      {
        
        message.text = "Your purchase has been restored!";

      }
      else
      {
        message.text = "There were no purchases made on this account";
      }
      OpenConfirmationUI();
    }
  }
}

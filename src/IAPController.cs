/*
 * Runs the remove-ads purchase through the VoxelBusters billing plugin. Start loads the configured
 * products, subscribes to the remove-ads button and billing events, and requests product details.
 * A returned product that is already purchased, a successful purchase or a matching verified
 * restore turns ads off, saves the flag and raises OnFinishPurchasedRemoveAd. Purchases are
 * refused until a product request returns at least one product, and resuming the app retries the
 * request until that happens.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using System;

public class IAPController : MonoBehaviour
{

  /// <summary>
  /// Only the first entry is ever bought or checked when the button is pressed.
  /// </summary>
  private VoxelBusters.NativePlugins.BillingProduct[] m_products;
  /// <summary>
  /// Lets the first OnApplicationPause call pass without retrying the request.
  /// </summary>
  bool firstRun = true;

  private const string PurchasedRemoveAdsKey = "PurchasedRemoveAdsKey";
  /// <summary>
  /// Set only by a non-empty product response; it gates purchases and the retry on resume.
  /// </summary>
  public static bool isFinishedRequestBillingProduct = false;

  /// <summary>
  /// Backed by a cached value: -1 means not yet read, 0 not purchased, 1 purchased. The setter only
  /// stores true, so assigning false changes nothing.
  /// </summary>
  public static bool IsPurchasedRemoveAds
  {
    get { 
      if (purchasedRemoveAds == -1)
      {
        // PlayerPrefs is read once; later reads use the cached value.
        purchasedRemoveAds = PlayerPrefs.GetInt(PurchasedRemoveAdsKey, 0);
      }
      return purchasedRemoveAds == 1; 
    }
    set { 
      if (value == true)
      {
        purchasedRemoveAds  = 1;
        PlayerPrefs.SetInt(PurchasedRemoveAdsKey, purchasedRemoveAds);
      }
    }
  }

  static int purchasedRemoveAds = -1;

  public static event Action OnFinishPurchasedRemoveAd;
  public static event Action OnFinishRestorePurchased;

  void Start()
  {
    m_products  = NPSettings.Billing.Products;
    OnClickRemoveAds.OnClickRemoveAdButton += PerformPurchaseEvent;
    Billing.DidFinishRequestForBillingProductsEvent += DidFinishRequestForBillingProductsEvent;
    Billing.DidFinishProductPurchaseEvent += OnDidFinishProductPurchase;
    // The request goes out after its finished-event handler is attached, so the response reaches
    // DidFinishRequestForBillingProductsEvent.
    NPBinding.Billing.RequestForBillingProducts(m_products);
    Billing.DidFinishRestoringPurchasesEvent += OnDidFinishRestoringPurchases;
  }



  void OnApplicationPause(bool isPause)
  {

    if (firstRun){
     firstRun = false;
      return;
    }

    // On resume only, retry the product request if no earlier response brought products.
    if (!isPause)
    {
      Debug.Log("First Run?");
      if(!isFinishedRequestBillingProduct)
      {
          NPBinding.Billing.RequestForBillingProducts(m_products);
      }
    }
  }
  void OnDidFinishRestoringPurchases(BillingTransaction[] _transactions, string _error)
  {
    Debug.Log(string.Format("Received restore purchases response. Error = {0}.", _error.GetPrintableString()));

    if (_transactions != null)
    {
      for (int _iter = 0; _iter < _transactions.Length; _iter++)
      {
        Debug.Log("Received restore purchase response.");
        // A restored transaction counts only when it is non-null, has the remove-ads product
        // identifier and passed verification; each match raises the event again, so several
        // matches raise it several times.
        if (_transactions[_iter] != null
            && _transactions[_iter].ProductIdentifier == "com.zalvovia.pyramid.removeads"
            && _transactions[_iter].VerificationState == eBillingTransactionVerificationState.SUCCESS)
        {
          Debug.Log("restore RemoveAd product");
          AdController.ShowAd = false;
          IsPurchasedRemoveAds = true;
          if (OnFinishPurchasedRemoveAd != null)
          {
            OnFinishPurchasedRemoveAd();   
          }
        }
      }
    }
  }

  void OnDidFinishProductPurchase(BillingTransaction _transaction)
  {
    // Both checks are needed: the transaction must have passed verification and be in the
    // purchased state.
    if (_transaction != null && _transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS && _transaction.TransactionState == eBillingTransactionState.PURCHASED)
    {
      Debug.Log("Purchased Transaction is successed. Unlock ad");
      AdController.ShowAd = false;
      IsPurchasedRemoveAds = true;
      if (OnFinishPurchasedRemoveAd != null)
      {
        OnFinishPurchasedRemoveAd();   
      }
    }

    Debug.Log("Received product purchase response.");
    Debug.Log("Product Identifier = " + _transaction.ProductIdentifier);
    Debug.Log("Transaction State = " + _transaction.TransactionState);
    Debug.Log("Verification State = " + _transaction.VerificationState);
    Debug.Log("Transaction Date[UTC] = " + _transaction.TransactionDateUTC);
    Debug.Log("Transaction Date[Local] = " + _transaction.TransactionDateLocal);
    Debug.Log("Transaction Identifier = " + _transaction.TransactionIdentifier);
    Debug.Log("Transaction Receipt = " + _transaction.TransactionReceipt);
    Debug.Log("Error = " + _transaction.Error.GetPrintableString());
  }

  void DidFinishRequestForBillingProductsEvent(BillingProduct[] _products, string _error)
  {
    Debug.Log(string.Format("Billing products request finished. Error = {0}.", _error.GetPrintableString()));

    // A null or empty response leaves the flag false, so purchases stay blocked and the next
    // resume retries.
    if (_products != null && _products.Length > 0)
    {
      isFinishedRequestBillingProduct = true;
      foreach (BillingProduct _iter in _products)
      {
        // Any product in the response that is already owned unlocks ad removal.
        if (NPBinding.Billing.IsProductPurchased(_iter))
        {
          AdController.ShowAd = false;
          IsPurchasedRemoveAds = true;
          if (OnFinishPurchasedRemoveAd != null)
          {
            OnFinishPurchasedRemoveAd();   
          }
        }
        Debug.Log(_iter.ToString());
      }
    }
  }

  void PerformPurchaseEvent (){
    if(!isFinishedRequestBillingProduct)
    {
      Debug.Log("Haven't Finished Request Billing Product");
      return;
    }

    // An already owned product is only logged; otherwise the purchase flow starts for it.
    if (NPBinding.Billing.IsProductPurchased(m_products[0]))
    {
      Debug.Log(string.Format("{0} prodcut is already purchased.", m_products[0].ToString()));
    }
    else
    {
      Debug.Log("perform purchase for: " + m_products[0].ToString());
      NPBinding.Billing.BuyProduct(m_products[0]);
    }
  }
}

/*
 * Adds context-menu commands in the Inspector that open a video or interstitial ad through an
 * AdManager. If none is assigned, the AdManager is taken from this GameObject.
 */
using UnityEngine;

public class TestAdHolder : MonoBehaviour {

  public AdManager ad;
  private void Start()
  {
    if (ad == null)
    {
      ad = GetComponent<AdManager>();
    }
  }

  [ContextMenu("Test Video Ad")]
	public void TestVideoAd () {
        ad.OpenAdWindow(AdManager.AdType.Video);
	}

  [ContextMenu("Test Interstitial Ad")]
	public void TestInterstitialAd ()
  {
	 ad.OpenAdWindow(AdManager.AdType.Interstitial);
	}
}

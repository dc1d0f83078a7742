/*
 * Drives MoPub banner, interstitial and rewarded-video ads around the card game's UI states. Start
 * stores the static Instance, begins a connectivity check, requests a rewarded video and an
 * interstitial, and subscribes handlers to MoPub, UI-state, orientation and deal-finished events;
 * OnDisable removes the same handlers. Flags set by the load events gate each show call, and each
 * interstitial shown is followed straight away by a new request. Ad paths stop early once ShowAd
 * is false, meaning the remove-ads purchase is recorded. Rewarded videos grant undo or hint counts
 * when MoPub reports the reward, or through a delayed manual call after a long pause.
 */
using System;
using System.Net;
using CardGameFramework;
using UnityEngine;

public class AdController : MonoBehaviour
{
    /// <summary>
    /// Makes OnApplicationPause ignore its first callback entirely: no pause time is stored and no
    /// network check runs.
    /// </summary>
    private bool firstRun = true;
    /// <summary>
    /// Set by the interstitial-loaded event and cleared only on expiry; the show paths check it but
    /// do not reset it.
    /// </summary>
    private bool isInterstitialAdReady;

    public static int ScoreAreaWidth;
    /// <summary>
    /// Keeps network checks from overlapping: set when a check starts, cleared in its completion
    /// callback.
    /// </summary>
    public bool isChecking;
    private bool isBannerAdOn;
    private static bool rewardedVideoReady;
    /// <summary>
    /// Picks the reward for the pending video: undo when true, hints when false.
    /// </summary>
    private static bool shownUndoButtonAd;
    /// <summary>
    /// True only between showing a rewarded video and applying its reward, so a reward event with
    /// no pending show, or a repeated one, changes nothing.
    /// </summary>
    private static bool showVideo;
    /// <summary>
    /// Result of the most recent connectivity check; false until the first check completes. Read by
    /// OnClickRemoveAds.
    /// </summary>
    public static bool hasInternet;

    /// <summary>
    /// Raised by ShowVideoReward in place of showing when no video has loaded.
    /// </summary>
    public static event Action RewardedVideoNotReadyEvent;

    /// <summary>
    /// Wall-clock time of the last pause, used on resume to measure how long the app was away.
    /// </summary>
    private DateTime timeOnPause;
    private static AdController Instance;
    /// <summary>
    /// Static, so the first pre-game ad skip per mode happens once per process run.
    /// </summary>
    private static bool FirstClassicPlay = true;
    private static bool FirstStrategyPlay = true;

    #region Ad ID Constants

    private static string bannerID
    {
        get
        {
            return CardGameLayout.IsTablet ? "TABLET_BANNER_AD_UNIT_ID" : "PHONE_BANNER_AD_UNIT_ID";
        }
    }

    private static string interstitialID
    {
        get
        {
            return CardGameLayout.IsTablet ? "TABLET_FULLSCREEN_AD_UNIT_ID" : "PHONE_FULLSCREEN_AD_UNIT_ID";
        }
    }

    private static string rewardVideoID
    {
        get
        {
            return CardGameLayout.IsTablet ? "TABLET_REWARD_AD_UNIT_ID" : "PHONE_REWARD_AD_UNIT_ID";
        }
    }
    
     private static string mediumID
    {
        get
        {
            return CardGameLayout.IsTablet ? "TABLET_MEDIUM_AD_UNIT_ID" : "TABLET_MEDIUM_AD_UNIT_ID";
        }
    }
    #endregion

    /// <summary>
    /// Reading derives from the purchase state. Setting false destroys the banner and disables this
    /// component through Instance, which Start assigns; disabling runs OnDisable and drops every
    /// subscription. Setting true does nothing.
    /// </summary>
    public static bool ShowAd
    {
        get
        {
            return !IAPController.IsPurchasedRemoveAds;
        }
        set {
            if(!value)
            {
                MoPub.destroyBanner();
                Instance.enabled = false;
            }
        }
    }

    private void Start()
    {
        Instance = this;

        StartTestNetworkConnection();

        #region Video init
        MoPub.initializeRewardedVideo();
        // Cleared before requesting, so ShowVideoReward raises the not-ready event until the
        // loaded event arrives.
        rewardedVideoReady = false;
        RequestVideoReward();
        #endregion

        #region Fullscreen Ad

        MoPub.requestInterstitialAd(interstitialID);
        MoPubManager.onInterstitialLoadedEvent += MoPubManager_onInterstitialLoadedEvent;
        MoPubManager.onInterstitialDismissedEvent += ChangeUIStateOnFullScreenAdDismissed;
        MoPubManager.onInterstitialExpiredEvent += MoPubManager_onInterstitialExpiredEvent;

        #endregion
        
        #region Listen to events
        
        MoPubManager.onRewardedVideoReceivedRewardEvent += MoPubManager_onRewardedVideoReceivedRewardEvent;
        MoPubManager.onRewardedVideoLoadedEvent += MoPubManager_onRewardedVideoLoadedEvent;
        UIManager.OnChangeUIStateEvent += OnChangeUIStateEvent;
        OrientationController.OnChangeOrientation += OrientationController_OnChangeOrientation;
        CardGameFramework.CardGamelogic.FinishDealCardsEvent += CardGamelogic_FinishDealCardsEvent;

        #endregion
    }

    /// <summary>
    /// Shows the banner after dealing, in GAME state only; the isBannerAdOn check keeps it from
    /// being rebuilt on every deal.
    /// </summary>
    private void CardGamelogic_FinishDealCardsEvent(CardGameFramework.CardGamelogic obj)
    {
        if(!ShowAd)
            return;
        if (!isBannerAdOn)
        {
            if (UIManager.Instance.currentState == UIState.GAME)
            {
                CreateBanner(OrientationController.CurrentScreenOrientation, CardGameLayout.IsTablet);
                EnableAd(true);
            }
        }
    }

    private void MoPubManager_onRewardedVideoLoadedEvent(string obj)
    {
        Debug.Log("Found rewarded video: ID:" + obj);
        rewardedVideoReady = true;
    }

    #region Unsubscrible events

    void OnDisable()
    {
        #region Fullscreen Ad
        MoPubManager.onInterstitialLoadedEvent -= MoPubManager_onInterstitialLoadedEvent;
        MoPubManager.onInterstitialDismissedEvent -= ChangeUIStateOnFullScreenAdDismissed;
        MoPubManager.onInterstitialExpiredEvent -= MoPubManager_onInterstitialExpiredEvent;

        #endregion
        
        MoPubManager.onRewardedVideoReceivedRewardEvent -= MoPubManager_onRewardedVideoReceivedRewardEvent;
        MoPubManager.onRewardedVideoLoadedEvent -= MoPubManager_onRewardedVideoLoadedEvent;
        UIManager.OnChangeUIStateEvent -= OnChangeUIStateEvent;
        OrientationController.OnChangeOrientation -= OrientationController_OnChangeOrientation;
        CardGameFramework.CardGamelogic.FinishDealCardsEvent -= CardGamelogic_FinishDealCardsEvent;
    }

    #endregion

    /// <summary>
    /// Rebuilds the banner for the new orientation, because unit and position depend on it; unlike
    /// the deal handler it ignores isBannerAdOn.
    /// </summary>
    private void OrientationController_OnChangeOrientation(ScreenOrientation orientation)
    {
        if(UIManager.Instance.currentState == UIState.GAME)
        {
            CreateBanner(orientation, CardGameLayout.IsTablet);
            EnableAd(true);
        }
    }

    private void EnableAd(bool isOn)
    {
        isBannerAdOn = isOn;
        MoPub.showBanner(isOn);
    }

    /// <summary>
    /// Runs on MoPub's reward event or through CallRewardEventMannually with null data. Cancelling
    /// the pending manual call first means a real event arriving in time stops the reward being
    /// applied a second time.
    /// </summary>
    private void MoPubManager_onRewardedVideoReceivedRewardEvent(MoPubManager.RewardedVideoData obj)
    {
        CancelInvoke("CallRewardEventMannually");

        if(!showVideo)
            return;

        showVideo = false;
        if (shownUndoButtonAd)
        {
            // Assigns rather than adds: if GainUndoPerAd is 3, UndoCount becomes 3 whatever it
            // was.
            CardGameFramework.CardGamelogic.UndoCount = ServerDataController.Instance.GainUndoPerAd;
        }
        else
        {
            CardGameFramework.CardGamelogic.HintCount = ServerDataController.Instance.GainHintsPerAd;
        }
    }

    void ChangeUIStateOnFullScreenAdDismissed()
    {
        Debug.Log("Full screen ad dismissed");
    }

    /// <summary>
    /// Marks the interstitial unusable and requests a replacement at once.
    /// </summary>
    private void MoPubManager_onInterstitialExpiredEvent()
    {
        isInterstitialAdReady = false;
        Debug.Log("Interstitial Ad Expired");
        MoPub.requestInterstitialAd(interstitialID);
    }

    /// <summary>
    /// Ignored when ads are removed, so the ready flag stays false. When the ad loads while on
    /// HOME, the banner is hidden.
    /// </summary>
    private void MoPubManager_onInterstitialLoadedEvent()
    {
        if(!ShowAd)
            return;
        Debug.Log("Interstitial Ad ready");
        isInterstitialAdReady = true;
        if (UIManager.Instance.currentState == UIState.HOME)
        {
            MoPub.showBanner(false);
        }
    }

    #region Check Internet Connection
    /// <summary>
    /// Tests connectivity by fetching a page asynchronously: any error sets hasInternet false,
    /// success sets it true and closes the response stream. The client is disposed in the callback
    /// either way.
    /// </summary>
    void StartTestNetworkConnection()
    {
        if (isChecking)
            return;
        isChecking = true;
        WebClient webClient = new WebClient();
        Uri url = new Uri("http://www.google.com");

        webClient.OpenReadAsync(url);

        webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(
            (sender, e) => {
                if (e.Error != null)
                {
                    hasInternet = false;
                    Debug.Log("Doesn't have internet!" + e.Error.ToString());
                }
                else
                {
                    hasInternet = true;
                    Debug.Log("has internet");
                    e.Result.Close();
                }
                webClient.Dispose();
                isChecking = false;
            }
            
        );
    }
    
    #endregion

    /// <summary>
    /// Static and driven only by static flags, so it works from any caller; the reward itself is
    /// applied by this component's reward handler.
    /// </summary>
    public static void ShowVideoReward(bool adForUndo)
    {
        if(!ShowAd)
            return;
        if (!rewardedVideoReady)
        {
            if (RewardedVideoNotReadyEvent != null)
            {
                RewardedVideoNotReadyEvent();
            }
            return;
        }

        showVideo = true;
        shownUndoButtonAd = adForUndo;
        Debug.Log("Show Video Reward");
        MoPub.showRewardedVideo(rewardVideoID);
        // The shown video is used up; the next is requested straight away, so one is loading for
        // the following use, and until it loads the not-ready event is raised.
        rewardedVideoReady = false;
        RequestVideoReward();
    }

    /// <summary>
    /// Only issues the request; readiness is set later by the loaded event.
    /// </summary>
    public static void RequestVideoReward()
    {
        Debug.Log("Request Video Reward");
        MoPub.requestRewardedVideo(rewardVideoID);
    }

    /// <summary>
    /// Destroys any existing banner before creating, so at most one exists. In LandscapeLeft a
    /// tablet gets the medium unit at bottom right and a phone the standard banner at bottom
    /// centre; Portrait always uses the standard banner at bottom centre. Other orientations leave
    /// the banner untouched. Creating does not show it: callers follow with EnableAd(true).
    /// </summary>
    private void CreateBanner(ScreenOrientation orientation, bool isTablet)
    {
        if(!ShowAd)
            return;
        if (orientation == ScreenOrientation.LandscapeLeft)
        {
            MoPub.destroyBanner();
            if (isTablet)
            {
                MoPub.createBanner(mediumID, MoPubAdPosition.BottomRight);
                Debug.Log(string.Format("show ad id: {0}. IsTablet: {1}. Orientation: {2}", mediumID,
                    isTablet, orientation));
            }
            else
            {
                MoPub.createBanner(bannerID, MoPubAdPosition.BottomCenter);
                Debug.Log(string.Format("show ad id: {0}. IsTablet: {1}. Orientation: {2}", bannerID,
                    isTablet, orientation));
            }
        }
        else if (orientation == ScreenOrientation.Portrait)
            {
                MoPub.destroyBanner();
                if (isTablet)
                {
                    MoPub.createBanner(bannerID, MoPubAdPosition.BottomCenter);
                    Debug.Log(string.Format("show ad id: {0}. IsTablet: {1}. Orientation: {2}", bannerID,
                        isTablet, orientation));
                }
                else
                {
                    MoPub.createBanner(bannerID, MoPubAdPosition.BottomCenter);
                    Debug.Log(string.Format("show ad id: {0}. IsTablet: {1}. Orientation: {2}", bannerID,
                        isTablet, orientation));
                }
            }
    }

    /// <summary>
    /// On win or lose the banner is hidden and destroyed, then a ready interstitial is shown with
    /// the server-configured percentage chance. The pre-game state runs the pre-game ad path; HOME
    /// only hides the banner.
    /// </summary>
    private void OnChangeUIStateEvent(UIState newState)
    {
        if(!ShowAd)
            return;
        if (newState == UIState.GAME_LOSE)
        {
            EnableAd(false);
            MoPub.destroyBanner();
            if (!isInterstitialAdReady)
            {
                Debug.Log("Interstitial Ad is not ready");
                return;
            }

            if (ChanceToShowAd(ServerDataController.Instance.OnLostFullScreenAdChance))
            {
                MoPub.showInterstitialAd(interstitialID);
                MoPub.requestInterstitialAd(interstitialID);
            }
        }
        else if (newState == UIState.GAME_WIN)
        {
            EnableAd(false);
            MoPub.destroyBanner();
            if (!isInterstitialAdReady)
            {
                Debug.Log("Interstitial Ad is not ready");
                return;
            }
            if (ChanceToShowAd(ServerDataController.Instance.OnWinFullScreenAdChance))
            {
                MoPub.showInterstitialAd(interstitialID);
                MoPub.requestInterstitialAd(interstitialID);
            }
        }
        else if (newState == UIState.SHOW_AD_BEFORE_GAME_SCREEN)
        {
            Debug.Log("Showing ad state");
            ShowFullScreenAdOnFinishDealingCard(null);
        }else if (newState == UIState.HOME)
        {
            EnableAd(false);
        }
    }

    /// <summary>
    /// Unless ads are off or the tutorial is active, every path ends by switching to GAME. The
    /// first game of Classic and of Strategy skips the ad; after that a ready interstitial is shown
    /// by chance, and only when no saved game exists.
    /// </summary>
    private void ShowFullScreenAdOnFinishDealingCard(CardGamelogic cgl)
    {
        if(!ShowAd)
            return;
        if(UIManager.Instance.currentState == UIState.GAME_TUTORIAL)
            return;
        if (FirstClassicPlay && GameModeManager.currentGameMode == GameModeManager.GameMode.Classic) //first play Classic game, should avoid ads.
        {
            FirstClassicPlay = false;
            UIManager.Instance.ChangeState(UIState.GAME);
            return;
        }
        
        if (FirstStrategyPlay && GameModeManager.currentGameMode == GameModeManager.GameMode.Strategy) //first play Strategy game, should avoid ads.
        {
            FirstStrategyPlay = false;
            UIManager.Instance.ChangeState(UIState.GAME);
            return;
        }

        Debug.Log("Show fullscreen ad");
        if (!isInterstitialAdReady)
        {
            Debug.Log("Interstitial Ad is not ready");
            UIManager.Instance.ChangeState(UIState.GAME);
            return;
        }

        if (ChanceToShowAd(ServerDataController.Instance.OnNewGameFullScreenAdChance) && !PlayerStateController.HasSavedData)
        {
            MoPub.showInterstitialAd(interstitialID);
            MoPub.requestInterstitialAd(interstitialID);
        }
        UIManager.Instance.ChangeState(UIState.GAME);
    }

    /// <summary>
    /// On pause the time is stored. On resume the network is rechecked; then, with ads on, a
    /// pending video after more than 10 seconds away schedules the manual reward 1 second later.
    /// Outside HOME, an interstitial follows if the time away exceeds PauseMinutesToShowAd minutes
    /// and the next notification is far enough ahead.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (firstRun)
        {
            firstRun = false;
            return;
        }
        if (pauseStatus)
        {
            timeOnPause = DateTime.Now;
        }
        else
        {
            StartTestNetworkConnection();
            if(!ShowAd)
                return;
            TimeSpan timeOffset = DateTime.Now.Subtract(timeOnPause);
            // Example: 12 seconds away with a video pending schedules the manual reward; 8 seconds
            // does not.
            if (timeOffset.TotalSeconds > 10 && showVideo)
            {
                Debug.Log("Invoke RewardEvent in 1 seconds");
                Invoke("CallRewardEventMannually", 1);
            }
            
            //Show ad when player enter the game from background mode
            if(UIManager.Instance.currentState == UIState.HOME)
                return;
            // Whole minutes, truncated toward zero. A notification 30 seconds ahead gives 0 and
            // returns, so the ad needs one at least a full minute away.
            TimeSpan timeOffset2 = DateTime.Now.Subtract(LocalNotificationController.nextLocalNotifSchedule);
            if ((int)timeOffset2.TotalMinutes >= 0)
                return;
            
            // Compares fractional minutes: with PauseMinutesToShowAd at 5, 5.5 minutes away shows
            // the ad, exactly 5 does not.
            if (timeOffset.TotalMinutes > ServerDataController.Instance.PauseMinutesToShowAd)
            {
                if (!isInterstitialAdReady)
                {
                    Debug.Log("Interstitial Ad is not ready");
                    return;
                }
                MoPub.showInterstitialAd(interstitialID);
                MoPub.requestInterstitialAd(interstitialID);
            }
        }
    }

    /// <summary>
    /// Passes null data, which the handler never reads.
    /// </summary>
    void CallRewardEventMannually()
    {
        Debug.Log("Call reward video event mannually. Already wait for 1 second");
        MoPubManager_onRewardedVideoReceivedRewardEvent(null);
    }

    /// <summary>
    /// Random chance to show ad with rate between 0 and 100
    /// </summary>
    private bool ChanceToShowAd(float rate)
    {
        // The integer Range excludes its upper bound, giving 0 to 99. With rate 30, values 0 to 29
        // pass: 30 of 100, so 30%. Rate 0 never passes; 100 always does.
        int random = UnityEngine.Random.Range(0, 100);
        return random < rate; 
    }
}

/*
 * Manages banner, interstitial and rewarded video ads through the GoogleMobileAds API. Start
 * stores this instance in the static field, hooks handlers onto the shared rewarded-video instance
 * and requests all three ad types; OnDestroy unhooks those handlers. The banner lives in a static
 * field, so the static ShowBanner and DestroyBanner calls reach it from anywhere. ShowBanner,
 * RequestBanner and ShowInterstitial each do nothing once the saved "noads" value is non-zero. A
 * rewarded video that pays out credits money and immediately loads the next video.
 */
using System;
using GoogleMobileAds.Api;
using UnityEngine;

public class AdScript : MonoBehaviour
{
    /// <summary>
    /// Static, so it outlives a single AdScript; RequestBanner destroys the previous banner before
    /// replacing it.
    /// </summary>
    private static BannerView bannerView;
    /// <summary>
    /// Set in Start, so it stays null until the first AdScript has started, and each later Start
    /// overwrites it.
    /// </summary>
    public static AdScript instantitate;

    private RewardBasedVideoAd rewardBasedVideo;
    private InterstitialAd interstitial;

    public void Awake()
    {
    }

    public void Start()
    {
        instantitate = this;
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
        rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        RequestBanner();
        RequestInterstitial();
        RequestRewardBasedVideo();
    }

    // The rewarded video is one shared instance, so the handlers of an AdScript from an earlier
    // scene load must not pay again.
    private void OnDestroy()
    {
        if (rewardBasedVideo != null)
        {
            rewardBasedVideo.OnAdLoaded -= HandleRewardBasedVideoLoaded;
            rewardBasedVideo.OnAdFailedToLoad -= HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideo.OnAdOpening -= HandleRewardBasedVideoOpened;
            rewardBasedVideo.OnAdStarted -= HandleRewardBasedVideoStarted;
            rewardBasedVideo.OnAdRewarded -= HandleRewardBasedVideoRewarded;
            rewardBasedVideo.OnAdClosed -= HandleRewardBasedVideoClosed;
            rewardBasedVideo.OnAdLeavingApplication -= HandleRewardBasedVideoLeftApplication;
        }
    }

    // Returns an ad request with custom ad targeting.
    private AdRequest CreateAdRequest()
    {
        // Used only for the banner; the interstitial and rewarded requests are built empty.
        return new AdRequest.Builder()
            .AddKeyword("game")
            .SetGender(Gender.Male)
            .SetBirthday(new DateTime(1985, 1, 1))
            .TagForChildDirectedTreatment(false)
            .AddExtra("color_bg", "9B30FF")
            .Build();
    }

    //// Banner


    public static void DestroyBanner()
    {
        // Hides rather than destroys, so ShowBanner can display the same banner again without a
        // new request.
        if (bannerView != null)
        {
            bannerView.Hide();
        }
    }


    public static void ShowBanner()
    {
        // Any saved "noads" value other than 0 turns banners off; 0 is also the default when
        // nothing is saved.
        if (SaveSystem.GetInt("noads", 0) == 0)
        {
            if (bannerView != null)
            {
                bannerView.Show();
            }
        }

    }

    //// Interstitial


    public void ShowInterstitial()
    {
        if (SaveSystem.GetInt("noads", 0) == 0)
        {
            // If the interstitial has not loaded yet, the call does nothing and no new request is
            // made.
            if (this.interstitial.IsLoaded())
            {
                this.interstitial.Show();
                // Replaces the interstitial that was just shown with a newly created and loading
                // one for the next call.
                this.RequestInterstitial();
            }
        }
    }


    private void RequestInterstitial()
    {
        // Each call creates a new InterstitialAd and starts loading it; the previous object is
        // simply replaced in the field.
        string adUnitId = "ca-app-pub-0000000000000000/0000000001";

        // Initialize an InterstitialAd.
        this.interstitial = new InterstitialAd(adUnitId);
        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the interstitial with the request.
        this.interstitial.LoadAd(request);
    }

    public void ShowRewardVideo()
    {
        // Shows regardless of the "noads" value and of whether a video has finished loading.
        this.rewardBasedVideo.Show();
    }

    public void RequestRewardBasedVideo()
    {
        string adUnitId = "ca-app-pub-0000000000000000/0000000002";

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the rewarded video ad with the request.
        this.rewardBasedVideo.LoadAd(request, adUnitId);
    }

    /// <summary>
    /// Grants a fixed 5 through MoneyPanelScript.AddMoney, ignoring the amount and type the ad
    /// reports. It then loads the next video so another reward can be offered.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        print(
            "2HandleRewardBasedVideoRewarded event received for "
                        + amount.ToString() + " " + type);



        MoneyPanelScript.AddMoney(5, 0);

        RequestRewardBasedVideo();
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        print("2HandleRewardBasedVideoLoaded event received");
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print(
            "2HandleRewardBasedVideoFailedToLoad event received with message: "
                             + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("2HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("2HandleRewardBasedVideoStarted event received");
    }

    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        print("2HandleRewardBasedVideoClosed event received");
    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("2HandleRewardBasedVideoLeftApplication event received");
    }





    public void RequestBanner()
    {
        // With "noads" set, no banner is created, so bannerView can stay null and ShowBanner and
        // DestroyBanner then do nothing.
        if (SaveSystem.GetInt("noads", 0) == 0)
        {
            Debug.LogError("Requested Admob");

            string adUnitId = "ca-app-pub-0000000000000000/0000000003";

            // Clean up banner ad before creating a new one.
            if (bannerView != null)
            {
                // Destroying the old banner before assigning a new one keeps only one banner view
                // alive.
                bannerView.Destroy();
            }

            // Create a 320x50 banner at the bottom of the screen.
            bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);

            // Register for ad events.
            bannerView.OnAdLoaded += this.HandleAdLoaded;
            bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
            bannerView.OnAdOpening += this.HandleAdOpened;
            bannerView.OnAdClosed += this.HandleAdClosed;
            bannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;

            // Load a banner ad.
            bannerView.LoadAd(this.CreateAdRequest());
        }
    }

    #region Banner callback handlers

    public void HandleAdLoaded(object sender, EventArgs args)
    {
        Debug.Log("HandleAdLoaded event received");
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        Debug.Log(
            "HandleFailedToReceiveAd event received with message: "
                             + args.Message);
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        Debug.Log("HandleAdOpened event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        Debug.Log("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        Debug.Log("HandleAdLeftApplication event received");
    }

    #endregion
}

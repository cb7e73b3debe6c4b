// Stand-in for Google Mobile Ads (GoogleMobileAds.Api): nothing is ever loaded, filled or shown; banners made and hidden are recorded; a test may report a reward.
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Bottom
    }

    public enum Gender
    {
        Male
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            /// <summary>
            /// Each setter here ignores its argument and Build gives an empty request, whereas the
            /// SDK's builder keeps keywords, gender, birthday, child-directed tagging and extras in
            /// the request.
            /// </summary>
            public Builder AddKeyword(string keyword)
            {
                return this;
            }

            public Builder SetGender(Gender gender)
            {
                return this;
            }

            public Builder SetBirthday(DateTime birthday)
            {
                return this;
            }

            public Builder TagForChildDirectedTreatment(bool tag)
            {
                return this;
            }

            public Builder AddExtra(string key, string value)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class BannerView
    {
        // Host: every banner made, in order; StandInHidden: Hide was called last (not Show).
        public static readonly List<BannerView> StandInViews = new List<BannerView>();

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        static BannerView()
        {
            Player.Resetting += StandInViews.Clear;
        }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            StandInViews.Add(this);
        }

        public bool StandInHidden { get; private set; }

        /// <summary>
        /// No ad is requested, so OnAdLoaded and OnAdFailedToLoad are never raised here; the SDK
        /// raises one of them when the request completes.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
        }

        public void Show()
        {
            StandInHidden = false;
        }

        public void Hide()
        {
            StandInHidden = true;
        }

        public void Destroy()
        {
        }
    }

    public class InterstitialAd
    {
        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
        }

        /// <summary>
        /// Always false here; the SDK gives true once an ad has loaded.
        /// </summary>
        public bool IsLoaded()
        {
            return false;
        }

        public void Show()
        {
        }
    }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        static RewardBasedVideoAd()
        {
            Player.Resetting += () => instance = null;
        }

        public static RewardBasedVideoAd Instance
        {
            get { return instance ?? (instance = new RewardBasedVideoAd()); }
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
        }

        public void Show()
        {
        }

        // Host: the test's own report of a watched video: raises OnAdRewarded, then OnAdClosed.
        public void StandInReward(double amount, string type = "coins")
        {
            OnAdRewarded?.Invoke(this, new Reward { Type = type, Amount = amount });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}

// Stand-in for the Google Mobile Ads Unity plugin, GoogleMobileAds.Api (not Google's code): ads "show" by
// reporting through Host.Report; a shown interstitial is closed at once and raises AdClosed.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Top
    }

    public class InterstitialAd
    {
        private bool loaded;

        public event EventHandler<EventArgs> AdClosed;

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            loaded = true;
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Host.Report("ad: interstitial");
            if (AdClosed != null)
                AdClosed(this, EventArgs.Empty);
        }
    }

    public class BannerView
    {
        private bool visible;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        // As with the plugin, a loaded banner shows itself.
        public void LoadAd(AdRequest request)
        {
            Show();
        }

        public void Show()
        {
            if (visible)
                return;
            visible = true;
            Host.Report("ad: banner");
        }

        public void Hide()
        {
            visible = false;
        }
    }
}

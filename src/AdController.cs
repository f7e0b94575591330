using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;

#if UNITY_ADS
using UnityEngine.Advertisements;
#endif

public class AdController : MonoBehaviour {

    private const string serverUrl = "http://www.adserver.example/app/adctrl.php?f=rogue";

    [SerializeField]
    private string ios_admobInterstitial;
    [SerializeField]
    private string ios_admobBanner;
    [SerializeField]
    private string and_admobInterstitial;
    [SerializeField]
    private string and_admobBanner;

    static string message = string.Empty;
    static string del = string.Empty;
    private string admobInterstitial;
    private string admobBanner;
    private InterstitialAd interstitialAd;
    private BannerView bannerAd;
    private bool hasAdmobInterstitial = false;
    private bool hasAdmobBanner = false;
    private bool hasEndAd = false;
    private int deathAdMod = 10;
    private int gameCount = 0;

    public static bool HasAds = true;

    public delegate void Callback<T>(T value);
    static Callback<bool> us;

    void Start(){

        if (Application.platform == RuntimePlatform.IPhonePlayer) {
            admobInterstitial = ios_admobInterstitial;
            admobBanner = ios_admobBanner;
        } else {
            admobInterstitial = and_admobInterstitial;
            admobBanner = and_admobBanner;
        }

        StartCoroutine("CheckServer");
    }

    IEnumerator CheckServer(){

        WWW hs_get = new WWW(serverUrl);

        yield return hs_get;


        if (hs_get.error != null || hs_get.text.Split(',').Length < 4)
        {
            InitAdmob(true, true);
        }
        else
        {
            string[] data = hs_get.text.Split(','); 
            InitAdmob(data[0] == "1", data[1]=="1");
            hasEndAd = data[2] == "1";
            deathAdMod = int.Parse(data[3]);
        }

    }

    public void ShowEndAd(){
        gameCount++;
        if (hasEndAd && gameCount % deathAdMod == 0)
        {
            ShowAdInterstitial();
        }
    }

    private void InitAdmob(bool banner, bool interstitial){

        if (!HasAds)
            return ;

        if (interstitial && admobInterstitial != string.Empty)
        {
            hasAdmobInterstitial = true;
            interstitialAd = new InterstitialAd(admobInterstitial);
            interstitialAd.AdClosed += InterstitialAd_AdClosed;
            LoadAdmobInterstitial();
        }

        if (banner && admobBanner != string.Empty)
        {
            hasAdmobBanner = true;
            bannerAd = new BannerView(admobBanner, AdSize.SmartBanner, AdPosition.Top);
            AdRequest request = new AdRequest.Builder().Build();
            bannerAd.LoadAd(request);
        }

    }

    private void InterstitialAd_AdClosed(object sender, EventArgs e)
    {
        LoadAdmobInterstitial();
    }
    
    public void ShowVideoAdWithReward(bool reward, Action callback)
    {
        if (reward)
        {
            MyAnalytics.LogClick("Show reward ad");
            ShowUnityRewardAds(callback);
        }
        else
        {
            ShowUnityNoRewardAds();
        }
    }

    public void ShowVideoAd()
    {
        ShowUnityRewardAds(null);
    }

    public void ShowBanner(bool show){
        if (hasAdmobBanner)
        {
            if (show)
            {
                bannerAd.Show();
            }
            else
            {
                bannerAd.Hide();
            }
        }
    }

    public void ShowAdInterstitial() {
        if (hasAdmobInterstitial && HasAds)
        {
            MyAnalytics.LogClick("Show interstitial ad");

            if (interstitialAd.IsLoaded()) {
                Debug.Log("SHOWING");
                interstitialAd.Show();
            }
            else
            {
                LoadAdmobInterstitial();
                ShowVideoAdWithReward(false, null);
            }
        }
    }
    
    private void LoadAdmobInterstitial(){
        AdRequest request = new AdRequest.Builder().Build();
        interstitialAd.LoadAd(request);
    }
    
    void ShowUnityRewardAds(Action callback){
        ShowVideoAds("rewardedVideo",  delegate(bool completed) {
            if (completed)
                if (callback != null)
                callback();
        });
    }

    void ShowUnityNoRewardAds(){
        ShowVideoAds("video",  delegate(bool completed) {
            if (completed)
            {
                }
        });
    }

    void ShowVideoAds(string zone, Callback<bool> complete) {
		#if UNITY_ADS
		if (Advertisement.IsReady()) {
			Advertisement.Show(zone, new ShowOptions {
				resultCallback = result => {
					if(result == ShowResult.Finished)
						complete(true);
				}
			});
		}
		#endif
	} 

}

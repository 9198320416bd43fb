using Common.Utils;
using Gameplay;
using Heyzap;
using UnityEngine;

/// <summary>
/// Ads through Heyzap: interstitials and banners are shown per state id, gated by the session
/// count and the probability the server settings give for that id.
/// </summary>
public static class HeyzapHelper
{
    // The studio's real id is not in the repository; put it here for a release build.
    private const string PUBLISHER_ID = "HEYZAP_PUBLISHER_ID";

    // Real seconds before a failed banner is asked for again.
    private const float BANNER_RETRY_DELAY = 5f;

    // Bumped by RemoveBanner; a retry only goes ahead while it is unchanged.
    private static int bannerRemovals;

    public static void Initialize()
    {
        HeyzapAds.Start(PUBLISHER_ID, HeyzapAds.FLAG_NO_OPTIONS);
        HZInterstitialAd.Fetch();
        HZVideoAd.Fetch();
    }

    public static void TryToShowAdOnState(string id)
    {
        if (!IsAdAllowedForState(id) || !HZInterstitialAd.IsAvailable())
            return;

        HZInterstitialAd.SetDisplayListener(OnInterstitialDisplay);
        HZInterstitialAd.Show(id);
    }

    public static void ShowBanner()
    {
        HZBannerAd.ShowWithOptions(new HZBannerShowOptions { Position = HZBannerShowOptions.POSITION_BOTTOM });
    }

    public static void RemoveBanner()
    {
        bannerRemovals++;
        HZBannerAd.Destroy();
    }

    public static void ShowBannerAndTryAgainIfErrorForState(string id)
    {
        if (!IsAdAllowedForState(id))
            return;

        ShowBannerAndTryAgainIfError();
    }

    private static void ShowBannerAndTryAgainIfError()
    {
        int removalsAtShow = bannerRemovals;
        HZBannerAd.SetDisplayListener((state, tag) =>
        {
            // An error from a banner that has been removed since is not retried.
            if (state == "error" && removalsAtShow == bannerRemovals)
            {
                int removalsAtPlan = bannerRemovals;
                RealtimeDelayDelegator.get.Plan(BANNER_RETRY_DELAY, () =>
                {
                    if (removalsAtPlan == bannerRemovals)
                        ShowBannerAndTryAgainIfError();
                });
            }
        });
        ShowBanner();
    }

    // More sessions than the state's minimum, and a roll below its probability.
    private static bool IsAdAllowedForState(string id)
    {
        DuckHunterModel model = DuckHunterModel.get;
        if (PlayerSession.GetSessionNo() <= model.AdMinSessionsForState(id))
            return false;

        return Random.value < model.AdProbabilityForState(id);
    }

    private static void OnInterstitialDisplay(string state, string tag)
    {
        if (state == "show")
        {
            DuckHunterStats.get.AdShown();
        }
        else if (state == "click")
        {
            DuckHunterStats.get.AdClicked();
        }
        else if (state == "hide")
        {
            HZInterstitialAd.Fetch();
        }
    }
}

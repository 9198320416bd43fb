// Stand-in for the Heyzap ads SDK (HeyzapAds, HZInterstitialAd, HZVideoAd, HZBannerAd): no network,
// ads are always ready after a fetch and are "shown" instantly; each event a player would see is printed.
using System;
using UnityEngine;

namespace Heyzap
{
    public static class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        // Test-only switch: when true, fetches fail ("fetch_failed") and banners fail ("error").
        public static bool failFetches;

        public static void Start(string publisherId, int options)
        {
            Console.WriteLine("ads: heyzap started");
        }

        // True when an interstitial or video was showing (never, since shows are instant here).
        public static bool OnBackPressed()
        {
            Console.WriteLine("ads: back pressed");
            return HZInterstitialAd.unit.showing || HZVideoAd.unit.showing;
        }

        public static void ShowMediationTestSuite()
        {
            Console.WriteLine("ads: mediation test suite");
        }

        // Clears all static state of this file, for tests.
        public static void Reset()
        {
            failFetches = false;
            HZInterstitialAd.unit.Reset();
            HZVideoAd.unit.Reset();
            HZBannerAd.Reset();
        }
    }

    // Logic shared by interstitials and videos.
    internal class FullScreenAd
    {
        private readonly string kind;
        public bool available, showing;
        public string lastTag = "default";
        public Action<string, string> listener;

        public FullScreenAd(string kind) { this.kind = kind; }

        public void Reset()
        {
            available = showing = false;
            lastTag = "default";
            listener = null;
        }

        private void Tell(string state, string tag)
        {
            Action<string, string> l = listener;
            if (l != null) l(state, tag);
        }

        public void Fetch(string tag)
        {
            if (HeyzapAds.failFetches) { Tell("fetch_failed", tag); return; }
            available = true;
            Tell("available", tag);
        }

        public void Show(string tag)
        {
            if (!available) { Tell("failed", tag); return; }
            available = false;
            lastTag = tag;
            showing = true;
            Console.WriteLine($"ads: {kind} shown ({tag})");
            Tell("show", tag);
            showing = false;
            Tell("hide", tag);
        }

        public void Click()
        {
            Console.WriteLine($"ads: {kind} clicked");
            Tell("click", lastTag);
        }
    }

    public static class HZInterstitialAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        internal static readonly FullScreenAd unit = new FullScreenAd("interstitial");

        public static void Fetch() { unit.Fetch("default"); }
        public static void Fetch(string tag) { unit.Fetch(tag); }
        public static bool IsAvailable() { return unit.available; }
        public static void Show() { unit.Show("default"); }
        public static void Show(string tag) { unit.Show(tag); }
        public static void SetDisplayListener(AdDisplayListener listener)
        {
            unit.listener = listener == null ? null : new Action<string, string>(listener);
        }
        // Not in the real SDK: stands for the player tapping the shown ad (host/test use).
        public static void Click() { unit.Click(); }
    }

    public static class HZVideoAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        internal static readonly FullScreenAd unit = new FullScreenAd("video");

        public static void Fetch() { unit.Fetch("default"); }
        public static void Fetch(string tag) { unit.Fetch(tag); }
        public static bool IsAvailable() { return unit.available; }
        public static void Show() { unit.Show("default"); }
        public static void Show(string tag) { unit.Show(tag); }
        public static void SetDisplayListener(AdDisplayListener listener)
        {
            unit.listener = listener == null ? null : new Action<string, string>(listener);
        }
        // Not in the real SDK: stands for the player tapping the shown ad (host/test use).
        public static void Click() { unit.Click(); }
    }

    public static class HZBannerAd
    {
        public delegate void AdDisplayListener(string state, string tag);
        private static AdDisplayListener listener;
        private static bool shown;

        internal static void Reset()
        {
            listener = null;
            shown = false;
        }

        public static void ShowWithOptions(HZBannerShowOptions options)
        {
            AdDisplayListener l = listener;
            if (HeyzapAds.failFetches)
            {
                if (l != null) l("error", "default");
                return;
            }
            shown = true;
            Console.WriteLine("ads: banner shown at bottom");
            if (l != null) l("loaded", "default");
        }

        public static void Destroy()
        {
            if (!shown) return;
            shown = false;
            Console.WriteLine("ads: banner removed");
        }

        // Unity screen coordinates start at the bottom-left, so a bottom banner sits at y = 0.
        public static bool GetCurrentBannerDimensions(ref Rect banner)
        {
            if (!shown) return false;
            banner = new Rect(0, 0, Screen.width, 50);
            return true;
        }

        public static void SetDisplayListener(AdDisplayListener listener)
        {
            HZBannerAd.listener = listener;
        }
    }

    public class HZBannerShowOptions
    {
        public const string POSITION_TOP = "top", POSITION_BOTTOM = "bottom";
        public string Position = POSITION_BOTTOM;
    }
}

// Stand-in of the ad plugins (Ultimate Mobile ads, Unity Ads helper, UnityEngine.Advertisements), written for this project's calls: nothing is shown or granted, the state is printed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }
}

public static class UM_AdManager
{
	public static event Action OnInterstitialLoaded;
	public static event Action OnInterstitialClosed;
	public static event Action OnInterstitialOpened;
	public static event Action OnInterstitialLoadFail;

	static readonly Dictionary<int, bool> bannerLoaded = new Dictionary<int, bool>();
	static int lastBanner;
	static bool interstitialLoaded;

	public static void Init()
	{
		Debug.Log("[Ads] Initialized");
	}

	// The banner is loaded on the next frame.
	public static int CreateAdBanner(TextAnchor anchor)
	{
		int id = ++lastBanner;
		bannerLoaded[id] = false;
		Debug.Log("[Ads] Banner " + id + " created at " + anchor);
		PluginRunner.NextFrame(() => bannerLoaded[id] = true);
		return id;
	}

	public static void ShowBanner(int id)
	{
		Debug.Log("[Ads] Banner " + id + (bannerLoaded.ContainsKey(id) ? " shown" : " does not exist"));
	}

	public static void HideBanner(int id)
	{
		Debug.Log("[Ads] Banner " + id + " hidden");
	}

	public static bool IsBannerLoaded(int id)
	{
		bool loaded;
		return bannerLoaded.TryGetValue(id, out loaded) && loaded;
	}

	public static void RefreshBanner(int id)
	{
		Debug.Log("[Ads] Banner " + id + " refreshed");
	}

	// Loads an interstitial and shows it once loaded.
	public static void StartInterstitialAd()
	{
		Debug.Log("[Ads] Interstitial requested");
		PluginRunner.NextFrame(() =>
		{
			Loaded();
			ShowInterstitialAd();
		});
	}

	public static void LoadInterstitialAd()
	{
		Debug.Log("[Ads] Interstitial loading");
		PluginRunner.NextFrame(Loaded);
	}

	static void Loaded()
	{
		interstitialLoaded = true;
		Debug.Log("[Ads] Interstitial loaded");
		OnInterstitialLoaded?.Invoke();
	}

	// The stand-in's interstitial is closed by the user on the next frame.
	public static void ShowInterstitialAd()
	{
		if (!interstitialLoaded)
		{
			Debug.Log("[Ads] Interstitial not loaded");
			OnInterstitialLoadFail?.Invoke();
			return;
		}
		interstitialLoaded = false;
		Debug.Log("[Ads] Interstitial shown");
		OnInterstitialOpened?.Invoke();
		PluginRunner.NextFrame(() =>
		{
			Debug.Log("[Ads] Interstitial closed");
			OnInterstitialClosed?.Invoke();
		});
	}
}

public class UnityAdsHelper : MonoBehaviour
{
	public void initialize()
	{
		Debug.Log("[Unity Ads] Initialized");
	}

	// No video ad is available here, so none is shown (the caller treats it as skipped).
	public static bool ShowAd(string zoneID, bool pauseGameDuringAd)
	{
		Debug.Log("[Unity Ads] No ad available in zone " + zoneID);
		return false;
	}
}

/*
 * Wraps the UM_AdManager banner and interstitial calls behind a singleton; initialize must run
 * first. A banner is created once and refreshed as soon as it has loaded. An interstitial starts a
 * five-second timeout, which the opened event cancels and which otherwise triggers a reload.
 */
using UnityEngine;
using System.Collections;

public class CAdManager : CSingletonMonobehaviour<CAdManager>
{
	/// <summary>
	/// -1 means no banner has been created yet; show and hide pass the id straight through.
	/// </summary>
	private int mBannerId;

	public void initialize()
	{
		mBannerId = -1;

		UM_AdManager.Init();

		UM_AdManager.OnInterstitialLoaded += on_loaded_interstitial;
		UM_AdManager.OnInterstitialClosed += on_interstitial_closed;
		UM_AdManager.OnInterstitialOpened += on_interstitial_opened;
	}

	public void request_banner()
	{
		if(mBannerId == -1)
		{
			mBannerId = UM_AdManager.CreateAdBanner(TextAnchor.LowerCenter);
			StartCoroutine(UpdateBanner());
		}
	}

	public void show_ad_banner()
	{
		UM_AdManager.ShowBanner(mBannerId);
	}

	public void hide_ad_banner()
	{
		UM_AdManager.HideBanner(mBannerId);
	}

	IEnumerator UpdateBanner()
	{
		while (true) 
		{
			// Polls once per frame until the banner reports loaded, then refreshes it once and
			// ends.
			if(mBannerId != -1 && UM_AdManager.IsBannerLoaded(mBannerId))
			{
				UM_AdManager.RefreshBanner(mBannerId);
				break;
			}

			yield return null;
		}
	}

	public void request_interstitial()
	{
		UM_AdManager.StartInterstitialAd();
		// Started by name so that on_interstitial_opened can stop it with the same string.
		StartCoroutine("timeout_interstitial");
	}

	public void start_interstitial_timeout()
	{
		StartCoroutine("timeout_interstitial");
	}
			
	public void load_interstitial()
	{
		UM_AdManager.LoadInterstitialAd();
	}

	void on_loaded_interstitial()
	{

	}

	void on_interstitial_opened()
	{
		// Stop timeout coroutine
		StopCoroutine("timeout_interstitial");
	}

	void on_interstitial_closed()
	{
		load_interstitial();
	}

	IEnumerator timeout_interstitial()
	{
		yield return new WaitForSeconds(5.0f);
		// Calls the handler directly instead of raising the plugin event, so handlers added
		// through add_interstitial_closed_event_handler do not run on a timeout.
		on_interstitial_closed();
	}

	public void add_interstitial_closed_event_handler(System.Action handler)
	{
		// The same handler runs whether the interstitial closes or fails to load.
		UM_AdManager.OnInterstitialClosed += handler;
		UM_AdManager.OnInterstitialLoadFail += handler;
	}

	public void remove_interstitial_closed_event_handler(System.Action handler)
	{
		UM_AdManager.OnInterstitialClosed -= handler;
		UM_AdManager.OnInterstitialLoadFail -= handler;
	}

	public void add_interstitial_opened_event_handler(System.Action handler)
	{
		UM_AdManager.OnInterstitialOpened += handler;
	}
	
	public void remove_interstitial_opened_event_handler(System.Action handler)
	{
		UM_AdManager.OnInterstitialOpened -= handler;
	}
		
	public void show_interstitial()
	{
		UM_AdManager.ShowInterstitialAd();
	}
}

/*
 * Shows a rewarded video and turns its outcome into either a continued game or the game-over
 * screen.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class CUnityAdsManager : CSingletonMonobehaviour<CUnityAdsManager>
{
	readonly string VIDEO_ZONE = "rewardedVideoZone";

	public ShowResult ad_result { get; private set; }

	public void show_ad()
	{
		// In the Windows editor the ad counts as fully watched; with no network, or when ShowAd
		// returns false, it counts as skipped. Otherwise no result is reported here.
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			on_result(ShowResult.Finished);
		}
		else
		{
			if (Application.internetReachability == NetworkReachability.NotReachable || UnityAdsHelper.ShowAd(VIDEO_ZONE, true) == false)
			{
				on_result(ShowResult.Skipped);
			}
		}
	}

	public void on_result(ShowResult result)
	{
		ad_result = result;
			
		// Finished and Failed both continue play; Skipped shows the game-over UI.
		switch(result)
		{
		case ShowResult.Finished: // Watch unity ad completely
			CSingletonMonobehaviour<CGameManager>.Instance.play_continue();
			break;
		case ShowResult.Failed:
			CSingletonMonobehaviour<CGameManager>.Instance.play_continue();
			break;
		case ShowResult.Skipped:
			CContinueUI.show_gameover_ui();
			break;
		}
	}
}

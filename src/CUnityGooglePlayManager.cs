/*
 * Wraps the game-service plugin's singleton for sign-in, leaderboards and achievements, and starts
 * analytics tracking on Awake. Leaderboard and achievement calls go through UM_GameServiceManager.
 * Score and achievement updates are sent only while it reports a connection. user_id remembers the
 * last seen player so is_changed_user can tell whether the account changed.
 */
using UnityEngine;

public class CUnityGooglePlayManager : CSingletonMonobehaviour<CUnityGooglePlayManager>
{
	private const string MAIN_LEADERBOARD_NAME = "leaderboard_high_score";

	public string user_id;

	bool is_run_in_editor()
	{
		if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor )
		{
			return true;
		}

		return false;
	}
	
	void Awake()
	{
        // Starts as "none" rather than empty, so the first is_changed_user call reports a change
        // whether or not a player is connected.
        user_id = "none";

		// Google Analytics
		GoogleAnalytics.StartTracking();
	}

	public void initialize_signin_result(System.Action callback)
	{
		Debug.Log("initialize_signin_result");
		
		// The same callback is added to both the connect and disconnect events;
		// remove_signin_result_callback must receive that same delegate to detach it.
		UM_GameServiceManager.OnPlayerConnected += callback;
		UM_GameServiceManager.OnPlayerDisconnected += callback;
	}

	public void remove_signin_result_callback( System.Action callback )
	{
		Debug.Log("remove_signin_result_callback");
		
		UM_GameServiceManager.OnPlayerConnected -= callback;
		UM_GameServiceManager.OnPlayerDisconnected -= callback;
	}

	public void signin()
	{
		Debug.Log("signin");
        SA_Singleton<UM_GameServiceManager>.Instance.Connect();
	}

	public void signout()
	{
		SA_Singleton<UM_GameServiceManager>.Instance.Disconnect();
	}

	/// <summary>
	/// Compares the connected player's id with the stored user_id, then stores the current id, or
	/// the empty marker when signed out. For example, after a signed-in player, a signed-out call
	/// returns true and the next signed-out call returns false.
	/// </summary>
	public bool is_changed_user()
	{
		bool result = true;

		if( SA_Singleton<UM_GameServiceManager>.Instance.IsConnected && (SA_Singleton<UM_GameServiceManager>.Instance.Player != null) )
		{
			if(SA_Singleton<UM_GameServiceManager>.Instance.Player.PlayerId == CSingletonMonobehaviour<CUnityGooglePlayManager>.Instance.user_id)
			{
				result = false;
			}
			else
			{
				result = true;
			}

			CSingletonMonobehaviour<CUnityGooglePlayManager>.Instance.user_id = SA_Singleton<UM_GameServiceManager>.Instance.Player.PlayerId;
		}
		else
		{
			if( CSingletonMonobehaviour<CUnityGooglePlayManager>.Instance.user_id == string.Empty )
			{
				result = false;
			}
			else
			{
				result = true;
			}
			
			CSingletonMonobehaviour<CUnityGooglePlayManager>.Instance.user_id = string.Empty;
		}

		return result;
	}

	public void show_main_leaderboard()
	{
		SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI(MAIN_LEADERBOARD_NAME);
	}

	public void show_leaderboard( string id )
	{
		// On iPhone without Game Center authentication it only builds a MobileNativeMessage with
		// an unavailable notice instead of opening the leaderboard.
		if( (Application.platform == RuntimePlatform.IPhonePlayer) && (!GameCenterManager.IsPlayerAuthenticated) )
		{
			MobileNativeMessage _m =  new MobileNativeMessage("Game Center Unavailable", "Player is not signed in");
		}
		else
		{
			SA_Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardUI(id);
		}
	}

	public void post_score_to_main_leaderboard( int score )
	{
		// Skipped for QA builds, and the score is dropped, not queued, when not connected.
		if( CSingletonMonobehaviour<CGameManager>.Instance.QA_Version )
		{
			return;
		}

		if( SA_Singleton<UM_GameServiceManager>.Instance.IsConnected )
		{
			Debug.Log( "google connection state : " + GooglePlayConnection.CheckState() );
			SA_Singleton<UM_GameServiceManager>.Instance.SubmitScore( MAIN_LEADERBOARD_NAME, score );
		}
	}

	public void set_leaderboard_score_request_received_callback()
	{
	}

	public void set_achievement_loaded_callback_for_ios(System.Action<ISN_Result> callback)
	{
		// Uses += on the event, so each call adds another handler, and repeated calls deliver the
		// result more than once.
		GameCenterManager.OnAchievementsLoaded += callback;
	}

	public void set_achievement_loaded_callback_for_aos(System.Action<GooglePlayResult> callback)
	{
		GooglePlayManager.ActionAchievementsLoaded += callback;
	}

	public void show_achievement()
	{
		if( (Application.platform == RuntimePlatform.IPhonePlayer) && (!GameCenterManager.IsPlayerAuthenticated) )
		{
			MobileNativeMessage _m =  new MobileNativeMessage("Game Center Unavailable", "Player is not signed in");
		}
		else
		{
			SA_Singleton<UM_GameServiceManager>.Instance.ShowAchievementsUI();
		}
	}

	public void increase_achievement( string achievement_id, float percentages )
	{
		if( SA_Singleton<UM_GameServiceManager>.Instance.IsConnected )
		{
			SA_Singleton<UM_GameServiceManager>.Instance.IncrementAchievement( achievement_id, percentages );
		}
	}

	public void unlock_achievement( string achievement_id )
	{
		if( SA_Singleton<UM_GameServiceManager>.Instance.IsConnected )
		{
			SA_Singleton<UM_GameServiceManager>.Instance.UnlockAchievement( achievement_id );
		}
	}
}

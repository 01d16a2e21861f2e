/*
 * Fetches the top of the first configured leaderboard and stores one score from it as the owner's
 * world best. The callback then broadcasts ScoreUpdate, advances the loading screen and checks the
 * daily reward.
 */
using System.Collections.Generic;
using UnityEngine;

public class CLeaderboardManager : CSingletonMonobehaviour<CLeaderboardManager>
{
	#region MonoBehaviour Function
	private void Awake()
	{
	}
	#endregion

	public void LoadTopScore(int topCount)
	{
		if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected == false) 
		{
			return;
		}

		// Subscribed just before the request and removed at the start of the callback, so each
		// request gets one callback. When not connected, nothing is requested and the callback
		// does not run.
		UM_GameServiceManager.ActionScoresListLoaded += on_score_request_received;
		SA_Singleton<UM_GameServiceManager>.Instance.LoadTopScores(UltimateMobileSettings.Instance.Leaderboards[0].id, topCount, UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL);
	}

	void on_score_request_received(UM_LeaderboardResult result)
	{
		UM_GameServiceManager.ActionScoresListLoaded -= on_score_request_received;

		if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected == false) 
		{
			return;
		}

		if (result.IsSucceeded) 
		{
			UM_Leaderboard leaderboard = result.Leaderboard;
			if (leaderboard != null) 
			{
				CSingleton<CUserManager>.Instance.owner.world_best_score = 0;

				List<UM_Score> scoreList = leaderboard.GetScoresList(UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL);
				int elemCount = scoreList.Count;
				for (int i = 0; i < elemCount; ++i)
				{
					// The first score is taken only if it is strictly greater than the second;
					// otherwise the loop takes the second. [500, 300] gives 500, [500, 500, 300]
					// gives 500 from index 1, [400] gives 400, and an empty list leaves 0.
					if (i == 0 && elemCount > 1)
					{
						if (scoreList[i].LongScore > scoreList[i + 1].LongScore)
						{
							CSingleton<CUserManager>.Instance.owner.world_best_score = (int) scoreList[i].LongScore;
							break;
						}
					}
					else
					{
						CSingleton<CUserManager>.Instance.owner.world_best_score = (int) scoreList[i].LongScore;
						break;
					}
				}

				Messenger.Broadcast("ScoreUpdate");
			}
		}

		// Runs on a failed or empty result too, but not when the connection check above returns
		// early.
		CUIManager.get_uimanager().get_object(UISTATE.LOADING).GetComponent<CUILoading>().set_loading_step(CUILoading.LOADING_STEP.TOPSCORE);
		CUIManager.get_uimanager().get_object(UISTATE.MAIN_MENU).GetComponent<CMainMenuUI>().check_daily_reward();
	}
}

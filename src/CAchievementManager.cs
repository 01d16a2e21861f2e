/*
 * Tracks the game's platform achievements and reports progress to the game service. Awake builds a
 * fixed list of entries, each pairing a static definition (name, goal, incremental flag, type)
 * with a wrapper object, and hooks the platform's achievements-loaded event so that finished
 * incremental entries can be pruned. Gameplay calls the public increase methods. Each one returns
 * early unless the game service is connected, picks entries by type, turns one step into a
 * percentage of the goal and passes it on by achievement name. unlock_scoretype unlocks score
 * thresholds outright and removes them, so the list shrinks as achievements complete.
 */
using System.Collections.Generic;
using UnityEngine;

public class CAchievementManager : CSingletonMonobehaviour<CAchievementManager>
{
	public enum ACHIEVEMENT_TYPE : byte
	{
		PLAYCOUNT = 0,				// 사용자가 게임을 누적해서 플레이한 횟수에 따라 성취 해제 (예. 5, 50, 200회 등)
		SCORE,						// 단일플레이 Score에 따라 성취 해제 (예. Score를 일정수치 이상 기록하면 해제됨)
		ACCUM_SCORE,				// Score를 누적하여 일정수치가 되면 성취 해제 (예. 200, 1000점을 누적되면 자기가 획득한 스코어 만큼 진행도에 누적됨)
		OBTAIN_CARROT_ITEM,			// 아이템 획득 (예. 건초를 획득하던가,)
		OBTAIN_FLOWER_ITEM,			// 아이템 획득 (예. 잔디를 획득하던가,)
		OBTAIN_STAR_ITEM,			// 아이템 획득 (예. 꽃을 획득하던가,)
		OBTAIN_COSTUME_ITEM,		// Costume 아이템 누적 획득
	}

	/// <summary>
	/// Static definition of one achievement: achievement_name is the key passed to the game
	/// service, goal is the count or score at which it completes, and is_incremental_type marks the
	/// entries checked for pruning at 100 percent.
	/// </summary>
	private class CRefAchievement
	{
		public string achievement_name;
		public string id;
		public int goal;
		public bool is_incremental_type;
		public ACHIEVEMENT_TYPE achievement_type;

		public CRefAchievement(string achievement_name, string id, int goal, bool is_incremental_type, ACHIEVEMENT_TYPE achievement_type)
		{
			this.achievement_name = achievement_name;
			this.id = id;
			this.goal = goal;
			this.is_incremental_type = is_incremental_type;
			this.achievement_type = achievement_type;
		}
	}

	/// <summary>
	/// Wraps a definition in the list the manager walks.
	/// </summary>
	private class CAchievement
	{
		public CRefAchievement ref_achievement;
		public int progress;

		public CAchievement(CRefAchievement ref_achievement)
		{
			this.ref_achievement = ref_achievement;
		}
	}

	/// <summary>
	/// Only entries still in this list receive progress or unlocks, and removing an entry is how a
	/// completed achievement is skipped from then on.
	/// </summary>
	private List<CAchievement> achievement_list;

	#region MonoBehaviour Function
	private void Awake()
	{
		achievement_list = new List<CAchievement>();

		//final release 성취목록
		achievement_list.Add(new CAchievement(new CRefAchievement("achievement_welcome", "ACHIEVEMENT_ID_WELCOME", 5, true, ACHIEVEMENT_TYPE.PLAYCOUNT)));
		achievement_list.Add(new CAchievement(new CRefAchievement("achievement_regular", "ACHIEVEMENT_ID_REGULAR", 50, true, ACHIEVEMENT_TYPE.PLAYCOUNT)));
		achievement_list.Add(new CAchievement(new CRefAchievement("achievement_old_customer", "ACHIEVEMENT_ID_OLD_CUSTOMER", 200, true, ACHIEVEMENT_TYPE.PLAYCOUNT)));
		achievement_list.Add(new CAchievement(new CRefAchievement("achievement_5_points", "ACHIEVEMENT_ID_5_POINTS", 5, false, ACHIEVEMENT_TYPE.SCORE)));
		achievement_list.Add(new CAchievement(new CRefAchievement("achievement_30_points", "ACHIEVEMENT_ID_30_POINTS", 30, false, ACHIEVEMENT_TYPE.SCORE)));
		achievement_list.Add(new CAchievement(new CRefAchievement("achievement_100_points", "ACHIEVEMENT_ID_100_POINTS", 100, false, ACHIEVEMENT_TYPE.SCORE)));
		achievement_list.Add(new CAchievement(new CRefAchievement("achievement_250_points", "ACHIEVEMENT_ID_250_POINTS", 250, false, ACHIEVEMENT_TYPE.SCORE)));
		achievement_list.Add(new CAchievement(new CRefAchievement("achievement_hay_collector", "ACHIEVEMENT_ID_HAY_COLLECTOR", 5, true, ACHIEVEMENT_TYPE.OBTAIN_CARROT_ITEM)));
		achievement_list.Add(new CAchievement(new CRefAchievement("achievement_grass_collector", "ACHIEVEMENT_ID_GRASS_COLLECTOR", 50, true, ACHIEVEMENT_TYPE.OBTAIN_FLOWER_ITEM)));
		achievement_list.Add(new CAchievement(new CRefAchievement("achievement_flower_collector", "ACHIEVEMENT_ID_FLOWER_COLLECTOR", 200, true, ACHIEVEMENT_TYPE.OBTAIN_STAR_ITEM)));

		// Only iOS and Android subscribe to a load event. On any other platform
		// update_incrementaltype_achievement is never triggered from here.
		switch(Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
			GameCenterManager.OnAchievementsLoaded += OnGameCenterserviceDataLoaded;
			break;
		case RuntimePlatform.Android:
			GooglePlayManager.ActionAchievementsLoaded += OnGooglePlayServiceDataLoaded;
			break;
		}
	}
	#endregion

	private void OnGameCenterserviceDataLoaded(ISN_Result result)
	{
		// On a successful load, the incremental entries are checked against the service's
		// progress; a failure is only logged.
		if(result.IsSucceeded) 
		{
			update_incrementaltype_achievement();
		} else {
			Debug.Log("Achievments Loaded error[" + result.Error.Code + "]: " + result.Error.Description);
		}
	}

	private void OnGooglePlayServiceDataLoaded(GooglePlayResult result) 
	{
		if(result.isSuccess)
		{
			update_incrementaltype_achievement();
		} else {
			Debug.Log("Achievments Loaded error: " + result.message);
		}
	}

	private void update_incrementaltype_achievement()
	{
		if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected == false) 
		{
			return;
		}

		// Walks backwards so that RemoveAt does not shift entries that have not been visited yet.
		for (int i = achievement_list.Count - 1; i >= 0; --i)
		{
			if (achievement_list[i].ref_achievement.is_incremental_type == true) 
			{
				float progress = SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress(achievement_list[i].ref_achievement.achievement_name);
				// Progress is read as a percentage, and at 100 or above the entry is dropped so
				// that later increase calls skip it.
				if (progress >= 100.0f) 
				{
					achievement_list.RemoveAt(i);
				}
			}
		}
	}

	/// <summary>
	/// Increases the play count achievements.
	/// </summary>
	public void increase_playcount()
	{
		if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected == false)
		{
			return;
		}

		for (int i = 0; i < achievement_list.Count; ++i)
		{
			if (achievement_list[i].ref_achievement.achievement_type != ACHIEVEMENT_TYPE.PLAYCOUNT)
			{
				continue;
			}


			// One play expressed as a percentage of the goal: for goal 5 this is 1/5*100 = 20, and
			// for goal 200 it is 0.5.
			float progress = 1f / achievement_list[i].ref_achievement.goal * 100.0f;

			// On iOS the service's current percentage is added, so the value sent is the new total
			// (40 + 20 = 60 on the third of five plays). On other platforms only the step is sent.
			if(Application.platform == RuntimePlatform.IPhonePlayer) 
			{
				progress += SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress(achievement_list[i].ref_achievement.achievement_name);
			}

			CSingletonMonobehaviour<CUnityGooglePlayManager>.Instance.increase_achievement(achievement_list[i].ref_achievement.achievement_name, progress);
		}
	}

	/// <summary>
	/// Increases the obtain item achievement.
	/// </summary>
	public void increase_obtain_item(ACHIEVEMENT_TYPE ac_type)
	{
		if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected == false)
		{
			return;
		}
		
		for (int i = 0; i < achievement_list.Count; ++i)
		{
			// Stops after the first entry of the requested type, so each call advances at most one
			// achievement.
			if (achievement_list[i].ref_achievement.achievement_type == ac_type)
			{
				float progress = 1f / achievement_list[i].ref_achievement.goal * 100.0f;
				
				if(Application.platform == RuntimePlatform.IPhonePlayer) 
				{
					progress += SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress(achievement_list[i].ref_achievement.achievement_name);
				}
				
				CSingletonMonobehaviour<CUnityGooglePlayManager>.Instance.increase_achievement(achievement_list[i].ref_achievement.achievement_name, progress);
				break;
			}
		}
	}

	/// <summary>
	/// Increases the obtain costume achievements.
	/// </summary>
	public void increase_obtain_costume()
	{
		if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected == false)
		{
			return;
		}
		
		for (int i = 0; i < achievement_list.Count; ++i)
		{
			if (achievement_list[i].ref_achievement.achievement_type != ACHIEVEMENT_TYPE.OBTAIN_COSTUME_ITEM)
			{
				continue;
			}
			
			float progress = 1f / achievement_list[i].ref_achievement.goal * 100.0f;
			
			if(Application.platform == RuntimePlatform.IPhonePlayer) 
			{
				progress += SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress(achievement_list[i].ref_achievement.achievement_name);
			}
			
			CSingletonMonobehaviour<CUnityGooglePlayManager>.Instance.increase_achievement(achievement_list[i].ref_achievement.achievement_name, progress);
		}
	}

	/// <summary>
	/// Increases the accumulated score achievements.
	/// </summary>
	public void increase_accum_score(int score)
	{
		if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected == false)
		{
			return;
		}

		for (int i = 0; i < achievement_list.Count; ++i)
		{
			if (achievement_list[i].ref_achievement.achievement_type != ACHIEVEMENT_TYPE.ACCUM_SCORE)
			{
				continue;
			}
			
			// The score as a percentage of the goal, e.g. 150 points toward a goal of 1000 gives
			// 15.
			float progress = ((float)score / (float)achievement_list[i].ref_achievement.goal) * 100.0f;

			if(Application.platform == RuntimePlatform.IPhonePlayer) 
			{
				progress += SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress(achievement_list[i].ref_achievement.achievement_name);
			}

			CSingletonMonobehaviour<CUnityGooglePlayManager>.Instance.increase_achievement(achievement_list[i].ref_achievement.achievement_name, progress);
		}
	}

	public void unlock_scoretype(int best_score)
	{
		if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected == false) 
		{
			return;
		}

		// Unlocked entries are gathered here and removed after the scan, because removing inside
		// the forward loop would shift indices and skip the next entry.
		List<CAchievement> platform_score_achievement_list = new List<CAchievement>();

		for (int i = 0; i < achievement_list.Count; ++i)
		{
			// A best score of 120 unlocks the 5, 30 and 100 thresholds and leaves the 250 entry in
			// the list.
			if (achievement_list[i].ref_achievement.achievement_type == ACHIEVEMENT_TYPE.SCORE
			    && best_score >= achievement_list[i].ref_achievement.goal)
			{
				Debug.Log("unlock score " + achievement_list[i].ref_achievement.achievement_name);
				SA_Singleton<UM_GameServiceManager>.Instance.UnlockAchievement(achievement_list[i].ref_achievement.achievement_name);
				platform_score_achievement_list.Add(achievement_list[i]);
			}
		}

		for(int i = 0; i < platform_score_achievement_list.Count; ++i)
		{
			achievement_list.Remove(platform_score_achievement_list[i]);
		}
	}
}

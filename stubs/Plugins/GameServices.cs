// Stand-in of the mobile game-services plugins (Ultimate Mobile, Google Play, Game Center), written for this project's calls: one local player, in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Runs plugin callbacks on the next frame, as the real services answer later; lives on a hidden scene object, made again after a scene load.
internal class PluginRunner : MonoBehaviour
{
	static PluginRunner runner;

	public static void NextFrame(Action action)
	{
		if (runner == null)
		{
			runner = new GameObject("PluginRunner").AddComponent<PluginRunner>();
		}
		runner.StartCoroutine(Later(action));
	}

	static IEnumerator Later(Action action)
	{
		yield return null;
		action();
	}
}

public class SA_Singleton<T> where T : class, new()
{
	static T instance;

	public static T Instance { get { return instance ?? (instance = new T()); } }
}

public enum UM_TimeSpan { ALL_TIME }
public enum UM_CollectionType { GLOBAL }
public enum GPBoardTimeSpan { ALL_TIME }
public enum GPCollectionType { GLOBAL }
public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public class UM_PlayerTemplate
{
	public string PlayerId { get; }

	public UM_PlayerTemplate(string id)
	{
		PlayerId = id;
	}
}

public class UM_Score
{
	public long LongScore { get; }

	public UM_Score(long score)
	{
		LongScore = score;
	}
}

public class UM_Leaderboard
{
	public string id { get; }
	List<UM_Score> scores;

	internal UM_Leaderboard(string id, List<UM_Score> scores)
	{
		this.id = id;
		this.scores = scores;
	}

	public List<UM_Score> GetScoresList(UM_TimeSpan timeSpan, UM_CollectionType collection)
	{
		// This stub ignores the time span and collection and gives back the list the board was
		// made with, which is null for boards read from the settings. The plugin gives the scores
		// for the span and collection asked for.
		return scores;
	}
}

public class UM_LeaderboardResult
{
	public bool IsSucceeded { get; }
	public UM_Leaderboard Leaderboard { get; }

	public UM_LeaderboardResult(bool ok, UM_Leaderboard board)
	{
		IsSucceeded = ok;
		Leaderboard = board;
	}
}

// Leaderboard ids come from Resources/UltimateMobileSettings, e.g. {"leaderboards":["leaderboard_high_score"]}.
public class UltimateMobileSettings
{
	static UltimateMobileSettings instance;

	public List<UM_Leaderboard> Leaderboards = new List<UM_Leaderboard>();

	public static UltimateMobileSettings Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new UltimateMobileSettings();
				Hashtable h = (Hashtable)XUtil.MiniJSON.jsonDecode(((TextAsset)Resources.Load("UltimateMobileSettings")).text);
				foreach (string id in (ArrayList)h["leaderboards"])
				{
					instance.Leaderboards.Add(new UM_Leaderboard(id, null));
				}
			}
			return instance;
		}
	}
}

public class UM_GameServiceManager : SA_Singleton<UM_GameServiceManager>
{
	public static event Action<UM_LeaderboardResult> ActionScoresListLoaded;
	public static event Action OnPlayerConnected;
	public static event Action OnPlayerDisconnected;

	readonly Dictionary<string, long> best = new Dictionary<string, long>();
	readonly Dictionary<string, float> achievements = new Dictionary<string, float>();

	public bool IsConnected { get; private set; }
	public UM_PlayerTemplate Player { get; private set; }

	// Signs in one local player; the connected event comes on the next frame.
	public void Connect()
	{
		Debug.Log("[Game services] Signing in...");
		PluginRunner.NextFrame(() =>
		{
			IsConnected = true;
			Player = new UM_PlayerTemplate("local_player");
			Debug.Log("[Game services] Signed in as Local Player");
			OnPlayerConnected?.Invoke();
			GooglePlayConnection.Raise(GPConnectionState.STATE_CONNECTED);
			GooglePlayManager.RaiseAchievementsLoaded();
			GameCenterManager.RaiseAchievementsLoaded();
		});
	}

	public void Disconnect()
	{
		IsConnected = false;
		Player = null;
		Debug.Log("[Game services] Signed out");
		OnPlayerDisconnected?.Invoke();
		GooglePlayConnection.Raise(GPConnectionState.STATE_DISCONNECTED);
	}

	public void SubmitScore(string leaderboardId, int score)
	{
		long old;
		// This stub keeps only the higher score, in memory for this run. The plugin sends the
		// score to the platform's leaderboard.
		if (!best.TryGetValue(leaderboardId, out old) || score > old)
		{
			best[leaderboardId] = score;
		}
		Debug.Log("[Game services] Score " + score + " submitted to " + leaderboardId + " (best " + best[leaderboardId] + ")");
	}

	internal List<UM_Score> Scores(string leaderboardId)
	{
		long s;
		return best.TryGetValue(leaderboardId, out s) ? new List<UM_Score> { new UM_Score(s) } : new List<UM_Score>();
	}

	// One player, so the list holds at most the player's best score (best first).
	public void LoadTopScores(string leaderboardId, int maxResults, UM_TimeSpan timeSpan, UM_CollectionType collection)
	{
		List<UM_Score> list = Scores(leaderboardId);
		PluginRunner.NextFrame(() => ActionScoresListLoaded?.Invoke(new UM_LeaderboardResult(true, new UM_Leaderboard(leaderboardId, list))));
	}

	public UM_Score GetCurrentPlayerScore(string leaderboardId, UM_TimeSpan timeSpan, UM_CollectionType collection)
	{
		return Scores(leaderboardId).FirstOrDefault();
	}

	public void ShowLeaderBoardUI(string leaderboardId)
	{
		List<UM_Score> list = Scores(leaderboardId);
		Debug.Log("[Game services] Leaderboard " + leaderboardId + ": " + (list.Count == 0 ? "no scores" : "1. Local Player " + list[0].LongScore));
	}

	public void ShowAchievementsUI()
	{
		Debug.Log("[Game services] Achievements: " + (achievements.Count == 0 ? "none yet" : string.Join(", ", achievements.Select(a => a.Key + " " + a.Value + "%"))));
	}

	public void IncrementAchievement(string achievementId, float percentage)
	{
		achievements[achievementId] = Math.Min(100f, GetAchievementProgress(achievementId) + percentage);
		Debug.Log("[Game services] Achievement " + achievementId + ": " + achievements[achievementId] + "%");
	}

	public void UnlockAchievement(string achievementId)
	{
		achievements[achievementId] = 100f;
		Debug.Log("[Game services] Achievement unlocked: " + achievementId);
	}

	public float GetAchievementProgress(string achievementId)
	{
		float p;
		return achievements.TryGetValue(achievementId, out p) ? p : 0f;
	}
}

public class GooglePlayConnectionResult
{
}

public static class GooglePlayConnection
{
	public static event Action<GPConnectionState> ActionConnectionStateChanged;

	internal static void Raise(GPConnectionState state)
	{
		ActionConnectionStateChanged?.Invoke(state);
	}

	public static GPConnectionState CheckState()
	{
		return SA_Singleton<UM_GameServiceManager>.Instance.IsConnected ? GPConnectionState.STATE_CONNECTED : GPConnectionState.STATE_DISCONNECTED;
	}
}

public class GooglePlayResult
{
	public bool isSuccess { get; }
	public string message { get; }

	public GooglePlayResult(bool ok, string message)
	{
		isSuccess = ok;
		this.message = message;
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	public static event Action<GooglePlayResult> ActionAchievementsLoaded;

	internal static void RaiseAchievementsLoaded()
	{
		ActionAchievementsLoaded?.Invoke(new GooglePlayResult(true, "achievements loaded"));
	}

	public void LoadTopScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
	{
		Debug.Log("[Google Play] Top scores of " + leaderboardId + ": " + string.Join(", ", SA_Singleton<UM_GameServiceManager>.Instance.Scores(leaderboardId).Select(s => s.LongScore)));
	}
}

public class ISN_Error
{
	public int Code { get; }
	public string Description { get; }
}

// Loading always succeeds here, so there is never an error.
public class ISN_Result
{
	public bool IsSucceeded { get { return true; } }
	public ISN_Error Error { get; }
}

public static class GameCenterManager
{
	public static event Action<ISN_Result> OnAchievementsLoaded;

	public static bool IsPlayerAuthenticated { get { return SA_Singleton<UM_GameServiceManager>.Instance.IsConnected; } }

	internal static void RaiseAchievementsLoaded()
	{
		OnAchievementsLoaded?.Invoke(new ISN_Result());
	}
}

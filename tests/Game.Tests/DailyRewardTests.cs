/*
 * Drives the daily-reward popup through the main scene. Each test loads the scene, usually with
 * the loopback time server started first. It then checks the seven day entries, the granted stars
 * or carrots, savedata.txt and the two SecurePrefs keys that hold the reward state. A reload with
 * keep_folder true keeps the save and prefs, so a test can rewrite the stored day with
 * MakeItTheNextDay between loads and see the next grant.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DailyRewardTests
{
	/// <summary>
	/// Key of the last rewarded day of the month, stored as a string such as "17".
	/// </summary>
	const string DAY_KEY = "last_reward_received_day_key";
	/// <summary>
	/// Key of the position in the seven-day cycle after the last grant: "1" after day one, "2"
	/// after day two, back to "0" after day seven.
	/// </summary>
	const string COUNT_KEY = "last_reward_received_count_key";

	static GameObject Popup()
	{
		// Only active objects are searched, so this returns null once the popup is closed or was
		// never opened.
		return GameScene.Find("DailyRewardPopup(Clone)");
	}

	static DailyReward[] Days()
	{
		// Passing true also returns inactive entries, so all seven days come back even while some
		// are hidden.
		return Popup().GetComponentsInChildren<DailyReward>(true);
	}

	// The main scene with the time server answering, run until the loading screen has closed.
	static void LoadWithTimeServer(bool keep_folder = false)
	{
		GameScene.StartTimeServer();
		GameScene.LoadMain(0.5f, keep_folder);
	}

	// The stored last-reward day set to another day than the time server's, as the manager stores it.
	static void MakeItTheNextDay(string count = null)
	{
		// today % 28 + 1 never equals today for any day 1..31 (27 gives 28, 28 gives 1, 31 gives
		// 4), and it stays a valid day in every month.
		int today = DateTime.UtcNow.Day;
		SecurePrefs.Instance.SetString(DAY_KEY, (today % 28 + 1).ToString());
		// A null count leaves the stored cycle position alone, so the next reward follows the last
		// one granted.
		if (count != null) SecurePrefs.Instance.SetString(COUNT_KEY, count);
	}

	static bool Marked(DailyReward day)
	{
		// Both are needed: the check object must be shown and the entry's background must have
		// switched to the off sprite.
		return day.sprite_check.gameObject.activeSelf && day.GetComponent<UISprite>().spriteName == "daily_reward_day_bg_off";
	}

	[Fact]
	public void Daily_reward_popup_shows_seven_days_gives_todays_reward_and_saves_it()
	{
		LoadWithTimeServer();

		Assert.NotNull(Popup());
		Assert.Same(CUIManager.get_uimanager().root_anchor, Popup().transform.parent);
		Assert.False(GameScene.Visible(UISTATE.LOADING));
		DailyReward[] days = Days();
		Assert.Equal(7, days.Length);
		// The labels, amount and icons are already filled in on the first frame after loading,
		// before any reward animation has run.
		Assert.Equal(new[] { "1 day", "2 day", "3 day", "4 day", "5 day", "6 day", "7 day" }, days.Select(d => d.label_day.text));
		Assert.Equal("X 5", days[0].label_amount.text);
		Assert.Equal("icon_star", days[0].sprite_icon.spriteName);
		Assert.Equal("icon_carrot", days[1].sprite_icon.spriteName);
		Assert.All(days.Skip(1), d => Assert.False(d.sprite_check.gameObject.activeSelf));
		// The confirm button is absent until the day's check mark has finished appearing.
		Assert.Null(GameScene.Find("button_confirm"));

		// One second lets day one's check reach full scale; by then the 5 stars are granted, saved
		// to savedata.txt and recorded in the prefs.
		GameScene.Run(1f);
		Assert.True(Marked(days[0]));
		Assert.Equal(Vector3.one, days[0].sprite_check.transform.localScale);
		Assert.Equal(5, CUserManager.Instance.owner.star);
		Assert.Contains("\"star\":5", File.ReadAllText(Path.Combine(GameScene.Folder, "savedata.txt")));
		// The stored day is the UTC day of the month, the same form MakeItTheNextDay writes.
		Assert.Equal(DateTime.UtcNow.Day.ToString(), SecurePrefs.Instance.GetString(DAY_KEY, "0"));
		Assert.Equal("1", SecurePrefs.Instance.GetString(COUNT_KEY, "0"));

		GameScene.Click("button_confirm");
		GameScene.Run(0.1f);
		Assert.Null(Popup());
		Assert.True(GameScene.Visible(UISTATE.MAIN_MENU));
	}

	[Fact]
	public void No_second_popup_on_the_same_day()
	{
		LoadWithTimeServer();
		GameScene.Run(1f);
		GameScene.Click("button_confirm");

		// Reloading over the same folder keeps today's stored day, so no second popup opens and
		// the stars stay at 5.
		LoadWithTimeServer(true);

		Assert.Null(Popup());
		Assert.False(GameScene.Visible(UISTATE.LOADING));
		Assert.Equal(5, CUserManager.Instance.owner.star);
		Assert.Equal("1", SecurePrefs.Instance.GetString(COUNT_KEY, "0"));
	}

	[Fact]
	public void Next_day_gives_the_next_reward_and_the_cycle_wraps_after_the_seventh()
	{
		LoadWithTimeServer();
		MakeItTheNextDay();
		LoadWithTimeServer(true);

		Assert.True(Marked(Days()[0]));
		// Right after the reload day one already counts as taken, while day two's check has not
		// yet shrunk to Vector3.one.
		Assert.Equal(new Vector3(3, 3, 1), Days()[1].sprite_check.transform.localScale);
		// Day two's 20 carrots are granted at load time, before its animation ends.
		Assert.Equal(20, CUserManager.Instance.owner.carrot);
		Assert.Equal("2", SecurePrefs.Instance.GetString(COUNT_KEY, "0"));

		// With the stored position at "6" the next grant is day seven: every entry is marked, 10
		// more stars arrive (5 + 10 = 15) and the position wraps to "0".
		MakeItTheNextDay("6");
		LoadWithTimeServer(true);
		GameScene.Run(1f);
		Assert.All(Days(), d => Assert.True(Marked(d)));
		Assert.Equal(15, CUserManager.Instance.owner.star);
		Assert.Equal("0", SecurePrefs.Instance.GetString(COUNT_KEY, "1"));

		// After the wrap, the next day is day one again, adding 5 stars (15 + 5 = 20).
		MakeItTheNextDay();
		LoadWithTimeServer(true);
		Assert.All(Days().Skip(1), d => Assert.False(d.sprite_check.gameObject.activeSelf));
		Assert.Equal(20, CUserManager.Instance.owner.star);
	}

	[Fact]
	public void Without_a_time_server_no_reward_and_the_menu_loads()
	{
		GameScene.Reset();
		// Reset points the proxy at the time server's port whenever an earlier test started one,
		// so it is pointed back at port 9 here, the address Reset uses when no server has been
		// started.
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9");
		// The scene is loaded directly, not through LoadMain, because its Reset would restore the
		// proxy to the running server.
		Engine.LoadScene("main");
		GameScene.Run(0.5f);
		GameScene.RunUntilLoaded();

		Assert.Null(Popup());
		Assert.False(GameScene.Visible(UISTATE.LOADING));
		Assert.True(GameScene.Visible(UISTATE.MAIN_MENU));
		Assert.Equal(0, CUserManager.Instance.owner.star);
		// The default "0" comes back, so no rewarded day was ever stored.
		Assert.Equal("0", SecurePrefs.Instance.GetString(DAY_KEY, "0"));
	}
}

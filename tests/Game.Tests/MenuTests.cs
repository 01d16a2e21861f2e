/*
 * Checks the main menu, its popups and the screens after a game in a loaded scene by clicking NGUI
 * buttons, advancing game time and reading sprites, labels, the save file, PlayerPrefs and
 * captured console text. Static helpers wrap the shared steps: playing a game to the game-over
 * screen by hand or with the QA auto play, capturing output, clicking inside one screen, and
 * waiting out the menu's real-time helper thread. Each fact starts with GameScene.LoadMain, and
 * the facts that check persistence call LoadMain(3f, true) a second time before checking the
 * settings again. Dispose waits for the helper thread after every fact, so its callback lands
 * before the next fact loads.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class MenuTests : IDisposable
{
	// The editor helper threads started by the test call back into the scene; the next test's
	// reset must not come before them.
	public void Dispose()
	{
		WaitForEditorAdThread();
	}

	static string Saved()
	{
		// The facts only search this text for fragments such as "sound":0, so nothing here depends
		// on the file's other contents.
		return File.ReadAllText(Path.Combine(GameScene.Folder, "savedata.txt"));
	}

	static bool MusicPlays()
	{
		// One playing source on the sound manager's object is enough to count as music playing.
		return CSoundManager.Instance.gameObject.GetComponents<AudioSource>().Any(s => s.isPlaying);
	}

	static string Sprite(string name)
	{
		return GameScene.Find(name).GetComponent<UISprite>().spriteName;
	}

	// What the program printed (the services stand-in prints the screens it shows) and its errors.
	static string Output(Action action)
	{
		// Both streams go to one writer, so errors show up in the same text; the finally block
		// restores the console even when the action or an assertion inside it throws, and then
		// nothing is returned.
		TextWriter out_before = Console.Out, err_before = Console.Error;
		StringWriter writer = new StringWriter();
		Console.SetOut(writer);
		Console.SetError(writer);
		try
		{
			action();
		}
		finally
		{
			Console.SetOut(out_before);
			Console.SetError(err_before);
		}
		return writer.ToString();
	}

	// An NGUI click on a button of one screen (names such as button_language repeat across screens).
	static void ClickIn(UISTATE state, string name)
	{
		// The search is limited to the given screen's object, so a button with the same name on
		// another screen is not the one clicked.
		GameObject target = CGameUtility.find_in(GameScene.Screen<Transform>(state).gameObject, name);
		// Set before OnClick, so that during the click UICamera reports the target as the object
		// under the pointer.
		UICamera.hoveredObject = target;
		target.SendMessage("OnClick");
		Engine.Frame(GameScene.DT);
	}

	// The editor's stand-in for a closed ad: a helper thread of the menu and of the game-over
	// screen calls back after two seconds of real time.
	static void WaitForEditorAdThread()
	{
		// 2100 ms is 100 ms past the thread's two seconds; the short run afterwards lets the scene
		// handle the callback in a frame.
		Thread.Sleep(2100);
		GameScene.Run(0.1f);
	}

	// One game from the menu of a player past the tutorial: the goat runs straight until it
	// falls; the continue is declined.
	static void PlayToGameOver()
	{
		// With the tutorial stored as cleared, the run has no tutorial stops, so the goat runs
		// straight into a wall with no taps.
		CSingleton<DRADAFEN_Prefs>.Instance.SetString("tutorial", "clear");
		GameScene.Click("button_play");
		GameScene.Run(1f);
		GameScene.Click("button_taptoplay");
		GameScene.Run(6f);
		// After 6 s the continue popup is up; declining it leads to the game-over screen within
		// the next 3 s.
		GameScene.Click("button_cancel");
		GameScene.Run(3f);
		Assert.True(GameScene.Visible(UISTATE.GAMEOVER));
		WaitForEditorAdThread();
	}

	// A game run by the QA menu's auto play until the goat has made ten points and carrots; then it
	// runs straight until it falls and the continue is declined.
	static void AutoPlayToGameOver(CGameManager game)
	{
		game.QA_Version = true;
		Engine.ClickGui("DebugMode");
		GameScene.Run(0.1f);
		Engine.ClickGui("Auto Play");
		GameScene.Click("button_play");
		GameScene.Click("button_taptoplay");
		// The loop is capped at 240 steps of 0.25 s, which is 60 s of game time, and stops once
		// both counters reach 10. Nothing asserts that they did.
		for (int i = 0; i < 240 && (game.IngameCarrot < 10 || game.IngameScore < 10); i++) GameScene.Run(0.25f);
		// The second click unticks auto play, so the goat stops turning and falls, which brings up
		// the continue popup within 900 frames.
		Engine.ClickGui("Auto Play");
		for (int i = 0; i < 900 && !GameScene.Visible(UISTATE.POPUP_CONTINUE); i++) GameScene.Run(GameScene.DT);
		GameScene.Click("button_cancel");
		Assert.True(GameScene.Visible(UISTATE.GAMEOVER));
		WaitForEditorAdThread();
	}

	[Fact]
	public void Sound_button_toggles_sound_saves_it_and_the_next_start_keeps_it()
	{
		GameScene.LoadMain();
		WaitForEditorAdThread();
		// The music is checked only after the helper thread's callback, because the callback turns
		// the sound back on.
		Assert.True(MusicPlays());
		Assert.Equal("b_sound", Sprite("button_sound"));

		GameScene.Click("button_sound");

		Assert.Equal("b_sound_off", Sprite("button_sound"));
		Assert.False(MusicPlays());
		Assert.Equal(0f, NGUITools.soundVolume);
		Assert.Contains("\"sound\":0", Saved());

		// The second load must rebuild the off state from the saved data: the sprite and the
		// silence both come from it.
		GameScene.LoadMain(3f, true);
		WaitForEditorAdThread();
		Assert.Equal("b_sound_off", Sprite("button_sound"));
		Assert.False(MusicPlays());

		GameScene.Click("button_sound");
		Assert.Equal("b_sound", Sprite("button_sound"));
		Assert.True(MusicPlays());
		Assert.Contains("\"sound\":1", Saved());
	}

	[Fact]
	public void Achievements_button_shows_the_progress_of_plays_and_items_a_second_later()
	{
		CGameManager game = GameScene.LoadMain();
		AutoPlayToGameOver(game);

		GameScene.Click("button_achive");
		// The 1.1 s is split into 0.9 s and 0.2 s to show that the screen prints only after about
		// one second, not at once.
		Assert.DoesNotContain("Achievements:", Output(() => GameScene.Run(0.9f)));
		string shown = Output(() => GameScene.Run(0.2f));

		Assert.Contains("achievement_welcome 20%", shown);
		Assert.Contains("achievement_hay_collector", shown);
	}

	[Fact]
	public void Rank_button_shows_the_posted_score_a_second_later()
	{
		CGameManager game = GameScene.LoadMain();
		PlayToGameOver();

		GameScene.Click("button_rank");
		Assert.DoesNotContain("Leaderboard", Output(() => GameScene.Run(0.9f)));
		string shown = Output(() => GameScene.Run(0.2f));

		// The only posted score comes from the one game, so the local player is expected at rank 1
		// with game.CurrentScore.
		Assert.Contains("leaderboard_high_score: 1. Local Player " + game.CurrentScore, shown);
	}

	[Fact]
	public void Language_choice_is_saved_switches_the_texts_and_stays_for_the_next_start()
	{
		GameScene.LoadMain();
		GameScene.Click("button_language");
		Assert.Equal(13, GameScene.Screen<CUILanguage>(UISTATE.LANGUAGE).GetComponentsInChildren<CLanguageButton>().Length);
		// Button 0 is ticked on a fresh start; button 1 is the Korean entry, the one clicked
		// below.
		Assert.True(GameScene.Find("language_button(Clone)", 0).GetComponent<UIToggle>().value);
		Assert.Equal("한국어", GameScene.Label("label_language", 1));

		GameScene.Click("language_button(Clone)", 1);

		Assert.Equal("KR", PlayerPrefs.GetString("Language"));
		Assert.Contains("\"language\":1", Saved());
		Assert.Equal("내 최고 점수 [FFCD00]0[-]", GameScene.Label("label_your_best"));
		Assert.Equal("세계 최고 점수 [FFCD00]0[-]", GameScene.Label("label_world_best"));
		GameScene.Click("button_ok");
		Assert.False(GameScene.Visible(UISTATE.LANGUAGE));

		GameScene.LoadMain(3f, true);
		Assert.Equal("내 최고 점수 [FFCD00]0[-]", GameScene.Label("label_your_best"));
		GameScene.Click("button_language");
		Assert.True(GameScene.Find("language_button(Clone)", 1).GetComponent<UIToggle>().value);
		Assert.False(GameScene.Find("language_button(Clone)", 0).GetComponent<UIToggle>().value);
		// Opening the screen again must not add buttons: the count stays at 13.
		Assert.Equal(13, GameScene.Screen<CUILanguage>(UISTATE.LANGUAGE).GetComponentsInChildren<CLanguageButton>().Length);
	}

	[Fact]
	public void Language_switch_at_game_over_rebuilds_its_bonus_text()
	{
		CGameManager game = GameScene.LoadMain();
		// The 30 carrots pay for shop costume 1; button_touch and button_help_close then dismiss
		// what the purchase shows before the game.
		game.CurrentCarrot = 30;
		GameScene.Click("button_shop");
		GameScene.Click("costume_item(Clone)", 1);
		GameScene.Click("button_touch");
		GameScene.Click("button_help_close");
		AutoPlayToGameOver(game);
		// The bonus is integer division, so an IngameScore of 23 gives " +2)".
		string bonus = " +" + game.IngameScore / 10 + ")";
		Assert.Equal("(Bonus" + bonus, GameScene.Label("num_bonus_score"));

		GameScene.Click("button_language");
		GameScene.Click("language_button(Clone)", 1);

		Assert.Equal("(보너스" + bonus, GameScene.Label("num_bonus_score"));
	}

	[Fact]
	public void Help_opens_from_the_panel_and_closes_by_its_button_or_the_back_key()
	{
		GameScene.LoadMain();
		GameScene.Click("button_help");
		Assert.True(GameScene.Visible(UISTATE.HELP));
		GameScene.Click("button_help_close");
		Assert.False(GameScene.Visible(UISTATE.HELP));

		GameScene.Click("button_help");
		GameScene.Key(KeyCode.Escape);
		// The 0.1 s run gives the game frames to handle the back key.
		GameScene.Run(0.1f);
		Assert.False(GameScene.Visible(UISTATE.HELP));
		Assert.True(GameScene.Visible(UISTATE.MAIN_MENU));
	}

	[Fact]
	public void Options_sign_out_and_in_open_the_language_popup_and_close()
	{
		GameScene.LoadMain();
		UM_GameServiceManager services = SA_Singleton<UM_GameServiceManager>.Instance;
		CUIManager.get_uimanager().set_visible(UISTATE.OPTION, true);

		ClickIn(UISTATE.OPTION, "button_login");
		// Signing out takes effect at once; signing back in is reported only after a frame has
		// run.
		Assert.False(services.IsConnected);
		ClickIn(UISTATE.OPTION, "button_login");
		GameScene.Run(0.1f);
		Assert.True(services.IsConnected);

		ClickIn(UISTATE.OPTION, "button_language");
		Assert.True(GameScene.Visible(UISTATE.POPUP_SELECT_LANGUAGE));
		ClickIn(UISTATE.POPUP_SELECT_LANGUAGE, "button_close");
		Assert.False(GameScene.Visible(UISTATE.POPUP_SELECT_LANGUAGE));
		ClickIn(UISTATE.OPTION, "button_close");
		Assert.False(GameScene.Visible(UISTATE.OPTION));
	}

	[Fact]
	public void Signed_out_a_game_posts_no_score_and_makes_no_achievement_progress()
	{
		GameScene.LoadMain();
		CUIManager.get_uimanager().set_visible(UISTATE.OPTION, true);
		ClickIn(UISTATE.OPTION, "button_login");
		ClickIn(UISTATE.OPTION, "button_close");

		// The whole game is captured, so no submission or achievement message may appear anywhere
		// in it.
		string printed = Output(PlayToGameOver);

		Assert.DoesNotContain("submitted", printed);
		Assert.DoesNotContain("Achievement", printed);
		Assert.Equal(0f, SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress("achievement_welcome"));
	}

	[Fact]
	public void Fade_shows_the_white_panel_runs_the_first_callback_covered_and_the_second_after()
	{
		GameScene.LoadMain();
		int first = 0, second = 0;
		bool covered_at_first = false;
		CUIManager.get_uimanager().begin_fade(() => { first++; covered_at_first = GameScene.Visible(UISTATE.FADE_INOUT_PANEL); }, () => second++);

		GameScene.Run(0.3f);
		Assert.True(GameScene.Visible(UISTATE.FADE_INOUT_PANEL));
		Assert.Equal(0, first);
		// Hiding all screens mid-fade must leave the fade panel shown.
		CUIManager.get_uimanager().set_visible_all(false);
		Assert.True(GameScene.Visible(UISTATE.FADE_INOUT_PANEL));
		// At 0.7 s the first callback has run while the panel covered the screen; by 1.4 s the
		// panel is gone and the second callback has run exactly once.
		GameScene.Run(0.4f);
		Assert.Equal(1, first);
		Assert.True(covered_at_first);
		Assert.Equal(0, second);
		GameScene.Run(0.7f);
		Assert.False(GameScene.Visible(UISTATE.FADE_INOUT_PANEL));
		Assert.Equal(1, second);
		Assert.Equal(1, first);
	}

	[Fact]
	public void Every_registered_screen_opens_and_closes_through_set_visible()
	{
		GameScene.LoadMain();
		CUIManager ui = CUIManager.get_uimanager();
		foreach (UISTATE state in Enum.GetValues(typeof(UISTATE)))
		{
			// NONE is skipped because it names no screen.
			if (state == UISTATE.NONE) continue;
			string printed = Output(() =>
			{
				ui.set_visible(state, true);
				// The shop's callers fill it right after showing it.
				if (state == UISTATE.SHOP) GameScene.Screen<CUIShop>(state).show();
				GameScene.Run(0.1f);
				Assert.True(GameScene.Visible(state), state + " not shown");
				ui.set_visible(state, false);
				GameScene.Run(0.1f);
			});
			Assert.False(GameScene.Visible(state), state + " not hidden");
			// Any exception printed while a screen opens or closes fails the fact, even one the
			// game catches and logs.
			Assert.DoesNotContain("Exception", printed);
			// Some screens, such as the pause and exit popups, set the time scale to 0, so each
			// state starts again from 1.
			Time.timeScale = 1f;
		}
	}
}

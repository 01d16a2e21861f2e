using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class PauseTests
{
	const float DT = GameScene.DT;

	static readonly Stopwatch since_load = new Stopwatch();

	static CGameManager load(bool keep_folder = false)
	{
		CGameManager game = GameScene.LoadMain(3f, keep_folder);
		since_load.Restart();
		return game;
	}

	// Main menu → play → tap to play. The first game runs the tutorial unless it is stored as cleared.
	// The menu's editor thread (an ad closed 2 real seconds in: sound back on) lands first, as it does
	// before a user plays.
	static CGameManager start_run(bool tutorial_cleared, bool keep_folder = false, bool sound_off = false)
	{
		CGameManager game = load(keep_folder);
		Thread.Sleep(Math.Max(0, 2100 - (int)since_load.ElapsedMilliseconds));
		Engine.Frame(DT);
		if (tutorial_cleared) CSingleton<DRADAFEN_Prefs>.Instance.SetString("tutorial", "clear");
		if (sound_off) GameScene.Click("button_sound");
		GameScene.Click("button_play");
		GameScene.Run(0.5f);
		GameScene.Click("button_taptoplay");
		return game;
	}

	// The back key: pressed in one frame, released (GetKeyUp) in the next.
	static void back()
	{
		GameScene.Key(KeyCode.Escape);
		Engine.Frame(DT);
	}

	// Asking for a screen that was never opened would make it (and a pause popup made and hidden sets
	// the time scale back to 1), so one not made yet counts as hidden.
	static bool shown(UISTATE state)
	{
		return CUIManager.get_uimanager().has_created(state) && GameScene.Visible(state);
	}

	static Vector3 on_path()
	{
		return CGameManager.Instance.player_movement.transform.position - GameObject.Find("BlockGenerator").transform.position;
	}

	static float fx_volume()
	{
		return CSoundManager.Instance.gameObject.GetComponents<AudioSource>().First(s => s.clip.name == "FX_GOAT_TURN").volume;
	}

	static void run_until(Func<bool> done, float max_seconds)
	{
		for (int i = 0; i < max_seconds / DT && !done(); ++i) Engine.Frame(DT);
		Assert.True(done(), "not reached in " + max_seconds + " s");
	}

	// The block that the goat's front has just entered.
	static CBlock block_ahead(float direction)
	{
		Vector3 front = on_path() + (direction < 0 ? new Vector3(0.5f, 0, 0) : new Vector3(0, 0, -0.5f));
		return GameObject.Find("BlockGenerator").GetComponentsInChildren<CBlock>().Where(b => b.tag == "cube")
			.OrderBy(b => Vector2.Distance(new Vector2(b.transform.localPosition.x, b.transform.localPosition.z), new Vector2(front.x, front.z))).First();
	}

	[Fact]
	public void Back_in_a_run_opens_the_pause_popup_and_a_tap_on_its_background_resumes()
	{
		CGameManager game = start_run(true);
		GameScene.Run(0.1f);
		back();

		Assert.True(shown(UISTATE.POPUP_PAUSE));
		Assert.True(GameScene.Find("icon_pause") != null);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(0f, fx_volume());
		Vector3 at = on_path();
		GameScene.Tap();
		GameScene.Run(0.5f);
		Assert.Equal(at, on_path());
		Assert.Equal(-1f, game.player_movement.get_direction());

		GameScene.Click("background");
		Assert.False(shown(UISTATE.POPUP_PAUSE));
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1f, fx_volume());
		GameScene.Run(0.1f);
		Assert.True(on_path().x > at.x + 0.2f);
		Assert.False(game.is_gameover());
	}

	[Fact]
	public void App_pause_opens_the_same_popup_resume_leaves_it_up_and_after_game_over_neither_pause_nor_back_opens_it()
	{
		CGameManager game = start_run(true, sound_off: true);
		GameScene.Run(0.1f);
		GameScene.Key(KeyCode.P);
		Assert.True(shown(UISTATE.POPUP_PAUSE));
		Assert.Equal(0f, Time.timeScale);
		GameScene.Key(KeyCode.R);
		Assert.True(shown(UISTATE.POPUP_PAUSE));
		Assert.Equal(0f, Time.timeScale);
		back();
		Assert.False(shown(UISTATE.POPUP_PAUSE));
		Assert.Equal(1f, Time.timeScale);
		// sound was switched off on the menu, so effects stay silent after the resume
		Assert.Equal(0f, fx_volume());

		run_until(() => game.is_gameover(), 10f);
		GameScene.Key(KeyCode.P);
		back();
		Assert.False(shown(UISTATE.POPUP_PAUSE));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void Back_on_the_main_menu_opens_the_exit_dialog_cancel_resumes_and_ok_quits()
	{
		load();
		back();
		Assert.True(shown(UISTATE.POPUP_EXIT));
		Assert.Equal(0f, Time.timeScale);

		GameScene.Click("button_cancel");
		Assert.False(shown(UISTATE.POPUP_EXIT));
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Engine.QuitRequested);

		back();
		GameScene.Click("button_ok");
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void Back_goes_to_the_screen_opened_last_or_else_to_the_topmost_open_screen_of_the_list()
	{
		CGameManager game = load();
		CSingleton<DRADAFEN_Prefs>.Instance.SetString("tutorial", "clear");
		GameScene.Click("button_help");
		back();
		Assert.False(shown(UISTATE.HELP));
		Assert.False(shown(UISTATE.POPUP_EXIT));
		Assert.True(shown(UISTATE.MAIN_MENU));
		back();
		Assert.True(shown(UISTATE.POPUP_EXIT));
		back();
		Assert.False(shown(UISTATE.POPUP_EXIT));
		Assert.Equal(1f, Time.timeScale);

		// The in-game buttons open after the tap-to-play screen and are not in the list.
		GameScene.Click("button_play");
		GameScene.Run(0.5f);
		Assert.Equal(UISTATE.INGAME_UNDER_BUTTON, CUIManager.get_uimanager().latest_opened_ui);
		back();
		Assert.True(shown(UISTATE.POPUP_EXIT));
		GameScene.Click("button_cancel");
		Assert.True(shown(UISTATE.TAP_TO_PLAY));

		// The continue popup goes back to the game-over screen, which asks to exit.
		GameScene.Click("button_taptoplay");
		run_until(() => shown(UISTATE.POPUP_CONTINUE), 15f);
		back();
		Assert.False(shown(UISTATE.POPUP_CONTINUE));
		Assert.True(shown(UISTATE.GAMEOVER));
		back();
		Assert.True(shown(UISTATE.POPUP_EXIT));
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void First_game_tutorial_stops_before_each_turn_the_help_tap_turns_and_the_third_turn_clears_it()
	{
		CGameManager game = start_run(false);
		Assert.True(game.bTutorialMode);
		for (int turn = 1; turn <= 3; ++turn)
		{
			run_until(() => shown(UISTATE.TURN_TUTORIAL), 10f);
			float direction = game.player_movement.get_direction();
			Assert.Equal(direction < 0 ? BLOCK_COORD.Z : BLOCK_COORD.X, block_ahead(direction).next_block.coords);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(new[] { "img_" + turn }, new[] { "img_1", "img_2", "img_3" }.Where(n => GameScene.Find(n) != null));
			Vector3 at = on_path();
			back();
			GameScene.Key(KeyCode.P);
			GameScene.Run(0.3f);
			Assert.Equal(at, on_path());
			Assert.False(shown(UISTATE.POPUP_PAUSE));

			GameScene.Click("button_touch");
			Assert.False(shown(UISTATE.TURN_TUTORIAL));
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(-direction, game.player_movement.get_direction());
			Assert.Equal(turn < 3, game.bTutorialMode);
			// The goat runs on into the block past the turn, clear of the walls of the block before.
			int score = game.CurrentScore;
			run_until(() => game.CurrentScore > score, 1f);
			Assert.False(game.is_gameover());
		}
		Assert.Equal("clear", DRADAFEN_Prefs.Instance.GetString("tutorial"));

		// A later game runs without the tutorial: nothing stops the goat before the wall.
		game = start_run(false, true);
		Assert.False(game.bTutorialMode);
		run_until(() => game.is_gameover() || shown(UISTATE.TURN_TUTORIAL), 10f);
		Assert.True(game.is_gameover());
	}
}


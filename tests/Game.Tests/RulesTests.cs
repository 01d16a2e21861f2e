/*
 * Exercises the game's rule code through the GameScene harness: user data round-tripping through
 * its JSON and loading from savedata.txt, weighted table rolls and the level decoy chance, the
 * one-time import of an older costume state, the one-continue-per-game rule and block pooling.
 * Each test first calls GameScene.Reset or GameScene.LoadMain, so it starts from freshly set
 * static state. Dispose then waits out the editor threads whenever scene objects remain, because
 * the next test's Reset would clear the static those threads still read.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test and calls Dispose after it, so the wait in Dispose
/// falls between tests.
/// </summary>
public class RulesTests : IDisposable
{
	public void Dispose()
	{
		// The 2.1 s sleep runs only when scene objects remain after the test; an empty scene skips
		// it.
		if (Engine.SceneObjects.Any())
			wait_editor_threads();
	}

	// The menu's and the game over screen's editor threads read a static 2 s after they start;
	// a Reset (next test, or a second start) clears it, so they must end first.
	static void wait_editor_threads()
	{
		// 2100 ms is the 2 s read delay plus a 100 ms margin.
		System.Threading.Thread.Sleep(2100);
	}

	[Fact]
	public void User_data_round_trips_through_its_json_and_the_list_is_replaced()
	{
		GameScene.Reset();
		CUser saved = new CUser();
		saved.update_carrot(12);
		saved.update_flower(3);
		saved.update_star(4);
		saved.update_best_score(999);
		saved.characters.Add(2);
		saved.characters.Add(5);
		saved.set_ad_flag(true);
		saved.set_shadow_on_off(false);
		saved.set_sound_on_off(false);
		saved.set_language(GAME_LANGUAGE.JA);
		saved.increase_playcount();
		saved.increase_playcount();

		// The loaded user starts with character 7, so a result of {2, 5} rather than {7, 2, 5}
		// shows that the list is replaced, not appended to.
		CUser loaded = new CUser();
		loaded.characters.Add(7);
		loaded.update_from_json_string(saved.ToString());

		Assert.Equal(new[] { 12, 3, 4, 999 }, new[] { loaded.carrot, loaded.flower, loaded.star, loaded.best_score });
		Assert.Equal(new[] { 2, 5 }, loaded.characters);
		Assert.True(loaded.is_ad_removed());
		// set_shadow_on_off(false) comes back as the integer flag 0.
		Assert.Equal(0, loaded.shadow_flag);
		Assert.False(loaded.is_sound_on());
		Assert.Equal((int)GAME_LANGUAGE.JA, loaded.language);
		// Two increase_playcount calls on a new user give 2.
		Assert.Equal(2, loaded.playcount);
	}

	[Fact]
	public void User_load_keeps_missing_keys_and_changes_nothing_for_an_unknown_or_missing_version()
	{
		// A save with keys missing (an older save) read by the game's start.
		GameScene.Reset();
		// character_count says 3, but only char_000 and char_002 are present; the load keeps the
		// entries it finds, giving {4, 6}. flower and the sound flag are absent too, so they keep
		// their defaults of 0 and on.
		File.WriteAllText(Path.Combine(GameScene.Folder, "savedata.txt"), "{\"version\":1,\"carrot\":5,\"character_count\":3,\"char_000\":4,\"char_002\":6}");
		GameScene.LoadMain(3f, true);

		CUser owner = CUserManager.Instance.owner;
		Assert.Equal(5, owner.carrot);
		Assert.Equal(0, owner.flower);
		Assert.Equal(new[] { 4, 6 }, owner.characters);
		Assert.True(owner.is_sound_on());
		Assert.NotNull(GameObject.Find("goat_light"));
		// The game manager's carrot count is taken from the loaded owner.
		Assert.Equal(5, CGameManager.Instance.CurrentCarrot);

		// Version 2 is rejected with a message on standard error, so capture_errors collects it.
		string error = capture_errors(() => owner.update_from_json_string("{\"version\":2,\"carrot\":9}"));
		Assert.Contains("Invalid version number! 2", error);
		// With no version key the call throws a NullReferenceException; carrot is still 5 after
		// both calls.
		Assert.Throws<NullReferenceException>(() => owner.update_from_json_string("{\"carrot\":9}"));
		Assert.Equal(5, owner.carrot);
	}

	[Fact]
	public void Table_rolls_follow_the_running_weight_totals_and_the_level_decoy_chance()
	{
		GameScene.Reset();
		CGameReferences refs = CGameReferences.Instance;
		refs.load_all();
		Assert.Equal(3f, refs.default_speed);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, refs.ref_levels.Select(l => l.level));
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, refs.ref_item_generate.Keys.OrderBy(k => k));

		// Rolls of 0..100 over the totals 60,85,95,98,100 (level 1 items) and 30,50,65,80,90,100 (blocks).
		assert_shares(new[] { 61, 25, 10, 3, 2 }, () => refs.ref_item_generate[1].get_random_item_number());
		// A running total of 60 covers the rolls 0..60, which is 61 of the 101 values, and 85
		// covers 61..85, 25 more. The block totals 30 and 50 likewise give 31 and 20.
		assert_shares(new[] { 31, 20, 15, 15, 10, 10 }, () => refs.ref_block_generate.get_random_block());

		// A fake_block_gen of 100 makes a level whose decoy roll should succeed every time.
		Hashtable row = new Hashtable { { "lv", 9 }, { "goal", 1 }, { "speed_ratio", 1 }, { "fake_block_gen", 100 } };
		int never = 0, half = 0, always = 0;
		for (int i = 0; i < 4000; ++i)
		{
			// Level 1 never spawns a decoy, while level 6 is expected near half: 1800..2200 of the
			// 4000 rolls is 45% to 55%.
			never += refs.ref_levels[0].is_random_spawn_fake_block() ? 1 : 0;
			half += refs.ref_levels[5].is_random_spawn_fake_block() ? 1 : 0;
			always += new RefLevel(row).is_random_spawn_fake_block() ? 1 : 0;
		}
		Assert.Equal(0, never);
		Assert.InRange(half, 1800, 2200);
		Assert.Equal(4000, always);
	}

	[Fact]
	public void Costume_state_of_an_older_save_is_imported_once_while_signed_in()
	{
		GameScene.LoadMain();
		CGameReferences refs = CGameReferences.Instance;
		DRADAFEN_Prefs prefs = DRADAFEN_Prefs.Instance;
		UM_GameServiceManager services = SA_Singleton<UM_GameServiceManager>.Instance;
		// Only item_state is taken; an id the table lacks is skipped.
		PlayerPrefs.SetString("costume_info", "[{\"id\":\"5\",\"name\":\"X\",\"item_state\":2},{\"id\":\"99\",\"item_state\":2}]");

		// While signed out, loading leaves id 5 unbought and keeps the old costume_info key for a
		// later import.
		services.Disconnect();
		refs.load_costume_info_list();
		Assert.Equal(COSTUME_ITEM_STATE.DONT_PURCHASE, refs.get_costume_info("5").item_state);
		Assert.True(PlayerPrefs.HasKey("costume_info"));

		services.Connect();
		GameScene.Run(0.5f);
		// Once signed in, the import maps item_state 2 to EQUIP and keeps the table's name "Straw
		// Hat" rather than the saved "X". It drops the unknown id 99, deletes the old key and
		// writes the state under the DRADAFEN_Prefs real key.
		refs.load_costume_info_list();
		Assert.Equal(COSTUME_ITEM_STATE.EQUIP, refs.get_costume_info("5").item_state);
		Assert.Equal("Straw Hat", refs.get_costume_info("5").name);
		Assert.Null(refs.get_costume_info("99"));
		Assert.False(PlayerPrefs.HasKey("costume_info"));
		Assert.Contains("\"id\": \"5\"", prefs.GetString(prefs.GetRealKey("costume_info")));

		// After init_costume_info resets the state, a second load finds no old key, so the import
		// does not run again.
		refs.init_costume_info();
		Assert.Equal(COSTUME_ITEM_STATE.DONT_PURCHASE, refs.get_costume_info("5").item_state);
		refs.load_costume_info_list();
		Assert.Equal(COSTUME_ITEM_STATE.DONT_PURCHASE, refs.get_costume_info("5").item_state);
	}

	[Fact]
	public void One_continue_per_game_and_the_count_starts_again_after_the_game_over()
	{
		CGameManager gm = GameScene.LoadMain();
		gm.restart();
		gm.show_gameover_ui();
		Assert.True(GameScene.Visible(UISTATE.POPUP_CONTINUE));
		// Cancelling the continue popup closes it.
		GameScene.Click("button_cancel");
		Assert.False(GameScene.Visible(UISTATE.POPUP_CONTINUE));

		// Declining used no continue: the next game offers one again.
		gm.restart();
		gm.show_gameover_ui();
		Assert.True(GameScene.Visible(UISTATE.POPUP_CONTINUE));
		// Accepting the continue returns to tap-to-play within the same game.
		GameScene.Click("button_ok");
		Assert.True(GameScene.Visible(UISTATE.TAP_TO_PLAY));

		// A second game over in that game skips the popup and goes straight to the game over
		// screen.
		gm.show_gameover_ui();
		Assert.False(GameScene.Visible(UISTATE.POPUP_CONTINUE));
		Assert.True(GameScene.Visible(UISTATE.GAMEOVER));

		// restart resets the continue count, so the popup is offered again.
		gm.restart();
		gm.show_gameover_ui();
		Assert.True(GameScene.Visible(UISTATE.POPUP_CONTINUE));
	}

	[Fact]
	public void Regenerating_the_path_reuses_the_pooled_blocks()
	{
		CGameManager gm = GameScene.LoadMain();
		Transform generator = GameObject.Find("BlockGenerator").transform;
		int live = active_blocks(generator);

		for (int i = 0; i < 20; ++i)
			gm.generate_all_blocks();

		// The number of active CBlock children after twenty passes equals the number before them.
		Assert.Equal(live, active_blocks(generator));
		// Seven pools of 15 made up front; without reuse each pass would add its blocks anew.
		Assert.InRange(generator.childCount, 105, 140);
	}

	static int active_blocks(Transform generator)
	{
		// Passing false to GetComponentsInChildren leaves inactive children out, so only blocks in
		// use are counted.
		return generator.GetComponentsInChildren<CBlock>(false).Length;
	}

	/// <summary>
	/// of_101 gives each outcome's share of 101 equally likely rolls (0..100), and each measured
	/// share must fall within 0.015 of it. For example, 61 expects about 0.604 and accepts
	/// 0.589..0.619.
	/// </summary>
	static void assert_shares(int[] of_101, Func<int> roll)
	{
		const int n = 20000;
		int[] counts = new int[of_101.Length];
		for (int i = 0; i < n; ++i)
			counts[roll()]++;
		for (int i = 0; i < counts.Length; ++i)
			Assert.InRange(counts[i] / (double)n, of_101[i] / 101.0 - 0.015, of_101[i] / 101.0 + 0.015);
	}

	static string capture_errors(Action action)
	{
		TextWriter old = Console.Error;
		StringWriter writer = new StringWriter();
		Console.SetError(writer);
		// The finally block restores standard error even when the action throws.
		try { action(); }
		finally { Console.SetError(old); }
		return writer.ToString();
	}
}

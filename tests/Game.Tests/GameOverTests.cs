/*
 * Plays runs on the main scene until the goat falls, then checks what follows. That covers the
 * fall itself, the continue popup with its plain or bonus offer, the game-over screen's figures
 * and best score, replay, sharing, and how the level survives a continue. StartRun marks the
 * tutorial as cleared and starts a run. RunIntoWall and Fall step one frame at a time up to fixed
 * caps, so a run that never ends fails instead of hanging. Offer reopens the popup until the
 * randomly rolled offer matches. WaitForButtons waits in real time for the game-over buttons to
 * return.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

public class GameOverTests
{
	// A returning player (tutorial done) starts a run; the goat runs on untouched.
	static CGameManager StartRun()
	{
		CGameManager gm = GameScene.LoadMain();
		CSingleton<DRADAFEN_Prefs>.Instance.SetString("tutorial", "clear");
		GameScene.Click("button_play");
		GameScene.Run(1f);
		GameScene.Click("button_taptoplay");
		return gm;
	}

	static void RunIntoWall(CGameManager gm)
	{
		// At most 900 frames of DT, 15 seconds of game time, for the untouched goat to reach a
		// wall.
		for (int i = 0; i < 900 && !gm.is_gameover(); i++) GameScene.Run(GameScene.DT);
		Assert.True(gm.is_gameover(), "the goat did not hit a wall");
	}

	// Falls and waits for the screen that follows (continue popup or game-over screen).
	static void Fall(CGameManager gm)
	{
		RunIntoWall(gm);
		// Then up to 300 more frames, 5 seconds, until either screen is visible. Nothing is
		// asserted here, so each caller checks which one came up.
		for (int i = 0; i < 300 && !GameScene.Visible(UISTATE.POPUP_CONTINUE) && !GameScene.Visible(UISTATE.GAMEOVER); i++) GameScene.Run(GameScene.DT);
	}

	// The popup rolls its offer each time it opens: reopen it until the wanted branch shows.
	static void Offer(bool bonus, string sprite = null)
	{
		for (int i = 0; i < 500; i++)
		{
			GameObject ad = GameScene.Find("ad_popup_object");
			// The ad popup object's presence marks a bonus offer. When a sprite is given, the
			// offered material's icon must match it as well.
			if ((ad != null) == bonus && (sprite == null || GameScene.Find("material_icon").GetComponent<UISprite>().spriteName == sprite)) return;
			CUIManager.get_uimanager().set_visible(UISTATE.POPUP_CONTINUE, false);
			CUIManager.get_uimanager().set_visible(UISTATE.POPUP_CONTINUE, true);
		}
		// 500 reopenings without a match fail the test.
		Assert.Fail("offer not rolled");
	}

	// The editor's stand-in for the interstitial closes it on a helper thread after 2 real seconds.
	static void WaitForButtons()
	{
		// Each round sleeps 20 ms so the helper thread gets real time, then runs a frame, for at
		// most 300 rounds (about 6 seconds).
		for (int i = 0; i < 300 && GameScene.Find("button_play") == null; i++) { Thread.Sleep(20); Engine.Frame(GameScene.DT); }
		Assert.NotNull(GameScene.Find("button_play"));
	}

	static bool Playing(string clip)
	{
		// A clip counts as playing when any AudioSource on the sound manager holds it and is
		// playing.
		return CSoundManager.Instance.gameObject.GetComponents<AudioSource>().Any(s => s.clip.name == clip && s.isPlaying);
	}

	static int Level(CGameManager gm)
	{
		// Debug mode is turned on for one frame only, so the GUI records its controls, including
		// the Auto Play button that shows the level.
		gm.bIsDebugMode = true;
		Engine.Frame(GameScene.DT);
		string auto = Engine.GuiControls.First(c => c.Contains("Current Level"));
		gm.bIsDebugMode = false;
		// The number after the last space is parsed, so "Current Level: 2" gives 2.
		return int.Parse(auto.Substring(auto.LastIndexOf(' ') + 1));
	}

	[Fact]
	public void A_wall_ends_the_run_and_the_continue_popup_follows()
	{
		CGameManager gm = StartRun();
		RunIntoWall(gm);
		// The lowest block height is kept so the blocks can later be shown to have dropped by more
		// than 1.
		float blocks_y = GameObject.Find("BlockGenerator").GetComponentsInChildren<CBlock>().Min(b => b.transform.position.y);
		// The fall zooms the camera to orthographic size 0.7, plays the fall motion and death
		// sound, and disables every collider on the player.
		Assert.Equal(0.7f, Camera.main.orthographicSize);
		Assert.Equal((int)ANIMATION_INDEX.FALL, gm.player_movement.GetComponent<CPlayerAnimationController>().current_motion_index);
		Assert.True(Playing("FX_ANIMAL_DIE"));
		Assert.DoesNotContain(gm.player_movement.GetComponentsInChildren<Collider>(), c => c.enabled);

		// The popup is still hidden 2.4 seconds after the fall and shown by 2.6 seconds.
		GameScene.Run(2.4f);
		Assert.False(GameScene.Visible(UISTATE.POPUP_CONTINUE));
		Assert.True(GameObject.Find("BlockGenerator").GetComponentsInChildren<CBlock>().Min(b => b.transform.position.y) < blocks_y - 1f);
		GameScene.Run(0.2f);
		Assert.True(GameScene.Visible(UISTATE.POPUP_CONTINUE));
		// Exactly one of the two popup bodies is active: the plain one or the bonus one.
		Assert.True((GameScene.Find("popup_object") != null) != (GameScene.Find("ad_popup_object") != null));
		Assert.False(GameScene.Visible(UISTATE.GAMEOVER));
	}

	[Fact]
	public void Continue_plays_the_ad_and_resumes_the_run_from_tap_to_play()
	{
		CGameManager gm = StartRun();
		Fall(gm);
		Offer(false);
		// The figures are taken before the click so the continue can be shown to keep them and not
		// count a new play.
		int score = gm.CurrentScore, carrots = gm.CurrentCarrot, plays = CUserManager.Instance.owner.playcount;

		GameScene.Click("button_ok");

		// The ad has already finished when the click's frame ends.
		Assert.Equal(UnityEngine.Advertisements.ShowResult.Finished, CUnityAdsManager.Instance.ad_result);
		Assert.False(GameScene.Visible(UISTATE.POPUP_CONTINUE));
		Assert.True(GameScene.Visible(UISTATE.TAP_TO_PLAY));
		Assert.Equal(carrots, gm.CurrentCarrot);
		Assert.Equal(score, gm.CurrentScore);
		Assert.Equal(score.ToString(), GameScene.Label("num_score"));
		GameScene.Click("button_taptoplay");
		GameScene.Run(0.3f);
		Assert.False(gm.is_gameover());
		Assert.True(gm.CurrentScore >= score);
		Assert.Equal(plays, CUserManager.Instance.owner.playcount);
	}

	[Fact]
	public void Continue_with_a_bonus_offer_adds_the_offered_material()
	{
		CGameManager gm = StartRun();
		Fall(gm);
		Offer(true);
		string sprite = GameScene.Find("material_icon").GetComponent<UISprite>().spriteName;
		// The amount label reads like "+3", so the plus sign is trimmed before parsing.
		int amount = int.Parse(GameScene.Label("label_amount").TrimStart('+'));
		int[] before = { gm.CurrentCarrot, gm.CurrentFlower, gm.CurrentStar };

		GameScene.Click("button_ok");

		// The icon sprite decides which of carrot, flower or star receives the amount; the other
		// two must not change.
		int kind = Array.IndexOf(new[] { "Shop_Carrot 1", "Shop_Flower 1", "Shop_Star 1" }, sprite);
		int[] after = { gm.CurrentCarrot, gm.CurrentFlower, gm.CurrentStar };
		for (int i = 0; i < 3; i++) Assert.Equal(before[i] + (i == kind ? amount : 0), after[i]);
		Assert.Equal(after[kind].ToString(), GameScene.Label(new[] { "num_carrot", "num_flower", "num_star" }[kind]));
		Assert.True(GameScene.Visible(UISTATE.TAP_TO_PLAY));
	}

	[Fact]
	public void Cancel_goes_to_the_game_over_screen()
	{
		CGameManager gm = StartRun();
		Fall(gm);
		Offer(false);

		GameScene.Click("button_cancel");

		Assert.False(GameScene.Visible(UISTATE.POPUP_CONTINUE));
		Assert.True(GameScene.Visible(UISTATE.GAMEOVER));
		// The game-over screen keeps the main button panel but hides the title; share is there at
		// once, while play and shop appear only after the wait.
		Assert.True(GameScene.Visible(UISTATE.MAIN_BUTTON_PANEL));
		Assert.False(GameScene.Visible(UISTATE.TOP_TITLE));
		Assert.NotNull(GameScene.Find("button_share"));
		Assert.Null(GameScene.Find("button_play"));
		Assert.Null(GameScene.Find("button_shop"));
		WaitForButtons();
		Assert.NotNull(GameScene.Find("button_shop"));
	}

	[Fact]
	public void Game_over_screen_shows_the_run_figures_with_costume_bonus_and_a_new_best()
	{
		CGameManager gm = StartRun();
		// Costume bonuses of 0.5 on score and on materials, then 7 carrots, 3 flowers and 10
		// points are collected before the fall.
		gm.BonusScore = 0.5;
		gm.BonusMaterial = 0.5;
		for (int i = 0; i < 7; i++) gm.on_obtain_item(ITEM_TYPE.CARROT);
		for (int i = 0; i < 3; i++) gm.on_obtain_item(ITEM_TYPE.FLOWER);
		gm.add_score(10);
		Fall(gm);
		int run = gm.IngameScore, carrots = gm.CurrentCarrot;
		GameScene.Click("button_cancel");

		// The score bonus is half the run score, rounded down by integer division: a run of 25
		// gives a bonus of 12 and a total of 37.
		int score = run + run / 2;
		Assert.Equal(score, gm.CurrentScore);
		Assert.Equal(score.ToString(), GameScene.Label("num_score"));
		Assert.Equal("(Bonus +" + run / 2 + ")", GameScene.Label("num_bonus_score"));
		// The material bonus is also half, rounded down: 7 carrots give +3 and 3 flowers give +1.
		Assert.Equal("7(+3)", GameScene.Label("num_bonus_carrot"));
		Assert.Equal("3(+1)", GameScene.Label("num_bonus_flower"));
		// The owner record holds the carrot count from before the cancel plus only the 3 bonus.
		Assert.Equal(carrots + 3, CUserManager.Instance.owner.carrot);
		Assert.Equal(score.ToString(), GameScene.Label("num_yourbest"));
		// In a fresh folder the world best label reads 0, and this run's total is shown as the new
		// best.
		Assert.Equal("0", GameScene.Label("num_worldbest"));
		Assert.Equal("Best Score!", GameScene.Label("label_bestscore"));
		Assert.True(Playing("FX_UI_NEWRECORD_01"));
		// The total is also reported as the player's all-time global score on the high-score
		// leaderboard.
		Assert.Equal(score, SA_Singleton<UM_GameServiceManager>.Instance.GetCurrentPlayerScore("leaderboard_high_score", UM_TimeSpan.ALL_TIME, UM_CollectionType.GLOBAL).LongScore);
		// Spaces are stripped so the match does not depend on how the JSON is spaced.
		Assert.Contains("\"best_score\":" + score, File.ReadAllText(Path.Combine(GameScene.Folder, "savedata.txt")).Replace(" ", ""));
		WaitForButtons();
	}

	[Fact]
	public void Replay_starts_a_new_run_from_level_one()
	{
		CGameManager gm = StartRun();
		gm.add_score(25);
		Fall(gm);
		GameScene.Click("button_cancel");
		WaitForButtons();

		// Replay goes straight to tap-to-play with the score back at 0 and level 1, even though
		// the last run had 25 extra points.
		GameScene.Click("button_play");

		Assert.False(GameScene.Visible(UISTATE.GAMEOVER));
		Assert.False(GameScene.Visible(UISTATE.MAIN_BUTTON_PANEL));
		Assert.True(GameScene.Visible(UISTATE.TAP_TO_PLAY));
		Assert.Equal(0, gm.CurrentScore);
		Assert.Equal(1, Level(gm));
		GameScene.Click("button_taptoplay");
		GameScene.Run(0.2f);
		Assert.False(gm.is_gameover());
		// The title returns once the new run has started.
		Assert.True(GameScene.Visible(UISTATE.TOP_TITLE));
	}

	[Fact]
	public void Share_posts_the_score_text()
	{
		CGameManager gm = StartRun();
		Fall(gm);
		GameScene.Click("button_cancel");
		// Sharing writes its text to the console, so Console.Out is swapped for a StringWriter
		// around the click and restored in finally even if the click throws.
		TextWriter stdout = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try { GameScene.Click("button_share"); }
		finally { Console.SetOut(stdout); }
		Assert.Contains(": OMG! I got " + gm.CurrentScore + " scores in ", output.ToString());
		WaitForButtons();
	}

	[Fact]
	public void Bonus_totals_add_the_offer_once_and_the_material_bonus_on_the_whole_run()
	{
		CGameManager gm = StartRun();
		gm.BonusMaterial = 0.5;
		// Three carrots are picked up before the fall and five more after the continue, with a 0.5
		// material bonus.
		for (int i = 0; i < 3; i++) gm.on_obtain_item(ITEM_TYPE.CARROT);
		Fall(gm);
		// The offer is forced to carrots so the offered amount adds to the same material as the
		// pickups.
		Offer(true, "Shop_Carrot 1");
		// start is the carrot count before this run's three pickups.
		int start = gm.CurrentCarrot - 3, offered = int.Parse(GameScene.Label("label_amount").TrimStart('+'));
		GameScene.Click("button_ok");
		GameScene.Click("button_taptoplay");
		for (int i = 0; i < 5; i++) gm.on_obtain_item(ITEM_TYPE.CARROT);
		Fall(gm);

		// The label counts both halves of the run, 3 + 5 = 8, with a bonus of 8 / 2 = 4, so the
		// offer is added once and is not part of the bonus.
		Assert.Equal("8(+4)", GameScene.Label("num_bonus_carrot"));
		Assert.Equal(start + offered + 8 + 4, gm.CurrentCarrot);
		Assert.Contains("\"carrot\":" + gm.CurrentCarrot, File.ReadAllText(Path.Combine(GameScene.Folder, "savedata.txt")).Replace(" ", ""));
		WaitForButtons();
	}

	[Fact]
	public void The_offer_is_a_bonus_three_times_in_ten_with_amounts_in_range()
	{
		CGameManager gm = StartRun();
		Fall(gm);
		// 2000 reopenings, counting how many show the bonus body.
		int bonus = 0, n = 2000;
		for (int i = 0; i < n; i++)
		{
			CUIManager.get_uimanager().set_visible(UISTATE.POPUP_CONTINUE, false);
			CUIManager.get_uimanager().set_visible(UISTATE.POPUP_CONTINUE, true);
			if (GameScene.Find("ad_popup_object") == null) continue;
			bonus++;
			int amount = int.Parse(GameScene.Label("label_amount").TrimStart('+'));
			// Star offers use only the listed amounts; the other materials may offer any amount
			// from 1 to 10.
			if (GameScene.Find("material_icon").GetComponent<UISprite>().spriteName == "Shop_Star 1") Assert.Contains(amount, new[] { 1, 2, 3, 4, 5, 10 });
			else Assert.InRange(amount, 1, 10);
		}
		// The bonus share must fall between 0.25 and 0.35.
		Assert.InRange(bonus / (double)n, 0.25, 0.35);
	}

	[Fact]
	public void Best_score_only_goes_up()
	{
		CGameManager gm = StartRun();
		// The first run gets 40 extra points. The second run, started by replay, ends with fewer,
		// so the stored best stays at the first total and no Best Score label is shown.
		gm.add_score(40);
		Fall(gm);
		GameScene.Click("button_cancel");
		int best = gm.CurrentScore;
		WaitForButtons();
		GameScene.Click("button_play");
		GameScene.Click("button_taptoplay");
		Fall(gm);
		GameScene.Click("button_cancel");

		Assert.True(gm.CurrentScore < best);
		Assert.Equal(best, CUserManager.Instance.owner.best_score);
		Assert.Equal(best.ToString(), GameScene.Label("num_yourbest"));
		Assert.Null(GameScene.Find("label_bestscore"));
		Assert.Contains("\"best_score\":" + best, File.ReadAllText(Path.Combine(GameScene.Folder, "savedata.txt")).Replace(" ", ""));
		WaitForButtons();
	}

	[Fact]
	public void A_continue_keeps_the_level()
	{
		CGameManager gm = StartRun();
		// 25 points are enough to make the level read 2. After continuing from the fall it still
		// reads 2, unlike a replay, which starts at 1.
		gm.add_score(25);
		Assert.Equal(2, Level(gm));
		Fall(gm);
		GameScene.Click("button_ok");
		GameScene.Click("button_taptoplay");
		Assert.Equal(2, Level(gm));
	}
}

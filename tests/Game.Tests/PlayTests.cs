using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class PlayTests
{
	const float DT = GameScene.DT;

	// Main menu → play → (tap-to-play screen) → a tap; the QA auto play is ticked in the debug menu.
	static CGameManager start_run(bool auto_play, bool tap = true)
	{
		CGameManager game = GameScene.LoadMain();
		CSingleton<DRADAFEN_Prefs>.Instance.SetString("tutorial", "clear");
		if (auto_play)
		{
			game.QA_Version = true;
			Engine.ClickGui("DebugMode");
			Engine.Frame(DT);
			Engine.ClickGui("Auto Play");
			Engine.Frame(DT);
		}
		GameScene.Click("button_play");
		GameScene.Run(0.5f);
		if (tap) GameScene.Click("button_taptoplay");
		return game;
	}

	static Transform goat { get { return CGameManager.Instance.player_movement.transform; } }
	static Transform path { get { return GameObject.Find("BlockGenerator").transform; } }

	// The goat's place on the path (the path scrolls under it).
	static Vector3 on_path() { return goat.position - path.position; }

	static List<GameObject> live_blocks()
	{
		CBlockGenerator generator = path.GetComponent<CBlockGenerator>();
		return (List<GameObject>)typeof(CBlockGenerator).GetField("live_objects", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(generator);
	}

	static bool turn_at(GameObject block, Vector3 place, BLOCK_COORD coords)
	{
		CBlock before = live_blocks().Select(b => b.GetComponent<CBlock>()).FirstOrDefault(b => b.next_block == block.GetComponent<CBlock>());
		return (block.transform.localPosition - place).magnitude < 0.01f && block.GetComponent<CBlock>().coords == coords && before != null && before.coords != coords;
	}

	static void run_until(System.Func<bool> done, float max_seconds)
	{
		for (int i = 0; i < max_seconds / DT && !done(); ++i) Engine.Frame(DT);
		Assert.True(done(), "not reached in " + max_seconds + " s");
	}

	[Fact]
	public void Tap_to_play_starts_the_run()
	{
		CGameManager game = start_run(false, false);
		Assert.True(GameScene.Visible(UISTATE.TAP_TO_PLAY));
		Assert.True(GameScene.Visible(UISTATE.INGAME_UNDER_BUTTON));
		Assert.False(GameScene.Visible(UISTATE.MAIN_MENU));
		Vector3 waiting = goat.position;
		GameScene.Run(0.5f);
		Assert.Equal(waiting, goat.position);

		GameScene.Click("button_taptoplay");
		Vector3 path_start = path.position, start = on_path();
		GameScene.Run(0.3f);

		Assert.False(GameScene.Visible(UISTATE.TAP_TO_PLAY));
		Assert.False(GameScene.Visible(UISTATE.INGAME_UNDER_BUTTON));
		Assert.True(GameScene.Visible(UISTATE.TOP_TITLE));
		Assert.False(game.is_gameover());
		Assert.True(path.position.z > path_start.z);
		Assert.True(on_path().x > start.x + 0.5f);
		Assert.Equal(1, CUserManager.Instance.owner.playcount);
	}

	[Fact]
	public void A_tap_turns_the_goat_from_the_x_steps_to_the_z_steps()
	{
		CGameManager game = start_run(false);
		GameScene.Run(0.1f);
		Vector3 before = on_path();
		GameScene.Run(0.1f);
		Vector3 straight = on_path() - before;

		GameScene.Tap();
		before = on_path();
		GameScene.Run(0.1f);
		Vector3 turned = on_path() - before;

		Assert.True(straight.x > 0.25f && Mathf.Abs(straight.z) < 0.01f, straight.ToString());
		Assert.True(turned.z < -0.25f && Mathf.Abs(turned.x) < 0.01f, turned.ToString());
		Assert.Equal(1f, game.player_movement.get_direction());
	}

	[Fact]
	public void A_tap_on_a_UI_object_does_not_turn_the_goat()
	{
		CGameManager game = start_run(false);
		GameScene.Run(0.1f);
		UICamera.hoveredObject = GameScene.Find("num_score");
		Engine.Tap(new Vector3(240, 400, 0));
		GameScene.Run(0.1f);
		Assert.Equal(-1f, game.player_movement.get_direction());
	}

	[Fact]
	public void Entering_a_block_scores_one_but_the_start_block_does_not()
	{
		CGameManager game = start_run(false);
		GameScene.Run(0.1f);
		Assert.Equal(0, game.CurrentScore);
		GameScene.Run(0.3f);
		Assert.Equal(1, game.CurrentScore);
		Assert.Equal(1, game.IngameScore);
		Assert.Equal("1", GameScene.Label("num_score"));
	}

	[Fact]
	public void Picking_up_a_carrot_counts_it_shows_the_effect_and_flies_the_icon_to_the_counter()
	{
		CGameManager game = start_run(true);
		int carrots = game.CurrentCarrot, score = 0;
		run_until(() => { if (game.CurrentCarrot == carrots) score = game.CurrentScore; return game.CurrentCarrot > carrots; }, 30f);

		Assert.Equal(carrots + 1, game.CurrentCarrot);
		Assert.Equal(1, game.IngameCarrot);
		Assert.Equal((carrots + 1).ToString(), GameScene.Label("num_carrot"));
		// the carrot's score 1 (and 1 more when a block is entered in the same frame)
		Assert.InRange(game.CurrentScore - score, 1, 2);
		// shown where the goat took it (it has run one frame on since)
		GameObject digit = GameScene.Find("goat_item_carrot_digit(Clone)");
		Assert.True((digit.transform.position - goat.position).magnitude < 0.1f);
		GameObject icon = GameScene.Find("icon_carrot(Clone)");
		Assert.Equal("Anchor_center", icon.transform.parent.name);
		Vector3 counter = GameScene.Find("icon_carrot").transform.position;
		GameScene.Run(0.23f);
		Assert.True((icon.transform.position - counter).magnitude < 20f, icon.transform.position + " " + counter);
		GameScene.Run(0.1f);
		// back in its pool (unless a next carrot took it again)
		Assert.True(!icon.activeSelf || game.CurrentCarrot > carrots + 1);
		Assert.True(SA_Singleton<UM_GameServiceManager>.Instance.GetAchievementProgress("achievement_hay_collector") > 0f);
		GameScene.Run(0.7f);
		Assert.True(!digit.activeSelf || game.CurrentCarrot > carrots + 1);
	}

	[Fact]
	public void A_magnet_pulls_near_items_counts_down_and_ends_by_itself()
	{
		CGameManager game = start_run(true);
		run_until(() => game.is_gameover() || game.player_item.is_item_available(ITEM_TYPE.MAGNET), 120f);
		Assert.False(game.is_gameover(), "over at score " + game.CurrentScore);
		float label_time() { Assert.False(game.is_gameover()); return float.Parse(GameScene.Label("label_magnet_time").TrimEnd('s'), System.Globalization.CultureInfo.InvariantCulture); }
		Assert.InRange(label_time(), 4.9f, 5f);
		Assert.True(GameScene.Find("magnet_effect") != null);

		// The label counts down each frame; another magnet starts it again at 5 s (no time is added).
		int pulled = 0, frames = 0;
		float last = label_time();
		while (true)
		{
			pulled += pulled_items();
			if (GameScene.Find("label_magnet_time") == null) break;
			float now = label_time();
			if (now > last) { Assert.InRange(now, 4.9f, 5f); frames = 0; }
			else Assert.InRange(last - now, 0.009f, 0.021f);
			last = now;
			Assert.InRange(++frames, 1, 310);
		}
		Assert.InRange(frames, 295, 305);
		Assert.True(pulled > 0);
		Engine.Frame(DT);
		// (a magnet pulled in on its last frame starts it again)
		if (GameScene.Find("label_magnet_time") != null) return;
		Assert.False(game.player_item.is_item_available(ITEM_TYPE.MAGNET));
		Assert.Null(GameScene.Find("magnet_effect"));
		Assert.Equal(0, pulled_items());
		Assert.False(game.is_gameover());
	}

	// Runs one frame: items farther than 2 units from the goat stay on their block; counts those within that moved.
	static int pulled_items()
	{
		var items = Engine.SceneObjects.Where(o => o.activeInHierarchy && o.GetComponent<CItem>() != null)
			.Select(o => (item: o.transform, block: o.transform.parent, block_at: o.transform.parent.localPosition, at: o.transform.localPosition, away: (o.transform.position - goat.position).magnitude)).ToList();
		Engine.Frame(DT);
		// (an item whose block was recycled in this frame is laid anew)
		items.RemoveAll(t => t.item.parent != t.block || !t.block.localPosition.Equals(t.block_at));
		Assert.DoesNotContain(items, t => t.away > 2.1f && !t.item.localPosition.Equals(t.at));
		return items.Count(t => t.away < 2f && !t.item.localPosition.Equals(t.at));
	}

	[Fact]
	public void The_score_raises_the_level_and_its_speed()
	{
		CGameManager game = start_run(true);
		float z = path.position.z;
		Engine.Frame(DT);
		float level1_step = path.position.z - z;
		run_until(() => game.CurrentScore >= 20, 20f);
		Engine.Frame(DT);
		z = path.position.z;
		Engine.Frame(DT);

		Assert.Equal(level1_step * 1.1f, path.position.z - z, 4);
		Assert.Contains(Engine.GuiControls, c => c.Contains("Current Level: 2"));
		Assert.False(game.is_gameover());
	}

	[Fact]
	public void Decoys_fall_as_the_goat_nears_and_passed_blocks_are_recycled()
	{
		CGameManager game = start_run(true);
		GameObject first = live_blocks()[0];
		run_until(() => live_blocks()[0] != first, 10f);
		// back in its pool (or laid again at the end of the path)
		Assert.True(!first.activeSelf || first.transform.position.z < 0f);

		GameObject decoy = null;
		run_until(() => (decoy = live_blocks().FirstOrDefault(b => b.tag == "obstacle")) != null, 60f);
		// beside a turn: left of a Z step that follows an X step, or behind an X step that follows a Z step
		Vector3 at = decoy.transform.localPosition;
		Assert.Contains(live_blocks(), b => turn_at(b, at + new Vector3(1, 0, 0), BLOCK_COORD.Z) || turn_at(b, at + new Vector3(0, 0, -1), BLOCK_COORD.X));
		run_until(() => !live_blocks().Contains(decoy), 20f);
		// checked every 0.1 s, but not in a tick that recycles a block, so a run of X steps (one recycled a tick) delays it
		Assert.InRange(decoy.transform.position.z, -3f, 0f);
		var falling = (List<GameObject>)typeof(CBlockGenerator).GetField("falling_objects", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(path.GetComponent<CBlockGenerator>());
		float y = decoy.transform.position.y;
		GameScene.Run(0.5f);
		Assert.True(decoy.transform.position.y < y - 1f);
		run_until(() => !falling.Contains(decoy), 2f);
		// back in its pool (or, in the same frame, laid again as a new decoy)
		Assert.True(!decoy.activeSelf || live_blocks().Contains(decoy));

		Assert.Equal(33, live_blocks().Count(b => b.tag == "cube"));
		// one block a 0.1 s tick is recycled at z 10, so the blocks of a run of X steps (same z) pass it a little
		Assert.All(live_blocks(), b => Assert.True(b.transform.position.z < 12f));
		Assert.False(game.is_gameover());
	}

	[Fact]
	public void The_in_game_shop_button_opens_the_shop()
	{
		start_run(false, false);
		GameScene.Click("button_shop");
		Assert.True(GameScene.Visible(UISTATE.SHOP));
	}

	[Fact]
	public void The_tap_to_play_screen_ignores_a_tap_on_another_widget_above_it()
	{
		CGameManager game = start_run(false, false);
		UICamera.hoveredObject = GameScene.Find("button_shop");
		GameScene.Find("button_taptoplay").SendMessage("OnClick");
		GameScene.Run(0.3f);
		Assert.True(GameScene.Visible(UISTATE.TAP_TO_PLAY));
		Assert.Equal(0, CUserManager.Instance.owner.playcount);
		Assert.Equal(0f, path.position.z);
	}

	[Fact]
	public void Items_are_not_given_to_the_first_four_blocks_and_level_one_lays_no_decoys()
	{
		CGameManager game = GameScene.LoadMain();
		int with_items = 0;
		for (int i = 0; i < 10; ++i)
		{
			game.generate_initial_blocks_when_restart();
			List<GameObject> blocks = live_blocks();
			Assert.All(blocks.Take(4), b => Assert.Null(b.GetComponent<CBlock>().item_object));
			foreach (CBlock block in blocks.Skip(4).Select(b => b.GetComponent<CBlock>()).Where(b => b.item_object != null))
			{
				Assert.True(block.item_object.gameObject.activeSelf);
				Assert.Equal(block.transform, block.item_object.transform.parent);
				++with_items;
			}
			Assert.DoesNotContain(blocks, b => b.tag == "obstacle");
		}
		Assert.True(with_items > 0);
	}

	[Fact]
	public void The_level_is_the_first_whose_goal_is_not_reached_and_stays_at_the_last()
	{
		CGameManager game = start_run(true);
		string level() { Engine.Frame(DT); return Engine.GuiControls.First(c => c.Contains("Current Level")).Split(' ').Last(); }
		// the path scrolls 0.5 z per unit of speed (3) times the level's speed ratio
		float step() { float z = path.position.z; Engine.Frame(DT); return path.position.z - z; }
		game.add_score(60);
		Assert.Equal("3", level());
		Assert.Equal(0.5f * 3f * 1.2f * DT, step(), 4);
		game.add_score(340);
		Assert.Equal("6", level());
		game.add_score(100000);
		Assert.Equal("6", level());
		Assert.Equal(0.5f * 3f * 1.5f * DT, step(), 4);
	}
}

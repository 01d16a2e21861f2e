/*
 * Exercises the QA debug menu's buttons one at a time on a freshly loaded main scene. Menu loads
 * the scene, sets QA_Version and normally clicks DebugMode. Gui clicks the first button whose text
 * starts with the given prefix and runs two frames. Buttons then reads the labels the engine
 * recorded on the last frame. Each test checks one button's effect on the running game, the owner
 * record, savedata.txt or PlayerPrefs, using Play and ClosePopup to step through the menus with
 * fixed waits.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The QA debug menu: CGameManager.OnGUI's buttons, clicked as IMGUI buttons on the main scene.
public class DebugMenuTests
{
	// The main menu with QA_Version ticked (as the inspector would) and, unless asked not to, debug mode on.
	static CGameManager Menu(bool debug_mode = true)
	{
		CGameManager game = GameScene.LoadMain();
		game.QA_Version = true;
		if (debug_mode) Gui("DebugMode");
		return game;
	}

	static void Gui(string text_start)
	{
		Engine.ClickGui(text_start);
		Engine.Frame(GameScene.DT);
		// The clicked frame drew the old texts; this one draws the new state.
		Engine.Frame(GameScene.DT);
	}

	static string[] Buttons()
	{
		// The engine records each button as "button: " followed by its text; Substring(8) removes
		// that eight-character prefix.
		return Engine.GuiControls.Where(c => c.StartsWith("button: ")).Select(c => c.Substring(8)).ToArray();
	}

	static void Play()
	{
		// Half a second lets the tap-to-play screen appear before it is tapped.
		GameScene.Click("button_play");
		GameScene.Run(0.5f);
		GameScene.Click("button_taptoplay");
	}

	// The confirm button shows when the day's check mark has popped in.
	static void ClosePopup()
	{
		GameScene.Run(1f);
		GameScene.Click("button_confirm");
		GameScene.Run(0.1f);
	}

	static string Saved()
	{
		// The same savedata.txt the game writes into the test's folder; tests search it for JSON
		// fragments such as "carrot":0.
		return File.ReadAllText(Path.Combine(GameScene.Folder, "savedata.txt"));
	}

	[Fact]
	public void DebugMode_button_shows_and_hides_the_debug_buttons_in_the_QA_version_only()
	{
		// Debug mode stays off here so the first check sees only the QA switch, not the debug
		// buttons.
		CGameManager game = Menu(false);
		game.QA_Version = false;
		Engine.Frame(GameScene.DT);
		// With QA_Version cleared the GUI draws no button at all, not even the DebugMode switch.
		Assert.Empty(Buttons());

		game.QA_Version = true;
		Engine.Frame(GameScene.DT);
		// The switch shows its state by appending the bool to its text, hence "on/offFalse".
		Assert.Equal(new[] { "DebugMode on/offFalse" }, Buttons());

		Gui("DebugMode");
		// With debug mode on, nine buttons appear in this order; the Gui calls in the other tests
		// match them by text prefix, including those that span two lines.
		Assert.Equal(new[] { "DebugMode on/offTrue", "Auto Play: False\nCurrent Level: 1", "Collision Detect: 0.000", "Tutorial: False",
			"initialize\nCustume Infomation", "initialize\n Materials(carrot, flower, star)", "inifinite Materials: False",
			"initialize All data", "receive next-day DailyReward" }, Buttons());

		Gui("DebugMode");
		Assert.Equal(new[] { "DebugMode on/offFalse" }, Buttons());
	}

	[Fact]
	public void Auto_Play_turns_the_goat_at_every_block_and_the_run_keeps_scoring()
	{
		CGameManager game = Menu();
		Gui("Auto Play");
		Assert.True(game.test_auto_move);
		// Turning Auto Play on also narrows every existing block's collider to 0.2 along x.
		Assert.All(GameObject.Find("BlockGenerator").GetComponentsInChildren<CBlock>(), b => Assert.Equal(0.2f, b.GetComponent<BoxCollider>().size.x));

		Play();
		// Twenty seconds of unattended play must not end the run, and the score and carrot
		// thresholds show the goat kept turning and collecting.
		GameScene.Run(20f);

		Assert.False(game.is_gameover());
		Assert.True(game.CurrentScore > 40, "score " + game.CurrentScore);
		Assert.True(game.CurrentCarrot > 10, "carrots " + game.CurrentCarrot);
		// The level shown in the Auto Play button has moved past 1 during the run.
		Assert.DoesNotContain(Buttons(), b => b.EndsWith("Current Level: 1"));
		Assert.Equal(game.CurrentScore.ToString(), GameScene.Label("num_score"));

		// Off again: the untended goat soon falls.
		Gui("Auto Play");
		GameScene.Run(10f);
		Assert.True(game.is_gameover());
	}

	[Fact]
	public void Collision_Detect_lets_the_goat_run_through_walls_and_items()
	{
		CGameManager game = Menu();
		Gui("Collision Detect");
		Assert.True(game.test_ignore_collision_flag);

		Play();
		GameScene.Run(10f);

		Assert.False(game.is_gameover());
		// With collisions ignored nothing is collected: the score stays 0 and the carrots stay at
		// the 10 that a fresh save holds. The Collision Detect number moves away from 0.000.
		Assert.Equal(0, game.CurrentScore);
		Assert.Equal(10, game.CurrentCarrot);
		Assert.Contains(Buttons(), b => b.StartsWith("Collision Detect: ") && b != "Collision Detect: 0.000");
	}

	[Fact]
	public void Tutorial_sets_the_tutorial_again_and_the_next_run_pauses_at_the_first_turn()
	{
		CGameManager game = Menu();
		// The pref is set to "clear" first so that the button's reset to "none" can be seen.
		DRADAFEN_Prefs.Instance.SetString("tutorial", "clear");

		Gui("Tutorial");
		Assert.True(game.bTutorialMode);
		Assert.Equal("none", DRADAFEN_Prefs.Instance.GetString("tutorial"));
		Assert.Contains("Tutorial: True", Buttons());

		Play();
		GameScene.Run(5f);
		Assert.True(GameScene.Visible(UISTATE.TURN_TUTORIAL));
		// The turn tutorial pauses the game by setting Time.timeScale to 0, so the run is stopped
		// without being over.
		Assert.Equal(0f, Time.timeScale);
		Assert.False(game.is_gameover());
	}

	[Fact]
	public void Initialize_Costume_Information_puts_every_costume_back_to_the_table_and_saves_it()
	{
		CGameManager game = Menu();
		// 100 carrots are enough to buy the second costume item in the shop, and clicking it
		// leaves costume "3" equipped.
		game.CurrentCarrot = 100;
		GameScene.Click("button_shop");
		GameScene.Run(0.5f);
		GameScene.Click("costume_item(Clone)", 1);
		RefCostumeInfo sweater = CGameReferences.Instance.get_costume_info("3");
		Assert.Equal(COSTUME_ITEM_STATE.EQUIP, sweater.item_state);

		Gui("initialize\nCustume");

		sweater = CGameReferences.Instance.get_costume_info("3");
		Assert.Equal(COSTUME_ITEM_STATE.DONT_PURCHASE, sweater.item_state);
		// After the reset, costume "0" is the one equipped again.
		Assert.Equal(COSTUME_ITEM_STATE.EQUIP, CGameReferences.Instance.get_costume_info("0").item_state);
		// A new start reads the table's state back from the prefs.
		GameScene.LoadMain(3f, true);
		Assert.Equal(COSTUME_ITEM_STATE.DONT_PURCHASE, CGameReferences.Instance.get_costume_info("3").item_state);
	}

	[Fact]
	public void Initialize_Materials_sets_carrots_flowers_and_stars_to_zero_and_saves()
	{
		CGameManager game = Menu();
		game.CurrentFlower = 3;
		game.CurrentStar = 4;

		Gui("initialize\n Materials");

		// All three counts are zeroed both in the game manager and in the owner record, and the
		// save file is rewritten.
		Assert.Equal(new[] { 0, 0, 0 }, new[] { game.CurrentCarrot, game.CurrentFlower, game.CurrentStar });
		CUser owner = CUserManager.Instance.owner;
		Assert.Equal(new[] { 0, 0, 0 }, new[] { owner.carrot, owner.flower, owner.star });
		Assert.Contains("\"carrot\":0", Saved());
	}

	[Fact]
	public void Infinite_Materials_shows_the_debug_amounts_and_off_gives_back_the_real_ones()
	{
		CGameManager game = Menu();
		game.CurrentStar = 7;

		Gui("inifinite Materials");
		Assert.Contains("inifinite Materials: True", Buttons());
		GameScene.Click("button_shop");
		GameScene.Run(0.5f);
		// While the option is on, the shop labels and the saved file show 99999 for each material.
		Assert.Equal(new[] { "99999", "99999", "99999" }, new[] { GameScene.Label("amount_carrot"), GameScene.Label("amount_flower"), GameScene.Label("amount_star") });
		Assert.Contains("\"carrot\":99999", Saved());

		Gui("inifinite Materials");
		// Turning it off restores the real figures: the 10 carrots of a fresh save, no flowers and
		// the 7 stars set before.
		Assert.Equal(new[] { 10, 0, 7 }, new[] { game.CurrentCarrot, game.CurrentFlower, game.CurrentStar });
		Assert.Equal(10, CUserManager.Instance.owner.carrot);
		Assert.Contains("\"carrot\":10", Saved());
	}

	[Fact]
	public void Initialize_All_data_deletes_every_stored_pref()
	{
		CGameManager game = Menu();
		// A tutorial reset and one daily reward are stored first, so there are prefs to delete.
		Gui("Tutorial");
		Gui("receive next-day");
		ClosePopup();
		Assert.True(PlayerPrefs.HasKey("tutorial"));

		Gui("initialize All data");

		Assert.False(PlayerPrefs.HasKey("tutorial"));
		// The prefs file is left holding an empty JSON object rather than being removed.
		Assert.Equal("{}", File.ReadAllText(Path.Combine(GameScene.Folder, "PlayerPrefs.json")));
		// The daily reward starts again at day 1.
		Gui("receive next-day");
		// The 5 stars from the first reward remain and day one adds 5 more, giving 10. A day-two
		// grant would have given carrots instead.
		Assert.Equal(10, game.CurrentStar);
	}

	[Fact]
	public void Receive_next_day_DailyReward_shows_the_popup_and_gives_the_next_reward_now()
	{
		CGameManager game = Menu();

		Gui("receive next-day");
		Assert.NotNull(GameScene.Find("DailyRewardPopup(Clone)"));
		// The button grants the reward at once: the 5 stars are counted and saved while the popup
		// is still open.
		Assert.Equal(5, game.CurrentStar);
		Assert.Contains("\"star\":5", Saved());

		// While the popup is open another click gives nothing.
		Gui("receive next-day");
		Assert.Equal(5, game.CurrentStar);

		ClosePopup();
		Assert.Null(GameScene.Find("DailyRewardPopup(Clone)"));

		Gui("receive next-day");
		// With the popup closed, the next click grants day two's 20 carrots and shows the second
		// check.
		Assert.Equal(20, game.CurrentCarrot);
		Assert.NotNull(GameScene.Find("check2"));
	}

}

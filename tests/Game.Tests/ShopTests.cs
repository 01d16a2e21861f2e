/*
 * Drives the costume shop through the GameScene harness: opening it, switching tabs, buying and
 * equipping, the preview goat and the goat in the game, costume bonuses in a run, the share
 * picture, the screenshot keys and saving costume state. Helpers open the shop with given carrot,
 * flower and star counts, click the nth item of the shown grid, and read labels, sprite names and
 * the item names shown. Costumes are looked up by id through CGameReferences, where item_state
 * takes the values DONT_PURCHASE, PURCHASE and EQUIP.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
	static CGameManager open_shop(int carrot = 0, int flower = 0, int star = 0)
	{
		CGameManager gm = GameScene.LoadMain();
		// The counts are set before the shop opens, so its amount labels show them.
		gm.CurrentCarrot = carrot;
		gm.CurrentFlower = flower;
		gm.CurrentStar = star;
		GameScene.Click("button_shop");
		return gm;
	}

	static RefCostumeInfo costume(string id)
	{
		return CGameReferences.Instance.get_costume_info(id);
	}

	// The shop lists one part per tab: item n of the tab's grid.
	static void click_item(int n)
	{
		// n counts from 0 over the items shown, so on the cloth tab 0 is "No Clothes" and 1 is
		// "Red Sweater".
		GameScene.Click("costume_item(Clone)", n);
	}

	static string[] names()
	{
		// Only active "name" labels under a grid item are read, so the items of a hidden tab drop
		// out.
		return Engine.SceneObjects.Where(o => o.activeInHierarchy && o.name == "name" && o.transform.parent.name == "costume_item(Clone)")
			.Select(o => o.GetComponent<UILabel>().text).ToArray();
	}

	static string sprite(string name, int n)
	{
		// n picks the nth object with that name, counting from 0.
		return GameScene.Find(name, n).GetComponent<UISprite>().spriteName;
	}

	static bool png(string path)
	{
		// Compares the first four bytes with the PNG file signature.
		return File.Exists(path) && File.ReadAllBytes(path).Take(4).SequenceEqual(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' });
	}

	[Fact]
	public void Shop_opens_from_the_menu_with_counts_bonuses_and_the_cloth_tab_then_switches_tabs()
	{
		open_shop(12, 3, 1);

		Assert.True(GameScene.Visible(UISTATE.SHOP));
		Assert.Equal("12", GameScene.Label("amount_carrot"));
		Assert.Equal("3", GameScene.Label("amount_flower"));
		Assert.Equal("1", GameScene.Label("amount_star"));
		// No owned costume carries a bonus yet, so the score bonus is +0%.
		Assert.Equal("Score +0%", GameScene.Label("label_added_score"));
		Assert.Equal(new[] { "No Clothes", "Red Sweater", "Striped Shirt" }, names());
		Assert.Equal("Score bonus +10%", GameScene.Label("desc", 1));
		// A costume that is not owned shows its thumbnail with the "_gray" suffix.
		Assert.Equal("Thumbnail_3_gray", sprite("item_sprite", 1));
		// The background sprite encodes the state: ItemBase_0 for not bought, ItemBase_1 for owned
		// and ItemBase_2 for equipped.
		Assert.Equal("Shop_ItemBase_2", sprite("bg", 0));
		Assert.Equal("Shop_ItemBase_0", sprite("bg", 1));
		// the owned default shows no buy button; the two for sale show theirs, with their costs
		Assert.Equal(new[] { "Shop_BuyOff", "Shop_BuyOff" }, new[] { sprite("purchase_button", 0), sprite("purchase_button", 1) });
		Assert.Null(GameScene.Find("purchase_button", 2));
		// The sweater's cost is 30 and the shirt's costs are 50, 30 and 5; with no counts set,
		// both buy buttons are off.
		Assert.Equal(new[] { "30", "50", "30", "5" }, Engine.SceneObjects.Where(o => o.activeInHierarchy && o.name.StartsWith("cost_") && o.name.EndsWith("_text")).Select(o => o.GetComponent<UILabel>().text).ToArray());

		GameScene.Click("tab_hat");

		// Switching tabs deactivates the cloth grid, so Find returns null.
		Assert.Null(GameScene.Find("grid_cloth"));
		Assert.Equal(new[] { "No Hat", "Straw Hat", "Party Hat" }, names());
		Assert.Equal("Material bonus +10%", GameScene.Label("desc", 1));
	}

	[Fact]
	public void Buying_an_affordable_costume_takes_its_costs_equips_it_and_shows_the_purchased_popup()
	{
		CGameManager gm = open_shop(35);

		// With 35 carrots the sweater's cost of 30 is met, so its button turns on.
		Assert.Equal("Shop_BuyOn", sprite("purchase_button", 0));
		TextWriter stderr = Console.Error;
		StringWriter errors = new StringWriter();
		Console.SetError(errors);
		try { click_item(1); }
		finally { Console.SetError(stderr); }

		// the click's tab refresh runs outside a toggle event without an exception
		Assert.Equal("", errors.ToString());

		// 35 - 30 leaves 5 carrots.
		Assert.Equal(5, gm.CurrentCarrot);
		Assert.Equal("5", GameScene.Label("amount_carrot"));
		// Buying equips id 3, and the default id 0 drops back to PURCHASE.
		Assert.Equal(COSTUME_ITEM_STATE.EQUIP, costume("3").item_state);
		Assert.Equal(COSTUME_ITEM_STATE.PURCHASE, costume("0").item_state);
		// The bonus is compared to 5 decimal places.
		Assert.Equal(0.1, gm.BonusScore, 5);
		Assert.Equal("Score +10%", GameScene.Label("label_added_score"));
		Assert.Equal(new[] { "Shop_ItemBase_1", "Shop_ItemBase_2", "Shop_ItemBase_0" }, new[] { sprite("bg", 0), sprite("bg", 1), sprite("bg", 2) });
		Assert.Equal("Thumbnail_3", sprite("item_sprite", 1));
		Assert.True(GameScene.Visible(UISTATE.SHOP_COSTUME_PURCHASED));
		Assert.Equal("Thumbnail_3", sprite("sprite_icon", 0));
		Assert.Equal("You got the Red Sweater.\n\nScore bonus +10%", GameScene.Label("label_message"));
		// The purchase also updates the owner's carrot count.
		Assert.Equal(5, CUserManager.Instance.owner.carrot);

		// button_touch closes the purchase popup.
		GameScene.Click("button_touch");
		Assert.False(GameScene.Visible(UISTATE.SHOP_COSTUME_PURCHASED));
	}

	[Fact]
	public void A_costume_not_affordable_shows_have_not_money_and_buys_nothing()
	{
		CGameManager gm = open_shop(50, 30, 4);

		click_item(2);

		Assert.True(GameScene.Visible(UISTATE.SHOP_HAVE_NOT_MONEY));
		Assert.False(GameScene.Visible(UISTATE.SHOP_COSTUME_PURCHASED));
		Assert.Equal(COSTUME_ITEM_STATE.DONT_PURCHASE, costume("4").item_state);
		// With 4 stars against a cost of 5, no count changes.
		Assert.Equal(new[] { 50, 30, 4 }, new[] { gm.CurrentCarrot, gm.CurrentFlower, gm.CurrentStar });
		GameScene.Click("button_touch");
		Assert.False(GameScene.Visible(UISTATE.SHOP_HAVE_NOT_MONEY));
	}

	[Fact]
	public void Clicking_an_owned_costume_equips_it_and_unequips_the_other_of_its_part()
	{
		// These counts are exactly spent by the two hats, so all three reach 0.
		CGameManager gm = open_shop(40, 70, 10);
		GameScene.Click("tab_hat");
		click_item(1);
		GameScene.Click("button_touch");
		click_item(2);
		GameScene.Click("button_touch");
		// Each purchase equips what was bought, so buying id 6 left id 5 owned but not worn.
		Assert.Equal(COSTUME_ITEM_STATE.PURCHASE, costume("5").item_state);

		// Clicking an owned item equips it without a purchase popup or a cost.
		click_item(1);

		Assert.Equal(COSTUME_ITEM_STATE.EQUIP, costume("5").item_state);
		Assert.Equal(COSTUME_ITEM_STATE.PURCHASE, costume("6").item_state);
		Assert.Equal(new[] { "Shop_ItemBase_1", "Shop_ItemBase_2", "Shop_ItemBase_1" }, new[] { sprite("bg", 0), sprite("bg", 1), sprite("bg", 2) });
		Assert.False(GameScene.Visible(UISTATE.SHOP_COSTUME_PURCHASED));
		Assert.Equal(new[] { 0, 0, 0 }, new[] { gm.CurrentCarrot, gm.CurrentFlower, gm.CurrentStar });
		// an owned costume keeps its bonus whether worn or not
		Assert.Equal("Materials +30%", GameScene.Label("label_added_material"));
	}

	static GameObject part(GameObject goat, string name)
	{
		// Searches the goat's children for the named part.
		return CGameUtility.find_about_all_children(goat, name);
	}

	[Fact]
	public void The_preview_goat_and_the_goat_in_the_game_wear_what_is_equipped()
	{
		CGameManager gm = GameScene.LoadMain();
		gm.CurrentCarrot = 30;
		gm.CurrentFlower = 30;
		// The shop is opened from the tap-to-play screen, so closing it returns there.
		GameScene.Click("button_play");
		GameScene.Click("button_shop");
		Assert.True(GameScene.Visible(UISTATE.SHOP));
		click_item(1);
		GameScene.Click("button_touch");
		GameScene.Click("tab_hat");
		click_item(1);
		// Running 0.1 s lets both goats apply the change.
		GameScene.Run(0.1f);

		GameObject preview = GameScene.Find("shop_player(Clone)");
		foreach (GameObject goat in new[] { preview, GameObject.Find("goat_player") })
		{
			// The cloth texture carries the equipped costume's id, 3.
			Assert.Equal("Goat_Cloth_3", part(goat, "cloth").GetComponent<SkinnedMeshRenderer>().material.mainTexture.name);
			Assert.True(part(goat, "cloth").activeSelf);
			// Skip(1) drops the hat transform itself, leaving only the one hat instance under it.
			Assert.Equal(new[] { "Goat_Hat_5(Clone)" }, part(goat, "hat").GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name).ToArray());
			Assert.False(part(goat, "bell").activeSelf);
		}

		GameScene.Click("button_touch");
		// Closing the shop also deactivates the preview goat.
		GameScene.Click("button_help_close");
		Assert.False(GameScene.Visible(UISTATE.SHOP));
		Assert.False(preview.activeSelf);
		Assert.True(GameScene.Visible(UISTATE.TAP_TO_PLAY));
	}

	[Fact]
	public void Owned_costume_bonuses_add_to_the_score_and_materials_of_a_run()
	{
		CGameManager gm = open_shop(30, 30);
		click_item(1);
		GameScene.Click("button_touch");
		GameScene.Click("tab_hat");
		click_item(1);
		GameScene.Click("button_touch");
		GameScene.Click("button_help_close");
		// The sweater adds +10% score and the Straw Hat +10% material; neither gives magnet time.
		Assert.Equal(new[] { 0.1, 0.1, 0.0 }, new[] { Math.Round(gm.BonusScore, 5), Math.Round(gm.BonusMaterial, 5), gm.BonusMagnetTime });

		// the QA menu's auto play runs the goat; turning it off lets the goat fall
		gm.QA_Version = true;
		// The debug menu is only reachable once QA_Version is set.
		Engine.ClickGui("DebugMode");
		GameScene.Run(0.1f);
		Engine.ClickGui("Auto Play");
		GameScene.Click("button_play");
		GameScene.Click("button_taptoplay");
		// At most 240 steps of 0.25 s, about 60 s of game time, stopping at 10 carrots.
		for (int i = 0; i < 240 && gm.IngameCarrot < 10; i++) GameScene.Run(0.25f);
		Engine.ClickGui("Auto Play");
		// Runs frame by frame, up to 900 frames, until the goat falls and the continue popup
		// appears.
		for (int i = 0; i < 900 && !GameScene.Visible(UISTATE.POPUP_CONTINUE); i++) GameScene.Run(GameScene.DT);
		int score = gm.IngameScore, carrot = gm.IngameCarrot;
		Assert.True(score >= 10 && carrot >= 10, score + " " + carrot);
		GameScene.Click("button_cancel");

		Assert.True(GameScene.Visible(UISTATE.GAMEOVER));
		// The bonus is added with integer division: a score of 57 becomes 57 + 5 = 62.
		Assert.Equal(score + score / 10, gm.CurrentScore);
		Assert.Equal(carrot + carrot / 10, gm.CurrentCarrot);
		Assert.Equal("(Bonus +" + score / 10 + ")", GameScene.Label("num_bonus_score"));
		Assert.Equal(carrot + "(+" + carrot / 10 + ")", GameScene.Label("num_bonus_carrot"));

		// the game-over screen's shop button opens the shop once the ad has closed (2 s of real time)
		System.Threading.Thread.Sleep(2100);
		GameScene.Run(0.1f);
		GameScene.Click("button_shop");
		Assert.True(GameScene.Visible(UISTATE.SHOP));
		Assert.Equal("Score +10%", GameScene.Label("label_added_score"));
	}

	[Fact]
	public void Share_writes_a_picture_of_the_capture_stage_and_hands_it_to_the_share_sheet()
	{
		open_shop();
		// Any earlier picture is deleted so that the later existence check shows a fresh write.
		string path = Path.Combine(CGameUtility.GetDocumentsPath(), "screen.png");
		File.Delete(path);
		GameObject stage = CGameUtility.find_in(GameObject.Find("CaptureManager"), "objects");
		TextWriter stdout = Console.Out;
		var output = new StringWriter();
		// The share and preloader messages are read from captured standard output.
		Console.SetOut(output);
		try
		{
			GameScene.Click("button_share");
			Assert.True(stage.activeSelf);
			GameScene.Run(1.5f);
			// At 1.5 s the picture is not written yet; by 2.5 s it is.
			Assert.False(File.Exists(path));
			GameScene.Run(1f);
		}
		finally
		{
			Console.SetOut(stdout);
		}

		Assert.True(png(path));
		Assert.False(stage.activeSelf);
		string log = output.ToString();
		Assert.Contains("[Popup] Preloader: LOADING", log);
		Assert.Contains("[Share] Share your score!!:  (with a picture)", log);
		// The preloader is hidden only after the share message.
		Assert.True(log.IndexOf("[Popup] Preloader hidden") > log.IndexOf("[Share]"));
	}

	[Fact]
	public void Key_A_saves_a_screenshot_and_stops_time_and_key_S_resumes_it()
	{
		GameScene.LoadMain();
		// the first screenshot of the scene: index 0
		string docs = CGameUtility.GetDocumentsPath();
		// Deleting earlier *_0.png files lets Single find just this screenshot.
		foreach (string old in Directory.GetFiles(docs, "*_0.png")) File.Delete(old);

		GameScene.Key(KeyCode.A);
		GameScene.Run(0.1f);

		// Key A also sets the time scale to 0.
		Assert.Equal(0f, Time.timeScale);
		Assert.True(png(Directory.GetFiles(docs, "*_0.png").Single()));
		GameScene.Key(KeyCode.S);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void Costume_state_is_saved_and_loaded_back_on_the_next_start()
	{
		// 30 flowers buy the Straw Hat, id 5, which is then equipped.
		open_shop(0, 30);
		GameScene.Click("tab_hat");
		click_item(1);

		CGameManager gm = GameScene.LoadMain(3f, true);

		Assert.Equal(COSTUME_ITEM_STATE.EQUIP, costume("5").item_state);
		// The default hat, id 1, stays owned but not worn.
		Assert.Equal(COSTUME_ITEM_STATE.PURCHASE, costume("1").item_state);
		Assert.Equal(COSTUME_ITEM_STATE.DONT_PURCHASE, costume("6").item_state);
		Assert.Equal(0, gm.CurrentFlower);
		Assert.Equal(0.1, gm.BonusMaterial, 5);
		// After the reload the goat's hat part holds only the one hat instance.
		Assert.Equal(new[] { "hat", "Goat_Hat_5(Clone)" }, part(GameObject.Find("goat_player"), "hat").GetComponentsInChildren<Transform>().Select(t => t.name).ToArray());
	}

	[Fact]
	public void At_most_one_costume_of_each_part_is_equipped()
	{
		// Buying both items on each tab equips the last one bought on that tab.
		CGameManager gm = open_shop(200, 200, 200);
		foreach (string tab in new[] { "tab_cloth", "tab_hat", "tab_bell" })
		{
			GameScene.Click(tab);
			for (int n = 1; n < 3; n++)
			{
				click_item(n);
				GameScene.Click("button_touch");
			}
		}
		// On the bell tab, item 0 equips the default bell, id 2.
		click_item(0);
		GameScene.Click("tab_cloth");
		click_item(1);

		var equipped = CGameReferences.Instance.ref_costume_info_list.Values.Where(c => c.item_state == COSTUME_ITEM_STATE.EQUIP);
		// Ordered by part: the sweater (3), the Party Hat (6) and the default bell (2).
		Assert.Equal(new[] { "3", "6", "2" }, equipped.OrderBy(c => c.parts).Select(c => c.id).ToArray());
		Assert.Equal(3, equipped.Count());
		string saved = PlayerPrefs.GetString(DRADAFEN_Prefs.Instance.GetRealKey("costume_info"));
		// Splitting on the EQUIP value gives one more piece than there are matches, so 3 equipped
		// entries make 4 pieces.
		Assert.Equal(3, saved.Split("\"item_state\": 2").Length - 1);
	}
}

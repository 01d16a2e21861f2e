/*
 * Tests utility calls and small components that the main scene does not place, one at a time,
 * mostly on a reset engine with objects built by hand. Make creates inactive GameObjects so that
 * Set and Get can fill private fields by reflection before activation. Frame and GameScene.Run
 * then advance time. Each test checks what a component did after a given number of seconds or
 * frames, and Output captures console writes around an action.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Library calls, and scene components that the main scene does not place.
public class LibraryTests
{
	/// <summary>
	/// Reaches private, static and instance members, for Set, Get and the reflective calls in the
	/// tests.
	/// </summary>
	const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

	// Built as a prefab is: inactive while its fields are set.
	static GameObject Make(string name, Transform parent = null)
	{
		var g = new GameObject(name);
		g.SetActive(false);
		g.transform.parent = parent;
		return g;
	}

	/// <summary>
	/// Set returns its target so it can wrap an AddComponent call, as the center-on and label tests
	/// do.
	/// </summary>
	static T Set<T>(T target, string field, object value) { target.GetType().GetField(field, ANY).SetValue(target, value); return target; }
	static object Get(object target, string field) { return target.GetType().GetField(field, ANY).GetValue(target); }
	static void Frame() { Engine.Frame(GameScene.DT); }

	static string Output(Action act)
	{
		var w = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(w);
		// Console.Out is restored in finally, so an action that throws does not leave later output
		// captured.
		try { act(); } finally { Console.SetOut(old); }
		return w.ToString();
	}

	[Fact]
	public void Xml_is_read_per_Data_record()
	{
		var records = new List<string>();
		// The callback runs once per Data element under Root, with each child element's name as a
		// key to its text.
		CGameUtility.read_from_xml("<Root><Data><id>1</id><name>goat</name></Data><Data><id>2</id><name>hat</name></Data></Root>", "Root",
			dic => records.Add(dic["id"] + "=" + dic["name"]));
		Assert.Equal(new[] { "1=goat", "2=hat" }, records);
	}

	[Fact]
	public void Text_helpers_check_ids_parse_and_format()
	{
		// "goat_01" passes, while an all-space string and one containing @ are rejected.
		Assert.True(CGameUtility.validate_id("goat_01"));
		Assert.False(CGameUtility.validate_id("   "));
		Assert.False(CGameUtility.validate_id("go@t"));
		Assert.Equal(new[] { "a", "b" }, CGameUtility.parse_colon("[a:b]"));
		// Items are split on both brackets and commas, so "[1][2,3]" gives three items.
		Assert.Equal(new[] { "1", "2", "3" }, CGameUtility.parse_brackets("[1][2,3]"));
		// The expected text comes from the current culture's n0 format, so the test holds in any
		// locale.
		Assert.Equal(string.Format("{0:n0}", 1234567L), CGameUtility.convert_to_comma(1234567));
		// 3725.9 seconds is 1 h 2 min 5 s. The fraction is dropped, giving 01:02:05; the minutes
		// form drops the hours (02:05), while seconds_to_min_sec_time counts all 62 minutes.
		Assert.Equal("01:02:05", CGameUtility.convert_to_time(3725.9));
		Assert.Equal("02:05", CGameUtility.convert_to_min_time(3725));
		Assert.Equal("62:05", CGameUtility.seconds_to_min_sec_time(3725f));
		// Equal bounds give a single number and different ones a range joined by ~.
		Assert.Equal("3 1~4", CGameUtility.make_min_max_string(3, 3) + " " + CGameUtility.make_min_max_string(1, 4));
		// The byte order mark U+FEFF is removed from the start of the text.
		Assert.Equal("abc", CGameUtility.remove_unicode_prefix("\uFEFFabc"));
		// Day 6 falls in week 0 and day 7 in week 1.
		Assert.Equal((0, 1), (CGameUtility.day_to_week(6), CGameUtility.day_to_week(7)));
	}

	[Fact]
	public void Colours_from_int_hex_and_bytes()
	{
		Color c = CGameUtility.INT2COLOR(0x12FF8000);
		// Only r, g and b are checked: bytes FF, 80 and 00 give 1, 128/255 and 0.
		Assert.Equal((1f, 128f / 255f, 0f), (c.r, c.g, c.b));
		// Here the whole colour, alpha included, must match what the hex and byte forms give.
		Assert.Equal(c, CGameUtility.HEX2COLOR("FF8000"));
		Assert.Equal(c, CGameUtility.BYTE2COLOR(255, 128, 0));
	}

	[Fact]
	public void Random_helpers_stay_in_range_and_Shuffle_keeps_all()
	{
		for (int n = 0; n < 200; ++n)
		{
			// The float form stays within 1..101, while the byte and int forms never reach their
			// upper bound: 2..3 and -3..2.
			Assert.InRange(CGameUtility.get_random(), 1f, 101f);
			Assert.InRange(CGameUtility.get_random((byte)2, (byte)4), 2, 3);
			Assert.InRange(CGameUtility.get_random(-3, 3), -3, 2);
		}
		var list = Enumerable.Range(0, 20).ToList();
		CGameUtility.Shuffle(list);
		// Sorting the shuffled list must give back 0..19, so nothing was lost or repeated.
		Assert.Equal(Enumerable.Range(0, 20), list.OrderBy(x => x));
	}

	[Fact]
	public void Find_helpers_search_children_depths_and_tags()
	{
		GameScene.Reset();
		var root = new GameObject("root");
		var a = new GameObject("a"); a.transform.parent = root.transform;
		var deep = new GameObject("b"); deep.transform.parent = a.transform; deep.tag = "wall";
		var b = new GameObject("b"); b.transform.parent = root.transform; b.SetActive(false);
		// find_in searches direct children only, inactive ones included, and never matches the
		// root itself.
		Assert.Same(b, CGameUtility.find_in(root, "b"));
		Assert.Null(CGameUtility.find_in(root, "root"));
		// find_about_all_children includes the root and searches below children, so the nested b
		// under a is found before the later direct child b.
		Assert.Same(deep, CGameUtility.find_about_all_children(root, "b"));
		Assert.Same(root, CGameUtility.find_about_all_children(root, "root"));
		Assert.Equal(new[] { deep, b }, CGameUtility.find_objects_about_all_children(root, "b"));
		// The tag search also reaches below direct children.
		Assert.Same(deep, CGameUtility.find_in_by_tag(root, "wall"));
	}

	[Fact]
	public void Documents_path_market_and_quit_dialog_on_editor()
	{
		GameScene.Reset();
		// With data_path emptied, GetDocumentsPath returns the test's folder.
		typeof(CGameUtility).GetField("data_path", ANY).SetValue(null, string.Empty);
		Assert.Equal(GameScene.Folder, CGameUtility.GetDocumentsPath());
		// In the editor the market link and the quit dialog only print; time keeps running at
		// scale 1 and no quit is requested.
		string shown = Output(() => { CGameUtility.goto_market(); CGameUtility.show_quitdialog(); });
		Assert.Contains("OpenURL: http://market.android.com/details?id=", shown);
		Assert.Contains("Quit application.", shown);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Engine.QuitRequested);
	}

	[Fact]
	public void User_round_trips_bytes_and_ignores_unknown_version()
	{
		var user = new CUser();
		// Every kind of field is changed, then the user is written to bytes and read into a new
		// user whose ToString must match.
		user.update_carrot(12); user.update_flower(3); user.update_star(4); user.update_best_score(99);
		user.characters.AddRange(new[] { 1, 5 });
		user.set_ad_flag(true); user.set_shadow_on_off(false); user.set_sound_on_off(false);
		user.set_language(GAME_LANGUAGE.KR);
		var copy = new CUser();
		copy.update_from_bytes(user.ToBytes());
		Assert.Equal(user.ToString(), copy.ToString());
		Assert.True(copy.is_ad_removed() && !copy.is_sound_on());
		// JSON carrying version 2 is ignored, so the carrots stay at 12.
		copy.update_from_json_string("{\"version\":2,\"carrot\":1}");
		Assert.Equal(12, copy.carrot);
	}

	[Fact]
	public void Map_slots_set_listed_and_cleared()
	{
		GameScene.Reset();
		CMapManager map = CMapManager.Instance;
		// Slots 0..15 exist, 16 in all; marking three of them leaves 13 blank.
		map.initialize();
		map.update_slot(0, CMapManager.SLOT_STATE.PLAYER_IS_IN);
		map.update_slot(5, CMapManager.SLOT_STATE.TRAP_IS_IN);
		map.update_slot(15, CMapManager.SLOT_STATE.TRAP_IS_IN);
		Assert.Equal(13, map.get_blank_slots().Count);
		// Only trap slots are cleared, so slot 0 keeps the player and the blank slots are 1..15.
		map.clear_states(CMapManager.SLOT_STATE.TRAP_IS_IN);
		Assert.Equal(CMapManager.SLOT_STATE.BLANK, map.get_slot_state(5));
		Assert.Equal(Enumerable.Range(1, 15), map.get_blank_slots());
	}

	[Fact]
	public void Translation_page_states_set_and_reset()
	{
		GameScene.Reset();
		CTranslationManager tm = CTranslationManager.Instance;
		Assert.False(tm.is_updated(UISTATE.SHOP));
		tm.translate_completed(UISTATE.SHOP);
		// Marking a page twice has the same effect as once; the state is kept per page, and reset
		// clears all of them.
		tm.translate_completed(UISTATE.SHOP);
		Assert.True(tm.is_updated(UISTATE.SHOP));
		Assert.False(tm.is_updated(UISTATE.OPTION));
		tm.reset();
		Assert.False(tm.is_updated(UISTATE.SHOP));
	}

	[Fact]
	public void UI_manager_public_calls()
	{
		GameScene.LoadMain();
		CUIManager ui = CUIManager.get_uimanager();
		GameObject menu = ui.get_object(UISTATE.MAIN_MENU), shop = ui.get_object(UISTATE.SHOP);
		ui.set_visible(UISTATE.POPUP_SELECT_LANGUAGE, true);
		// Closing all popups hides the language popup that was just shown.
		ui.close_all_popups();
		Assert.False(GameScene.Visible(UISTATE.POPUP_SELECT_LANGUAGE));
		Assert.False(ui.is_ignore_list_activated(UISTATE.SHOP));
		// Both find forms return the screen object that holds main_title, not main_title itself.
		Assert.Same(menu, ui.find("main_title"));
		Assert.Same(menu, ui.find_child("Anchor_center", "main_title"));
		// Hiding every screen also disables every box collider under it.
		ui.set_visible_all(false);
		Assert.False(menu.activeSelf);
		Assert.True(menu.GetComponentsInChildren<BoxCollider>(true).All(c => !c.enabled));
		ui.set_visible_all(true);
		Assert.True(menu.activeSelf && shop.activeSelf);
		// Colliders come back on under the main menu while the shop's stay off.
		ui.enable_all_children_collider(false, UISTATE.MAIN_MENU);
		Assert.True(menu.GetComponentsInChildren<BoxCollider>(true).All(c => c.enabled));
		Assert.True(shop.GetComponentsInChildren<BoxCollider>(true).All(c => !c.enabled));
		var mark = new GameObject("mark");
		mark.transform.position = new Vector3(0, 0, -3);
		var world = new Vector3(1, 0, 2);
		// The mark is moved so the GUI camera sees it where the main camera sees the world point;
		// its own z of -3 is kept.
		ui.set_position_on_screen(mark, world);
		Vector3 seen = Camera.main.WorldToViewportPoint(world), shown = ui.gui_camera.WorldToViewportPoint(mark.transform.position);
		Assert.Equal(seen.x, shown.x, 3);
		Assert.Equal(seen.y, shown.y, 3);
		Assert.Equal(-3f, mark.transform.position.z);
		CUIManager.set_uiscale_by_device_resolution();
		// The scale is the smaller of width/800 and height/480: a 1600 x 480 screen gives min(2,
		// 1) = 1.
		Assert.Equal(Mathf.Min(Screen.width / 800f, Screen.height / 480f), CUIManager.ui_scale_ratio);
	}

	[Fact]
	public void Ads_one_banner_and_next_interstitial_on_close_or_5s_timeout()
	{
		GameScene.LoadMain();
		CAdManager ads = CAdManager.Instance;
		int closed = 0;
		// The handler counts how many times the interstitial has closed.
		ads.add_interstitial_closed_event_handler(() => closed++);
		string log = Output(() =>
		{
			ads.request_banner();
			ads.show_ad_banner();
			ads.request_interstitial();
			GameScene.Run(0.2f);
		});
		// Split leaves one more part than the number of matches, so subtracting 1 counts them;
		// here no banner "created" line is printed.
		Assert.Equal(0, (log.Split("created").Length - 1));
		Assert.Contains(" shown", log);
		// The interstitial is shown and closed once within the 0.2 s, and one new interstitial
		// starts loading.
		Assert.Equal(1, closed);
		Assert.Equal(1, (log.Split("Interstitial loading").Length - 1));
		// Six more seconds with no new request load nothing further.
		log = Output(() => GameScene.Run(6f));
		Assert.Equal(0, (log.Split("Interstitial loading").Length - 1));
		// After start_interstitial_timeout nothing loads for 4.9 s, and one load starts by 5.1 s.
		log = Output(() => { ads.start_interstitial_timeout(); GameScene.Run(4.9f); });
		Assert.Equal(0, (log.Split("Interstitial loading").Length - 1));
		log = Output(() => GameScene.Run(0.2f));
		Assert.Equal(1, (log.Split("Interstitial loading").Length - 1));
	}

	[Fact]
	public void Achievement_steps_unlocks_and_pruning()
	{
		GameScene.LoadMain();
		UM_GameServiceManager gs = SA_Singleton<UM_GameServiceManager>.Instance;
		CAchievementManager am = CAchievementManager.Instance;
		// While disconnected, a play does not move the welcome achievement's progress off 0.
		gs.Disconnect();
		am.increase_playcount();
		Assert.Equal(0f, gs.GetAchievementProgress("achievement_welcome"));
		gs.Connect();
		GameScene.Run(0.1f);
		am.increase_playcount();
		am.increase_obtain_item(CAchievementManager.ACHIEVEMENT_TYPE.OBTAIN_CARROT_ITEM);
		// After the connected calls, progress reads 20, 2 and 20 on a 0 to 100 scale, as the 100
		// of the unlocked achievement below shows.
		Assert.Equal(20f, gs.GetAchievementProgress("achievement_welcome"), 3);
		Assert.Equal(2f, gs.GetAchievementProgress("achievement_regular"), 3);
		Assert.Equal(20f, gs.GetAchievementProgress("achievement_hay_collector"), 3);
		// The private list is read to watch it shrink as achievements are dealt with.
		var list = (System.Collections.IList)Get(am, "achievement_list");
		int count = list.Count;
		// A score of 40 completes the 30-point achievement but not the 100-point one, and the list
		// loses two entries.
		am.unlock_scoretype(40);
		Assert.Equal(100f, gs.GetAchievementProgress("achievement_30_points"));
		Assert.Equal(0f, gs.GetAchievementProgress("achievement_100_points"));
		Assert.Equal(count - 2, list.Count);
		for (int n = 0; n < 5; ++n) am.increase_playcount();
		// What the platform's "achievements loaded" answer runs on a device.
		typeof(CAchievementManager).GetMethod("OnGooglePlayServiceDataLoaded", ANY).Invoke(am, new object[] { new GooglePlayResult(true, "") });
		// After five more plays, the loaded-data callback removes one more entry.
		Assert.Equal(count - 3, list.Count);
	}

	[Fact]
	public void Moving_objects_reach_target_over_duration_and_loop()
	{
		GameScene.Reset();
		GameObject a = Make("to_target"), b = Make("by_angle");
		CMovingObject mo = a.AddComponent<CMovingObject>();
		// a moves to x = 4 over 2 s and loops after a 1 s pause. b moves 3 units at 90 degrees
		// over 1 s after a 0.5 s start delay.
		Set(mo, "target", new Vector3(4, 0, 0)); Set(mo, "duration", 2f); Set(mo, "looping_delay", 1f); Set(mo, "is_loop", true);
		CMovingObjectByAngle ma = b.AddComponent<CMovingObjectByAngle>();
		Set(ma, "angle", 90f); Set(ma, "distance", 3f); Set(ma, "duration", 1f); Set(ma, "begin_delay", 0.5f);
		a.SetActive(true); b.SetActive(true);
		GameScene.Run(1f);
		// At 1 s a is half way (x = 2). b has moved for 0.5 s of its 1 s trip, so it is 1.5 along,
		// in the -z direction.
		Assert.Equal(2f, a.transform.position.x, 1);
		Assert.Equal(-1.5f, b.transform.position.z, 1);
		GameScene.Run(1.1f);
		// At 2.1 s both have arrived: a at x = 4 and b at z = -3.
		Assert.Equal(4f, a.transform.position.x);
		Assert.Equal(-3f, b.transform.position.z, 4);
		GameScene.Run(1f);
		// At 3.1 s, 0.1 s after a's 1 s pause ended, it is back near x = 0.
		Assert.InRange(a.transform.position.x, 0f, 0.5f);
	}

	[Fact]
	public void Colour_animation_blends_keys_over_time()
	{
		GameScene.Reset();
		GameObject g = Make("fade");
		Renderer r = g.AddComponent<MeshRenderer>();
		CColorAnimation ca = g.AddComponent<CColorAnimation>();
		// Keys at 0, 1 and 2 s: transparent black, then white, then red.
		ca.time = new[] { 0f, 1f, 2f };
		ca.alpha = new[] { new Color(0, 0, 0, 0), Color.white, new Color(1, 0, 0, 1) };
		g.SetActive(true);
		GameScene.Run(0.5f);
		// At 0.5 s alpha is half way between the first two keys.
		Assert.Equal(0.5f, r.material.color.a, 1);
		GameScene.Run(1f);
		// At 1.5 s green is half way from white (1) to red (0).
		Assert.Equal(0.5f, r.material.color.g, 1);
		GameScene.Run(1f);
		// Past the last key the colour holds at red.
		Assert.Equal(new Color(1, 0, 0, 1), r.material.color);
		// A particle material shows its tint colour, not the main one.
		g.SetActive(false);
		r.sharedMaterial = new Material(Shader.Find("Particles/Additive"));
		g.SetActive(true);
		GameScene.Run(0.5f);
		// With a particle shader the blend is written to _TintColor.
		Assert.Equal(0.5f, r.material.GetColor("_TintColor").a, 1);
	}

	[Fact]
	public void Delayed_active_shows_and_hides_children_and_loops()
	{
		GameScene.Reset();
		GameObject g = Make("blink"), child = Make("child", g.transform), grandchild = Make("grand", child.transform);
		child.SetActive(true); grandchild.SetActive(true);
		CDelayedActive da = g.AddComponent<CDelayedActive>();
		// Children are shown 1 s after enabling, hidden again 0.5 s later, and with is_loop the
		// cycle repeats.
		da.delay = 1f; da.hide_delay = 0.5f; da.is_loop = true;
		g.SetActive(true);
		GameScene.Run(0.1f);
		// The grandchild is hidden as well, not only the direct child.
		Assert.False(child.activeSelf || grandchild.activeSelf);
		GameScene.Run(1f);
		Assert.True(child.activeInHierarchy && grandchild.activeInHierarchy);
		GameScene.Run(0.5f);
		Assert.False(child.activeSelf);
		GameScene.Run(1f);
		// At 2.6 s, 1 s after hiding, the child shows again.
		Assert.True(child.activeSelf);
	}

	[Fact]
	public void Default_center_on_once_per_enable()
	{
		GameScene.Reset();
		GameObject panel = Make("panel"), grid = Make("grid", panel.transform), item = Make("item", grid.transform);
		item.transform.localPosition = new Vector3(2, 0, 0);
		grid.AddComponent<UICenterOnChild>();
		Set(grid.AddComponent<CDefaultCenterOn>(), "target_transform", item.transform);
		item.SetActive(true); grid.SetActive(true); panel.SetActive(true);
		Frame();
		// On the first frame the grid centres the item, so its world x becomes 0.
		Assert.Equal(0f, item.transform.position.x, 4);
		item.transform.localPosition = new Vector3(3, 0, 0);
		Frame();
		// Moving the item to 3 is not re-centred: the grid's shift of -2 stays, leaving world x at
		// 1.
		Assert.Equal(1f, item.transform.position.x, 4);
		grid.SetActive(false); grid.SetActive(true);
		Frame();
		// Disabling and enabling the grid centres the item once more.
		Assert.Equal(0f, item.transform.position.x, 4);
	}

	[Fact]
	public void Following_to_label_follows_width_and_pivot()
	{
		GameScene.Reset();
		GameObject lg = Make("label");
		UILabel label = lg.AddComponent<UILabel>();
		label.text = "carrots";
		GameObject tail = Make("tail", lg.transform), head = Make("head", lg.transform);
		Set(tail.AddComponent<CFollowingToLabel>(), "owner_label", label);
		CFollowingToLabel hf = head.AddComponent<CFollowingToLabel>();
		// The head follower sits on the label's other side, with offset (-5, 2).
		Set(hf, "owner_label", label); Set(hf, "is_head", true); Set(hf, "offset", new Vector2(-5, 2));
		tail.SetActive(true); head.SetActive(true); lg.SetActive(true);
		Frame();
		// With the default pivot the tail sits at the right edge (half the width) and the head at
		// the left edge plus the offset.
		Assert.Equal(label.width * 0.5f, tail.transform.localPosition.x);
		Assert.Equal(new Vector3(-label.width * 0.5f - 5, 2, 0), head.transform.localPosition);
		label.text = "carrots and flowers";
		// A right pivot puts the label's right edge at 0, so the tail moves to 0 and the head to
		// -width - 5.
		label.pivot = UIWidget.Pivot.Right;
		Frame();
		Assert.Equal(0f, tail.transform.localPosition.x);
		Assert.Equal(-label.width - 5f, head.transform.localPosition.x);
	}

	[Fact]
	public void Button_colour_changer_swaps_sprite()
	{
		GameScene.Reset();
		var g = new GameObject("button");
		UISprite bg = g.AddComponent<UISprite>();
		CButtonColorChanger cc = g.AddComponent<CButtonColorChanger>();
		// The on sprite is given first and the off sprite second; each call sets the sprite on the
		// same GameObject.
		cc.initialize("b_on", "b_off");
		cc.turn_off();
		Assert.Equal("b_off", bg.spriteName);
		cc.turn_on();
		Assert.Equal("b_on", bg.spriteName);
	}

	[Fact]
	public void Player_animation_by_index_restart_and_queue()
	{
		GameScene.Reset();
		GameObject g = Make("goat"), model = Make("model", g.transform);
		Animation anim = model.AddComponent<Animation>();
		// Motion indexes 0, 1 and 2 map to idle, run and fall.
		anim.clips = new[] { "idle", "run", "fall" };
		anim.lengths = new[] { 1f, 1f, 0.5f };
		model.SetActive(true);
		CPlayerAnimationController pac = g.AddComponent<CPlayerAnimationController>();
		g.SetActive(true);
		pac.play(1);
		GameScene.Run(0.5f);
		Assert.InRange(anim["run"].time, 0.4f, 0.6f);
		// Playing the same index again with a speed restarts the clip at 0; at speed 2, a quarter
		// second moves it about 0.5 in.
		pac.play(1, 2f);
		Assert.Equal(0f, anim["run"].time);
		GameScene.Run(0.25f);
		Assert.InRange(anim["run"].time, 0.4f, 0.6f);
		// An index beyond the three clips is ignored, and motion 1 is kept.
		pac.play(9);
		Assert.Equal(1, pac.current_motion_index);
		pac.play_queued(2, 0);
		GameScene.Run(0.75f);
		// Over the next 0.75 s, idle comes to play and reaches about 0.25 s into its clip.
		Assert.InRange(anim["idle"].time, 0.15f, 0.35f);
	}

	[Fact]
	public void Swipe_and_tap_reach_listeners()
	{
		GameScene.Reset();
		var dummy = new GameObject("dummy");
		dummy.AddComponent<CDummy>();
		GameObject g = Make("touch");
		Set(g.AddComponent<CTouchSwipeManager>(), "notify_list", new List<GameObject> { dummy });
		g.SetActive(true);
		// A press at (100, 100) followed by a move to (110, 200) on the next frame is reported to
		// the dummy listener as a swipe, which raises it to y = 2 and leaves its scale at 1.
		Engine.Tap(new Vector3(100, 100, 0));
		Frame();
		typeof(Input).GetProperty("mousePosition").SetValue(null, new Vector3(110, 200, 0));
		Frame();
		Assert.Equal(2f, dummy.transform.position.y);
		Assert.Equal(Vector3.one, dummy.transform.localScale);
		// A second tap leaves y at 2 and, within 1.2 s, brings the scale close to 2.
		Engine.Tap(new Vector3(100, 100, 0));
		Engine.Run(1.2f, GameScene.DT);
		Assert.Equal(2f, dummy.transform.position.y);
		Assert.InRange(dummy.transform.localScale.x, 1.95f, 2f);
	}

	[Fact]
	public void Test_generator_lays_adjacent_blocks_and_opens_walls()
	{
		GameScene.Reset();
		GameObject g = Make("generator");
		var prefab = (GameObject)Resources.Load("prefab/map/goat_block");
		GameObject first = UnityEngine.Object.Instantiate(prefab);
		first.transform.parent = g.transform;
		CTestGenerator tg = g.AddComponent<CTestGenerator>();
		Set(tg, "prefab_cube", prefab); Set(tg, "last_cube", first.transform);
		g.SetActive(true);
		GameScene.Run(1f);
		CBlock[] blocks = g.GetComponentsInChildren<CBlock>();
		// One second adds blocks after the first one, 25 to 27 in all.
		Assert.InRange(blocks.Length, 25, 27);
		for (int n = 1; n < blocks.Length; ++n)
		{
			Vector3 step = blocks[n].transform.localPosition - blocks[n - 1].transform.localPosition;
			bool x = blocks[n].coords == BLOCK_COORD.X;
			// Each block is one unit from the previous one: +1 on x for an X block, -1 on z
			// otherwise.
			Assert.Equal(x ? new Vector3(1, 0, 0) : new Vector3(0, 0, -1), step);
			// The previous block's wall on that side is either missing or has its collider
			// disabled.
			Assert.False((x ? Get(blocks[n - 1], "side_wall") : Get(blocks[n - 1], "front_wall")) is BoxCollider c && c.enabled);
		}
	}

	[Fact]
	public void Test_scroll_moves_after_3s_and_test_touch_inverts()
	{
		GameScene.Reset();
		GameObject g = Make("scroll");
		CTestScroll ts = g.AddComponent<CTestScroll>();
		// Speed 2 along (1, 0, 1); the touch object's scroller starts along +x.
		Set(ts, "speed_ratio", 2f); Set(ts, "direction", new Vector3(1, 0, 1));
		GameObject t = Make("touch");
		CScrollObject so = t.AddComponent<CScrollObject>();
		Set(so, "direction", new Vector3(1, 0, 0));
		t.AddComponent<CTestTouch>();
		g.SetActive(true); t.SetActive(true);
		so.restart(true);
		GameScene.Run(2.9f);
		// Nothing moves for the first 2.9 s.
		Assert.Equal(Vector3.zero, g.transform.position);
		GameScene.Run(1.1f);
		// By 4 s it has moved about 2 along x, one second at speed 2.
		Assert.InRange(g.transform.position.x, 1.8f, 2.2f);
		Vector3 before = g.transform.position;
		ts.invert_direction();
		ts.force_change_direction(0f);
		GameScene.Run(1f);
		// After the direction change, x stays put and z falls by about 2 over the next second.
		Assert.Equal(before.x, g.transform.position.x);
		Assert.InRange(g.transform.position.z, before.z - 2.1f, before.z - 1.9f);
		GameScene.Tap();
		// A tap on the game makes the touch component flip the scroller's direction to -1.
		Assert.Equal(-1f, so.get_direction());
	}

	[Fact]
	public void Test_collider_checker_drops_body_on_wall_only()
	{
		GameScene.Reset();
		var body = new GameObject("body");
		body.AddComponent<BoxCollider>();
		Rigidbody rb = body.AddComponent<Rigidbody>();
		rb.useGravity = false; rb.isKinematic = true;
		body.AddComponent<CTestColliderChecker>();
		var cube = new GameObject("cube");
		cube.AddComponent<BoxCollider>();
		cube.transform.position = new Vector3(0.5f, 0, 0);
		Frame();
		// Overlapping a plain cube leaves the body kinematic.
		Assert.True(rb.isKinematic);
		var wall = new GameObject("wall") { tag = "wall" };
		wall.AddComponent<BoxCollider>();
		Frame();
		// A collider tagged wall turns gravity on and makes the body non-kinematic.
		Assert.True(rb.useGravity && !rb.isKinematic);
	}

	[Fact]
	public void Test_calculate_places_sphere_at_projection()
	{
		GameScene.Reset();
		new GameObject("calc").AddComponent<CTestCalculate>();
		// One frame creates the sphere and writes a figure containing 0.70 to the console.
		string log = Output(() => Frame());
		GameObject sphere = GameScene.Find("Sphere");
		// The sphere stands at x = 0.5 and z = 0.5.
		Assert.Equal(0.5f, sphere.transform.position.x, 4);
		Assert.Equal(0.5f, sphere.transform.position.z, 4);
		Assert.Contains("0.70", log);
	}
}

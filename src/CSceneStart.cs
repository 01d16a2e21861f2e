/*
 * Builds the objects of a scene by name. "intro" gets only a CIntroUI object, "main" gets its
 * cameras, the 2D UI root, the block path generators, the player, the capture stage and the game
 * manager, and any other name builds nothing. add_child parents new objects, load fetches prefabs
 * from Resources, and set fills private serialized fields. The game manager comes last, so every
 * object it is given a reference to already exists.
 */
using UnityEngine;
using System.Reflection;

/// <summary>
/// Builds the objects that the intro and main scenes hold and wires their serialized fields, as the
/// scene files would. Application.LoadLevel reaches it through Engine.SceneStart.
/// </summary>
public static class CSceneStart
{
	public static void build(string scene_name)
	{
		if (scene_name == "intro")
		{
			new GameObject("intro").AddComponent<CIntroUI>();
			return;
		}
		if (scene_name != "main") return;

		// cameras
		GameObject camera_root = new GameObject("camera_root");
		GameObject main_cam = add_child(camera_root, "main_cam");
		main_cam.tag = "MainCamera";
		main_cam.transform.localPosition = new Vector3(0, 8, -15);
		// LookAt runs after the position is set, so the camera at (0, 8, -15) faces the origin.
		main_cam.transform.LookAt(Vector3.zero);
		main_cam.AddComponent<Camera>().orthographicSize = 5f;

		// 2D UI: its camera and the anchor that holds every screen
		GameObject ui_root = new GameObject("UI_2D");
		GameObject ui_camera = add_child(ui_root, "Camera");
		ui_camera.AddComponent<Camera>();
		GameObject anchor_center = add_child(ui_root, "Anchor_center");
		anchor_center.AddComponent<UIAnchor>();

		// the path of blocks with its items
		GameObject block_root = new GameObject("BlockGenerator");
		set(block_root.AddComponent<CScrollObject>(), "direction", new Vector3(-0.5f, 0, 0.5f));
		CBlockGenerator block_generator = block_root.AddComponent<CBlockGenerator>();
		GameObject block = load("prefab/map/goat_block");
		set(block_generator, "prefab_blocks", new GameObject[] { block, block, block, block, block, block, load("prefab/map/goat_block_fake") });
		set(block_root.AddComponent<CItemGenerator>(), "items_prefab", new GameObject[] {
			load("prefab/map/goat_item_carrot"), load("prefab/map/goat_item_flower"),
			load("prefab/map/goat_item_star"), load("prefab/map/goat_item_magnet") });

		GameObject player = Object.Instantiate(load("prefab/char/goat_player"));
		// Instantiate names the copy with "(Clone)" added, so it is renamed for name lookups such
		// as "click goat_player".
		player.name = "goat_player";

		// the stage that the shop's screenshot captures
		GameObject capture_root = new GameObject("CaptureManager");
		GameObject capture_stage = add_child(capture_root, "objects");
		GameObject capture_model = Object.Instantiate(load("Export/ui_objects/shop_player"));
		capture_model.transform.parent = capture_stage.transform;
		GameObject capture_camera = add_child(capture_root, "capture_camera");
		capture_camera.AddComponent<Camera>().enabled = false;
		// The stage is made inactive after the model is parented, so the model stays inactive too.
		// The capture camera starts disabled.
		capture_stage.SetActive(false);
		CCaptureManager capture_manager = capture_root.AddComponent<CCaptureManager>();
		capture_manager.player_costume = capture_model.GetComponent<CPlayerCostume>();
		set(capture_manager, "camera_list_for_capture", new Camera[] { capture_camera.GetComponent<Camera>() });

		new GameObject("goat_light");
		new GameObject("UnityAdsManager").AddComponent<UnityAdsHelper>();

		GameObject game_manager_object = new GameObject("GameManager");
		game_manager_object.AddComponent<CCameraShake>();
		CGameManager game_manager = game_manager_object.AddComponent<CGameManager>();
		set(game_manager, "block_generator", block_generator);
		// These components come from the instantiated player, not from the prefab.
		game_manager.player_movement = player.GetComponent<CPlayerMovement>();
		game_manager.player_costume = player.GetComponent<CPlayerCostume>();
		game_manager.player_item = player.GetComponent<CPlayerItem>();
		game_manager.UI2D_Anchor_Center = anchor_center;
	}

	static GameObject add_child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	static GameObject load(string path)
	{
		// Gives null when nothing is at the path or the asset is not a GameObject.
		return Resources.Load(path) as GameObject;
	}

	// Serialized private fields are set the way the inspector would.
	static void set(object target, string field, object value)
	{
		// If the field name does not match, GetField gives null and SetValue then throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}

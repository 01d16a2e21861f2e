/*
 * Plays pickup and falling effects, and initialize must run before any other method. initialize
 * creates the left and right falling effects and, for each ITEM_TYPE, one pool of world effects
 * and one pool of UI icons, each built from a prefab in Resources. Icons are taken from their
 * pool, flown by iTween to the score UI and returned in on_item_effect_complete. World effects are
 * taken, shown for one second and returned by run_item_get_effect. MAGNET gets neither.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CEffectManager : CSingletonMonobehaviour<CEffectManager> 
{
	private GameObject falling_effect_left;
	private GameObject falling_effect_right;
	private Dictionary<ITEM_TYPE, CGameObjectpool<GameObject>> item_get_effects;
	private Dictionary<ITEM_TYPE, CGameObjectpool<GameObject>> item_get_icon_effects;
	
	public void initialize()
	{
		falling_effect_left = Instantiate(Resources.Load("prefab/char/goat_char_ef_L")) as GameObject;
		falling_effect_right = Instantiate(Resources.Load("prefab/char/goat_char_ef_R")) as GameObject;
		set_visible_falling_effect(false);

		Dictionary<ITEM_TYPE, string> load_path = new Dictionary<ITEM_TYPE, string>
		{
			{ ITEM_TYPE.CARROT, "prefab/map/goat_item_carrot_digit" },
			{ ITEM_TYPE.FLOWER, "prefab/map/goat_item_flower_digit" },
			{ ITEM_TYPE.STAR, "prefab/map/goat_item_star_digit" },
			{ ITEM_TYPE.MAGNET, "prefab/map/goat_item_magnet_digit" },
		};
		
		item_get_effects = new Dictionary<ITEM_TYPE, CGameObjectpool<GameObject>>();
		foreach (ITEM_TYPE type in Enum.GetValues(typeof(ITEM_TYPE)))
		{
			// Each ITEM_TYPE value needs an entry in load_path, because the indexer throws on a
			// missing key; a type whose prefab fails to load gets no pool.
			GameObject original = Resources.Load(load_path[type]) as GameObject;
			if (original != null)
			{
				// The factory returns an inactive copy, so pooled objects stay hidden until they
				// are used.
				CGameObjectpool<GameObject> pool = new CGameObjectpool<GameObject>((short) 2, original, delegate(GameObject _original)
				{
					GameObject obj = GameObject.Instantiate(_original) as GameObject;
					obj.SetActive(false);
					return (obj);
				});

				item_get_effects.Add(type, pool);
			}
		}

		Dictionary<ITEM_TYPE, string> item_icon_path = new Dictionary<ITEM_TYPE, string>
		{
			{ ITEM_TYPE.CARROT, "Export/ui_objects/icon_carrot" },
			{ ITEM_TYPE.FLOWER, "Export/ui_objects/icon_flower" },
			{ ITEM_TYPE.STAR, "Export/ui_objects/icon_star" },
			{ ITEM_TYPE.MAGNET, "Export/ui_objects/icon_magnet" },
		};
		item_get_icon_effects = new Dictionary<ITEM_TYPE, CGameObjectpool<GameObject>>();
		foreach (ITEM_TYPE type in Enum.GetValues(typeof(ITEM_TYPE)))
		{
			GameObject original = Resources.Load(item_icon_path[type]) as GameObject;
			if (original != null)
			{
				CGameObjectpool<GameObject> pool = new CGameObjectpool<GameObject>((short) 4, original, delegate( GameObject _original )
				{
					GameObject obj = GameObject.Instantiate(_original) as GameObject;
					obj.SetActive(false);
					return (obj);
				});
				
				item_get_icon_effects.Add(type, pool);
			}
		}
	}
	
	public void clear()
	{
		set_visible_falling_effect(false);
	}
	
	public void show_falling_effect(float direction, Vector3 position)
	{
		falling_effect_left.SetActive(false);
		falling_effect_right.SetActive(false);
		
		// A negative direction uses the left effect, and zero or positive uses the right. Both are
		// switched off first so only one shows.
		if (direction < 0f)
		{
			falling_effect_left.transform.position = position;
			falling_effect_left.SetActive(true);
		}
		else
		{
			falling_effect_right.transform.position = position;
			falling_effect_right.SetActive(true);
		}
	}
	
	private void set_visible_falling_effect(bool flag)
	{
		falling_effect_left.SetActive(flag);
		falling_effect_right.SetActive(flag);
	}
	
	public void show_item_get_effect(Vector3 position, ITEM_TYPE type)
	{
		if (type == ITEM_TYPE.MAGNET) return ;

		StartCoroutine(run_item_get_effect(position, type));
	}

	public void show_item_get_icon_effect(Vector3 position, ITEM_TYPE type)
	{
		if (type == ITEM_TYPE.MAGNET) return;

		// Maps screen pixels to a 480 by 800 layout centred on the anchor. Example: on a 1080x1920
		// screen the centre (540, 960) maps to (0, 0) and the top right corner to (240, 400).
		float rate_w = 480f / Screen.width;
		float rate_h = 800f / Screen.height;

		Vector3 material_position = CSingletonMonobehaviour<CGameManager>.Instance.score_ui.get_material_position(type);
		
		Vector3 screenPos = Camera.main.WorldToScreenPoint(position);
		GameObject iconObject = item_get_icon_effects[type].pop();
		iconObject.transform.parent = CSingletonMonobehaviour<CGameManager>.Instance.UI2D_Anchor_Center.transform;
		iconObject.transform.localScale = Vector3.one;
		iconObject.transform.position = Vector3.zero;
		// localPosition is set after reparenting, so the result is relative to UI2D_Anchor_Center.
		iconObject.transform.localPosition = new Vector3((screenPos.x * rate_w) - ((Screen.width * rate_w) * 0.5f), (screenPos.y * rate_h) - ((Screen.height * rate_h) * 0.5f), 0f);
		iconObject.SetActive(true);

		// Flies the icon to the score UI position for its type in 0.25 s, then calls
		// on_item_effect_complete on this object with the icon.
		iTween.MoveTo(iconObject, iTween.Hash
			("x", material_position.x,
				"y", material_position.y,
				"z", material_position.z,
				"easeType", iTween.EaseType.easeInOutSine,
				"time", 0.25f, 
				"oncomplete", "on_item_effect_complete",
				"oncompletetarget", gameObject,
				"oncompleteparams", iconObject));
	}

	void on_item_effect_complete(GameObject obj)
	{
		obj.SetActive(false);
		obj.transform.parent = null;
		// Instantiate appends (Clone) to the prefab name, so the name tells which pool takes the
		// icon back.
		if (obj.name == "icon_carrot(Clone)")
			item_get_icon_effects[ITEM_TYPE.CARROT].push(obj);
		else if (obj.name == "icon_flower(Clone)")
			item_get_icon_effects[ITEM_TYPE.FLOWER].push(obj);
		else if (obj.name == "icon_star(Clone)")
			item_get_icon_effects[ITEM_TYPE.STAR].push(obj);
	}
	
	private IEnumerator run_item_get_effect(Vector3 position, ITEM_TYPE type)
	{
		GameObject obj = item_get_effects[type].pop();
		obj.transform.position = position;
		obj.SetActive(true);
		
		// The effect is shown for one second, then hidden and pushed back for reuse.
		yield return new WaitForSeconds(1.0f);
		
		obj.SetActive(false);
		item_get_effects[type].push(obj);
	}
}

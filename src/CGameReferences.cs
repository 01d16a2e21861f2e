/*
 * Loads the game's static tables from JSON text assets under Resources/table and holds the costume
 * state shared by the shop, the achievements and the game manager. load_all reads the speed, block
 * weights, levels and per-level item weights. Costumes load separately through
 * load_costume_info_list, which takes definitions from the resource table and overlays each
 * costume's saved item_state from preferences. RefItemGenerate and RefBlockGenerate turn the
 * listed weights into running totals and pick an index with one random draw. RefCostumeInfo holds
 * one costume; its SetItemState charges materials on purchase, unequips other costumes of the same
 * part on equip, and writes the whole list back through update_costume_info_list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using XUtil;

public class CGameReferences : CSingleton<CGameReferences> 
{
	//--------------------------------------------------------
	// properties
	//--------------------------------------------------------
	private const string key_costume_info = "costume_info";

	public float default_speed { get; private set; }
	public List<RefLevel> ref_levels { get; private set; }

	public RefBlockGenerate ref_block_generate { get; private set; }
	/// <summary>
	/// Keyed by the table's lv value; each level gets its own weight table.
	/// </summary>
	public Dictionary<int, RefItemGenerate> ref_item_generate { get; private set; }
	/// <summary>
	/// Keyed by costume id. It holds each definition plus its current item_state, and it is the
	/// source serialized back to preferences.
	/// </summary>
	public Dictionary<string, RefCostumeInfo> ref_costume_info_list { get; private set; }

	//--------------------------------------------------------
	// class methods
	//--------------------------------------------------------
	public CGameReferences() : base()
	{
		default_speed = 0.0f;

		ref_levels = new List<RefLevel>();
		ref_block_generate = new RefBlockGenerate();
		ref_item_generate = new Dictionary<int, RefItemGenerate>();
		ref_costume_info_list = new Dictionary<string, RefCostumeInfo>();
	}

	public void load_all()
	{
		load_default_speed();
		load_block_generate();
		load_levels();
		load_item_generate();
	}

	void load_default_speed()
	{
		//default speed
		TextAsset default_speed_txt = Resources.Load("table/moving_speed") as TextAsset;
		ArrayList default_speed_tables = MiniJSON.jsonDecode(default_speed_txt.text) as ArrayList;
	
		// Only the first row's speed is used.
		Hashtable default_speed_table = default_speed_tables[0] as Hashtable;
		default_speed = float.Parse(default_speed_table["speed"].ToString());
	}


	void load_levels()
	{
		//load levels
		TextAsset levels_txt = Resources.Load("table/levels") as TextAsset;
		ArrayList levels_tables = MiniJSON.jsonDecode(levels_txt.text) as ArrayList;
		for (int i = 0; i < levels_tables.Count; ++i)
		{//each level
			RefLevel ref_level_data = new RefLevel(levels_tables[i] as Hashtable);
			ref_levels.Add(ref_level_data);
		}
	}

	void load_block_generate()
	{
		//load block_generate
		TextAsset block_generate_txt = Resources.Load("table/block_generate") as TextAsset;
		ArrayList block_generate_tables = MiniJSON.jsonDecode(block_generate_txt.text) as ArrayList;
		for (int i = 0; i < block_generate_tables.Count; ++i)
		{//each block
			Hashtable block_generate = block_generate_tables[i] as Hashtable;
			short probability = short.Parse(block_generate["probability"].ToString());

			// Each row adds one block type, and the block's index is its row order.
			ref_block_generate.add_block_prob(probability);
		}
	}

	void load_item_generate()
	{
		//load item_generate
		TextAsset item_generate_txt = Resources.Load("table/item_generate") as TextAsset;
		ArrayList item_generate_tables = MiniJSON.jsonDecode(item_generate_txt.text) as ArrayList;
		for (int i = 0; i < item_generate_tables.Count; ++i)
		{//each item
			Hashtable item_generate = item_generate_tables[i] as Hashtable;
			int item_generate_lv = int.Parse(item_generate["lv"].ToString());
			short item_probability = short.Parse(item_generate["probability"].ToString());

			// Rows that share an lv value append to the same table, so row order within a level
			// fixes the item indices.
			if (ref_item_generate.ContainsKey(item_generate_lv) == false)
				ref_item_generate.Add(item_generate_lv, new RefItemGenerate());

			ref_item_generate[item_generate_lv].add_item_prob(item_probability);
		}
	}

	public void load_costume_info_list()
	{
		string json_string = string.Empty;

		//default costume info
		ref_costume_info_list.Clear();
		TextAsset costume_info_txt = Resources.Load("table/costume_info") as TextAsset;
		if (costume_info_txt != null)
		{
			json_string = costume_info_txt.text;
			ArrayList costume_info_tables = MiniJSON.jsonDecode(json_string) as ArrayList;
			for (int i = 0; i < costume_info_tables.Count; ++i)
			{
				RefCostumeInfo ref_costume_data = new RefCostumeInfo(costume_info_tables[i] as Hashtable);					
				ref_costume_info_list.Add(ref_costume_data.id, ref_costume_data);
			}
		}

		// State kept under the plain PlayerPrefs key is only imported while signed in; it is then
		// written under the DRADAFEN_Prefs key and the plain key deleted, so the import runs once.
		if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected == true &&
		    SA_Singleton<UM_GameServiceManager>.Instance.Player != null && 
		    PlayerPrefs.HasKey(key_costume_info) == true)
		{
			json_string = PlayerPrefs.GetString(key_costume_info);
			ArrayList personal_costume_info_tables = MiniJSON.jsonDecode(json_string) as ArrayList;
			if (personal_costume_info_tables != null)
			{
				for (int i = 0; i < personal_costume_info_tables.Count; ++i)
				{
					Hashtable personal_costume_info_table = personal_costume_info_tables[i] as Hashtable;
					RefCostumeInfo personal_ref_costume_data;
					// Saved rows whose id is not in the resource table are skipped. SetData with
					// retainData true copies only item_state.
					ref_costume_info_list.TryGetValue(personal_costume_info_table["id"].ToString(), out personal_ref_costume_data);
					if (personal_ref_costume_data != null)
					{
						personal_ref_costume_data.SetData(personal_costume_info_table, true);
					}
				}
			}

			update_costume_info_list();
			PlayerPrefs.DeleteKey(key_costume_info);
		}

		// A second check of the plain PlayerPrefs key follows; after the import above it is
		// already deleted, so normally the DRADAFEN_Prefs branch below applies.
		if (CSingleton<DRADAFEN_Prefs>.Instance.HasKey(CSingleton<DRADAFEN_Prefs>.Instance.GetRealKey(key_costume_info)) == true)
		{
			if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected == true &&
			    SA_Singleton<UM_GameServiceManager>.Instance.Player != null && 
			    PlayerPrefs.HasKey(key_costume_info) == true)
			{
				json_string = PlayerPrefs.GetString(key_costume_info);
				ArrayList personal_costume_info_tables = MiniJSON.jsonDecode(json_string) as ArrayList;
				if (personal_costume_info_tables != null)
				{
					for (int i = 0; i < personal_costume_info_tables.Count; ++i)
					{
						Hashtable personal_costume_info_table = personal_costume_info_tables[i] as Hashtable;
						RefCostumeInfo personal_ref_costume_data;
						ref_costume_info_list.TryGetValue(personal_costume_info_table["id"].ToString(), out personal_ref_costume_data);
						if (personal_ref_costume_data != null)
						{
							personal_ref_costume_data.SetData(personal_costume_info_table, true);
						}
					}
				}

				update_costume_info_list();
				PlayerPrefs.DeleteKey(key_costume_info);
			}
			else
			{
				// Normal path: the JSON stored under the DRADAFEN_Prefs key supplies each
				// costume's item_state.
				json_string = CSingleton<DRADAFEN_Prefs>.Instance.GetString(CSingleton<DRADAFEN_Prefs>.Instance.GetRealKey(key_costume_info));
				ArrayList personal_costume_info_tables = MiniJSON.jsonDecode(json_string) as ArrayList;
				if (personal_costume_info_tables != null)
				{
					for (int i = 0; i < personal_costume_info_tables.Count; ++i)
					{
						Hashtable personal_costume_info_table = personal_costume_info_tables[i] as Hashtable;
						RefCostumeInfo personal_ref_costume_data;
						ref_costume_info_list.TryGetValue(personal_costume_info_table["id"].ToString(), out personal_ref_costume_data);
						if (personal_ref_costume_data != null)
						{
							personal_ref_costume_data.SetData(personal_costume_info_table, true);
						}
					}
				}
			}
		}
	}

	public RefCostumeInfo get_costume_info(string costumeId)
	{
		// Returns the entry for costumeId, or null when the id is absent or the list is empty.
		int item_count = ref_costume_info_list.Count;
		for (int i = 0; i < item_count; ++i)
		{
			RefCostumeInfo item_info;
			ref_costume_info_list.TryGetValue(costumeId, out item_info);
			if(item_info != null)
			{
				return item_info;
			}
		}

		return null;
	}

	/* 
	 * update costume_info list from CGameReferences to PlayerPrefs
	 */
	public void update_costume_info_list()
	{
		// Serializes every costume with its current item_state and stores it under the
		// DRADAFEN_Prefs key, where load_costume_info_list reads it back.
		CSingleton<DRADAFEN_Prefs>.Instance.SetString(CSingleton<DRADAFEN_Prefs>.Instance.GetRealKey(key_costume_info), get_costume_info_list_json_string());
	}

	private string get_costume_info_list_json_string()
	{
		System.Text.StringBuilder json_string = new System.Text.StringBuilder(5000);
		json_string.Append("[");

		bool isFirstItem = true;
		Dictionary<string, RefCostumeInfo>.Enumerator enumerator = CSingleton<CGameReferences>.Instance.ref_costume_info_list.GetEnumerator();		
		while (enumerator.MoveNext())
		{
			if(isFirstItem == false)
			{
				// Puts a separator before every object except the first.
				json_string.Append(", ");
			}

			json_string.Append("{");
			RefCostumeInfo item_info = enumerator.Current.Value;
			if(item_info != null)
			{
				// The field names match those SetData reads, so the load path can parse this
				// output; on reload only item_state is taken from it.
				json_string.Append("\"id\": \"" + item_info.id.ToString() + "\",");
				json_string.Append("\"name\": \"" + item_info.name.ToString() + "\",");
				json_string.Append("\"desc\": \"" + item_info.desc.ToString() + "\",");
				json_string.Append("\"parts\": " + ((int)item_info.parts).ToString() + ",");
				json_string.Append("\"carrot_count\":" + item_info.carrot_count.ToString() + ",");
				json_string.Append("\"flower_count\": " + item_info.flower_count.ToString() + ",");
				json_string.Append("\"star_count\": " + item_info.star_count.ToString() + ",");
				json_string.Append("\"item_state\": " + ((int)item_info.item_state).ToString() + ",");
				json_string.Append("\"skill_type\": " + ((int)item_info.skill_type).ToString() + ",");
				json_string.Append("\"skill_value\": " + item_info.skill_value.ToString());
			}

			json_string.Append("}");

			isFirstItem = false;
		}	
		json_string.Append("]");

		return json_string.ToString();
	}

	public void init_costume_info()
	{
		//init! for test
		CSingleton<DRADAFEN_Prefs>.Instance.SetString(CSingleton<DRADAFEN_Prefs>.Instance.GetRealKey(key_costume_info), string.Empty);
		load_costume_info_list();
		update_costume_info_list();
	}

	public void update_total_skill_info()
	{
		CGameManager cGameManager = CSingletonMonobehaviour<CGameManager>.Instance;

		// The totals are reset before summing so that repeated calls do not accumulate.
		cGameManager.BonusScore = 0.0f;
		cGameManager.BonusMaterial = 0.0f;
		cGameManager.BonusMagnetTime = 0.0f;

		Dictionary<string, RefCostumeInfo>.Enumerator enumerator = CSingleton<CGameReferences>.Instance.ref_costume_info_list.GetEnumerator();
		while (enumerator.MoveNext())
		{
			RefCostumeInfo item_info = enumerator.Current.Value;
			// Any state other than DONT_PURCHASE counts, so an owned costume adds its bonus
			// whether or not it is equipped.
			if (item_info != null && item_info.item_state != COSTUME_ITEM_STATE.DONT_PURCHASE)
			{
				switch (item_info.skill_type)
				{
				case COSTUME_SKILL_TYPE.ADD_SCORE:
					// skill_value is a percentage: two owned ADD_SCORE costumes with values 10 and
					// 5 give a BonusScore of 0.15.
					cGameManager.BonusScore += item_info.skill_value * 0.01;
					break;

				case COSTUME_SKILL_TYPE.ADD_MATERIALS:
					cGameManager.BonusMaterial += item_info.skill_value * 0.01;
					break;

				case COSTUME_SKILL_TYPE.ADD_MAGNET_TIME:
					cGameManager.BonusMagnetTime += item_info.skill_value * 0.01;
					break;
				}
			}
		}

		// should update skill info within shop_ui(It's kind of shortcut)
		CUIManager.get_uimanager().get_object(UISTATE.SHOP).GetComponent<CUIShop>().update_skill_info_ui();
	}
}

public class RefLevel
{
	public int level { get; private set; }
	public int goal { get; private set; }
	public float speed_ratio { get; private set; }
	public short fake_block_prob { get; private set; }	

	/// <summary>
	/// Draws get_random(1, 101) and returns true when the draw is no greater than fake_block_prob,
	/// so a larger value spawns fake blocks more often.
	/// </summary>
	public bool is_random_spawn_fake_block()
	{
		short prob = (short) CGameUtility.get_random(1, 101);
		if(prob <= fake_block_prob)
		{
			return true;
		}
		return false;
	}

	public RefLevel(Hashtable tables)
	{
		level = int.Parse(tables["lv"].ToString());
		goal = int.Parse(tables["goal"].ToString());
		speed_ratio = float.Parse(tables["speed_ratio"].ToString());
		fake_block_prob = short.Parse(tables["fake_block_gen"].ToString());
	}
}

public class RefItemGenerate
{
	/// <summary>
	/// Holds running totals of the weights: adding 30, 50 and 20 stores 30, 80 and 100, and sum
	/// holds the last total, 100.
	/// </summary>
	private List<short> probability;
	private int sum;

	public RefItemGenerate() 
	{
		probability = new List<short>();
		sum = 0;
	}

	public void add_item_prob(short prob)
	{
		if (probability.Count <= 0)
		{
			probability.Add(prob);
			return;
		}

		//arrange probability list
		short prev_prob = probability[probability.Count - 1];
		// The totals are cast to short, so a table's weights must add up to at most 32767.
		short curr_prob = (short)(prob + prev_prob);
		probability.Add(curr_prob);
		// sum is set only from the second weight onward; with a single weight it stays 0.
		sum = curr_prob;
	}

	public int get_random_item_number()
	{
		// The first running total not below the draw wins: with 30, 80 and 100, a draw of 45
		// returns index 1 and a draw of 30 returns index 0.
		short prob = (short) CGameUtility.get_random(0, sum + 1);
		for (int i = 0; i < probability.Count; ++i)
		{
			if (prob <= probability[i])
			{
				return i;
			}
		}

		Debug.LogError("Cannot find item index!  prob : " + prob);
		return 0;
	}
}

public class RefBlockGenerate
{
	/// <summary>
	/// Uses the same running-total scheme as RefItemGenerate; get_random_block returns the row
	/// index of the chosen block.
	/// </summary>
	private List<short> probability;
	private int sum;

	public RefBlockGenerate() 
	{
		probability = new List<short>();
		sum = 0;
	}

	public void add_block_prob(short prob)
	{
		if (probability.Count <= 0)
		{
			probability.Add(prob);
			return;
		}

		//arrange probability list
		short prev_prob = probability[probability.Count - 1];
		short curr_prob = (short) (prob + prev_prob);
		probability.Add(curr_prob);

		sum = curr_prob;
	}

	public int get_random_block()
	{
		short prob = (short) CGameUtility.get_random(0, sum + 1);
		for (int i = 0; i < probability.Count; ++i)
		{
			if (prob <= probability[i])
			{
				return i;
			}
		}

		Debug.LogError("Cannot find block index!  prob : " + prob);
		return 0;
	}
}

/// <summary>
/// One costume's definition from the resource table plus its ownership state, which the shop
/// changes through SetItemState.
/// </summary>
public class RefCostumeInfo {

	private const string PLAYER_COSTUME = "player_costume_";

	public string id { get; private set; }
	public string name { get; private set; }
	public string desc { get; private set; }
	public COSTUME_PARTS_TYPE parts { get; private set; }
	public int carrot_count { get; private set; }
	public int flower_count { get; private set; }
	public int star_count { get; private set; }
	public COSTUME_ITEM_STATE item_state { get; private set; }
	public COSTUME_SKILL_TYPE skill_type { get; private set; }
	public float skill_value { get; private set; }

	public RefCostumeInfo(Hashtable tables) {
		SetData(tables, false);
	}

	/// <summary>
	/// With retainData false every field is set from the row. With true the definition fields are
	/// kept and only item_state is updated, which is how saved state is overlaid.
	/// </summary>
	public void SetData(Hashtable tables, bool retainData) {
		if(retainData == false) {
			id = tables["id"].ToString();
			name = tables["name"].ToString();
			desc = tables["desc"].ToString();
			parts = (COSTUME_PARTS_TYPE) (int.Parse(tables["parts"].ToString()));
			carrot_count = int.Parse(tables["carrot_count"].ToString());
			flower_count = int.Parse(tables["flower_count"].ToString());
			star_count = int.Parse(tables["star_count"].ToString());
			skill_type = (COSTUME_SKILL_TYPE) (int.Parse(tables["skill_type"].ToString()));
			skill_value = float.Parse(tables["skill_value"].ToString());
		}
		item_state = (COSTUME_ITEM_STATE) int.Parse(tables["item_state"].ToString());
	}

	public void SetItemState(COSTUME_ITEM_STATE state) {
		this.item_state = state;

		switch(state) {
		case COSTUME_ITEM_STATE.DONT_PURCHASE:
			break;
		// A purchase subtracts each material cost from the game manager's counts, refreshes the
		// three counters on the score UI, saves user data and advances the costume achievement.
		case COSTUME_ITEM_STATE.PURCHASE:
			// Elimination materials
			CSingletonMonobehaviour<CGameManager>.Instance.CurrentCarrot -= this.carrot_count;
			CSingletonMonobehaviour<CGameManager>.Instance.score_ui.update_carrot(CSingletonMonobehaviour<CGameManager>.Instance.CurrentCarrot);
			CSingletonMonobehaviour<CGameManager>.Instance.CurrentFlower -= this.flower_count;
			CSingletonMonobehaviour<CGameManager>.Instance.score_ui.update_flower(CSingletonMonobehaviour<CGameManager>.Instance.CurrentFlower);
			CSingletonMonobehaviour<CGameManager>.Instance.CurrentStar -= this.star_count;
			CSingletonMonobehaviour<CGameManager>.Instance.score_ui.update_star(CSingletonMonobehaviour<CGameManager>.Instance.CurrentStar);
			CSingletonMonobehaviour<CGameManager>.Instance.UpdateUserData();
			CSingletonMonobehaviour<CAchievementManager>.Instance.increase_obtain_costume();
			break;
		case COSTUME_ITEM_STATE.EQUIP:
			// The same part of the equipment was to placed at purcase state
			Dictionary<string, RefCostumeInfo>.Enumerator enumerator = CSingleton<CGameReferences>.Instance.ref_costume_info_list.GetEnumerator();		
			while (enumerator.MoveNext())
			{
				RefCostumeInfo item_info = enumerator.Current.Value;
				// Other equipped costumes on the same part drop back to PURCHASE by direct
				// assignment, so no materials are charged again.
				if(item_info != null && item_info.item_state == COSTUME_ITEM_STATE.EQUIP && item_info.id != id && item_info.parts == parts) {
					item_info.item_state = COSTUME_ITEM_STATE.PURCHASE;
				}
			}
			break;
		}
		// Every state change, including DONT_PURCHASE, rewrites the stored costume list.
		CSingleton<CGameReferences>.Instance.update_costume_info_list();
	}

	public bool IsAvailablePurchase() {
		// A costume can be bought only when all three material counts cover its cost and it is not
		// yet owned.
		if(
		   	CSingletonMonobehaviour<CGameManager>.Instance.CurrentCarrot >= this.carrot_count &&
			CSingletonMonobehaviour<CGameManager>.Instance.CurrentFlower >= this.flower_count &&
			CSingletonMonobehaviour<CGameManager>.Instance.CurrentStar >= this.star_count &&
			this.item_state == COSTUME_ITEM_STATE.DONT_PURCHASE) {

			return true;
		}
		return false;
	}
}

/*
 * Holds one player's save data: carrot, flower and star counts, best score, owned character ids
 * and setting flags. It converts this data to and from a versioned JSON object built with
 * MiniJSON. ToString writes version 1 with every persisted field, and ToBytes and
 * update_from_bytes carry that text as bytes. update_from_json_string reads the version and hands
 * the table to load_version_1, the only layout it accepts.
 */
using UnityEngine;
using System.Collections;

using XUtil;

//-------------------------------------------------------------------------
public class CUser
{
    /// <summary>
    /// These strings are the JSON field names; renaming one stops earlier saved data from loading
    /// that field.
    /// </summary>
    private readonly string key_version = "version";
    private readonly string key_carrot = "carrot";
    private readonly string key_flower = "flower";
	private readonly string key_star = "star";
    private readonly string key_best_score = "best_score";
    private readonly string key_character_count = "character_count";
    private readonly string key_char = "char";
	private readonly string key_ad = "removed_ad";
	private readonly string key_shadow = "shadow";
	private readonly string key_sound = "sound";
	private readonly string key_playcount = "playcount";
	private readonly string key_interstitial = "interstitial_count";
	private readonly string key_language = "language";

    //-------------------------------------------------------------------------
    public CUser()
    {
        init_data();
    }

    //-------------------------------------------------------------------------
    public int carrot { get; private set; }
    public int flower { get; private set; }
    public int star { get; private set; }
    public int best_score { get; private set; }
	/// <summary>
	/// Neither ToString nor load_version_1 touches this, so it is kept only in memory.
	/// </summary>
	public int world_best_score { get; set; }
    public System.Collections.Generic.List<int> characters { get; private set; }
    
    public int ad_removed_flag { get; private set; }
	public int shadow_flag { get; private set; }
	public int sound_flag { get; private set; }
	public int playcount { get; private set; }
	/// <summary>
	/// Not written by ToString or read back, so it starts at 0 in each new CUser.
	/// </summary>
	public int interstitial_count { get; set; }
	public int language { get; set; }

    //-------------------------------------------------------------------------
    public void init_data()
    {
        // Defaults used by the constructor: shadow and sound start on (1), everything else is 0,
        // and there are no characters.
        carrot = 0;
        flower = 0;
        star = 0;
        best_score = 0;
        world_best_score = 0;
		
        characters = new System.Collections.Generic.List<int>();
        
        ad_removed_flag = 0;
		shadow_flag = 1;
		sound_flag = 1;
		playcount = 0;
		interstitial_count = 0;
		language = 0;
    }

    //-------------------------------------------------------------------------
    public void update_carrot(int carrot)
    {
        this.carrot = carrot;
    }

    //-------------------------------------------------------------------------
    public void update_flower(int flower)
    {
        this.flower = flower;
    }

    //-------------------------------------------------------------------------
    public void update_star(int star)
    {
        this.star = star;
    }

    //-------------------------------------------------------------------------
    public void update_best_score(int score_to_update)
    {
        this.best_score = score_to_update;
    }

    //-------------------------------------------------------------------------
    public void set_ad_flag( bool is_removed )
    {
		// Flags are kept as 1 or 0 ints so they serialize as plain numbers; is_ad_removed treats
		// only exactly 1 as removed.
		if( is_removed )
		{
			ad_removed_flag = 1;
		}
		else
		{
			ad_removed_flag = 0;
		}
    }
    
	//-------------------------------------------------------------------------
	public void set_language( GAME_LANGUAGE lang )
	{
		language = (int)lang;
	}

    //-------------------------------------------------------------------------
    public bool is_ad_removed()
    {
        return this.ad_removed_flag == 1 ? true : false;
    }

	//-------------------------------------------------------------------------
	public void set_shadow_on_off( bool flag )
	{
		shadow_flag = flag == true ? 1 : 0;
	}

	//-------------------------------------------------------------------------
	public void set_sound_on_off( bool flag )
	{
		sound_flag = flag == true ? 1 : 0;
	}
	
	//-------------------------------------------------------------------------
	public bool is_sound_on()
	{
		return sound_flag == 1 ? true : false;
	}

	//-------------------------------------------------------------------------
	public void increase_playcount()
	{
		// Stops at int.MaxValue instead of wrapping to a negative count.
		if( playcount < int.MaxValue )
		{
			playcount += 1;
		}
	}

    //-------------------------------------------------------------------------
    public override string ToString()
    {
        Hashtable table = new Hashtable();
        table.Add(key_version, 1);
        table.Add(key_carrot, this.carrot);
        table.Add(key_flower, this.flower);
		table.Add(key_star, this.star);
        table.Add(key_best_score, this.best_score);
        table.Add(key_character_count, this.characters.Count);
        
        // Characters are flattened into numbered keys after the count: ids [5, 9] become
        // character_count 2, char_000 5 and char_001 9. D3 pads to three digits, so index 1000
        // becomes char_1000.
        for (int i=0; i<this.characters.Count; ++i)
        {
			table.Add(string.Format("{0}_{1:D3}", key_char, i), this.characters[i]);
        }
        
        table.Add(key_ad, this.ad_removed_flag);
		table.Add(key_shadow, this.shadow_flag);
		table.Add(key_sound, this.sound_flag);
		table.Add(key_playcount, this.playcount);
		table.Add(key_language, this.language);
        
        string json = MiniJSON.jsonEncode(table);
        
        return json;
    }

    //-------------------------------------------------------------------------
    public byte[] ToBytes()
    {
        // ToBytes and FromBytes both use Encoding.Default, the platform's default encoding, so a
        // round trip needs both sides to share it.
        return System.Text.Encoding.Default.GetBytes( this.ToString() );
    }
    
    //-------------------------------------------------------------------------
    public static string FromBytes( byte[] b )
    {
        // Static, so bytes can be turned back into text without a CUser instance;
        // update_from_bytes uses it before parsing.
        return System.Text.Encoding.Default.GetString(b);
    }

    //-------------------------------------------------------------------------
    public void update_from_bytes(byte[] cloud_data)
    {
        string json = CUser.FromBytes(cloud_data);
        this.update_from_json_string(json);
    }

    //-------------------------------------------------------------------------
    public void update_from_json_string(string json_data)
    {
        Hashtable table = (Hashtable)MiniJSON.jsonDecode(json_data);
        
        // Read through ToString and int.Parse so any integral value the decoder returned is
        // accepted; a missing version key throws here instead of loading.
        int version = int.Parse(table[key_version].ToString());
        
        switch (version)
        {
        case 1:
            this.load_version_1(table);
            break;
        default:
            // Unknown versions only log an error, leaving every field as it was.
            Debug.LogError(string.Format("Invalid version number! {0}", version));
            break;
        }
    }

    //-------------------------------------------------------------------------
    private void load_version_1(Hashtable data)
    {
        // Each field is optional: a missing key leaves the current value, so partial data merges
        // over what is already loaded.
        if (data[this.key_carrot] != null)
        {
            this.update_carrot(int.Parse(data[this.key_carrot].ToString()));
        }
        
        if (data[this.key_flower] != null)
        {
            this.update_flower(int.Parse(data[this.key_flower].ToString()));
        }
        
        if (data[this.key_star] != null)
        {
            this.update_star(int.Parse(data[this.key_star].ToString()));
        }
        
        if (data[this.key_best_score] != null)
        {
            this.update_best_score(int.Parse(data[this.key_best_score].ToString()));
        }
        
        int num_char = 0;
        if (data[this.key_character_count] != null)
        {
            num_char = int.Parse(data[this.key_character_count].ToString());
        }
        
		// Cleared even when the count key is absent, so loading always replaces the owned list.
		// Missing numbered keys are skipped, so the list can end up shorter than the count.
		characters.Clear();
		
        for (int char_idx=0; char_idx<num_char; ++char_idx)
        {
			string key = string.Format("{0}_{1:D3}", key_char, char_idx);
            
            if (data[key] != null)
            {
                int cid = int.Parse(data[key].ToString());
                characters.Add(cid);
            }
        }
        
        if (data[this.key_ad] != null)
        {
            // Loaded as stored, not clamped to 0 or 1; a stored 2 leaves is_ad_removed false.
            this.ad_removed_flag = int.Parse(data[this.key_ad].ToString());
        }
        
        if (data[this.key_shadow] != null)
        {
            this.shadow_flag = int.Parse(data[this.key_shadow].ToString());
        }
        
        if (data[this.key_sound] != null)
        {
            this.sound_flag = int.Parse(data[this.key_sound].ToString());
        }
		
		if (data[this.key_playcount] != null)
		{
			this.playcount = int.Parse(data[this.key_playcount].ToString());
		}
		
		if (data[this.key_language] != null)
		{
			this.language = int.Parse(data[this.key_language].ToString());
		}
    }
}

/*
 * Runs one game session: it sets up the managers, sounds, daily rewards and UI at startup, applies
 * level data to the block generator and player, and drives the cycle of tap-to-play, playing, game
 * over, then continue or restart. Score and the carrot, flower and star counts are held
 * XOR-encoded and come in two sets. The Current values are the player's running totals, and the
 * Ingame values count a single run. UpdateIngameInfo combines the two with the bonus multipliers
 * and then saves through the user and save-file singletons. add_score moves the level index
 * forward using the score goals in the shared level references. Awake must run before Start,
 * because Start reads reference data loaded in Awake and assigns score_ui, which the pickup, score
 * and restart paths use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Scene-wide singleton that other components reach through
/// CSingletonMonobehaviour&lt;CGameManager&gt;.Instance, as play_continue and OnApplicationPause do
/// for themselves.
/// </summary>
public class CGameManager : CSingletonMonobehaviour<CGameManager>
{
    /// <summary>
    /// Amounts swapped in for carrot, flower and star while the debug infinite-materials toggle is
    /// on.
    /// </summary>
    public int debug_carrot = 99999;
    public int debug_flower = 99999;
    public int debug_star = 99999;

    /// <summary>
    /// Every encoded counter is stored as value ^ KEY_XOR, and its getter XORs again to recover the
    /// value, because XOR with the same key twice returns the original.
    /// </summary>
    private const int KEY_XOR = 19088743;
	private float playing_start_time;
	
	[SerializeField]
	private CBlockGenerator block_generator;
	
	[SerializeField]
	public CPlayerMovement player_movement;
	public CPlayerCostume player_costume;
	public CPlayerItem player_item;
	public GameObject UI2D_Anchor_Center;

    /// <summary>
    /// Hold the real material totals while infinite materials are active, so that switching it off
    /// can restore them. Unlike the counters, they are plain ints.
    /// </summary>
    private int prev_carrot;
    private int prev_flower;
    private int prev_star;

	/// <summary>
	/// Raw fields start at zero, so the properties only read back real values after something
	/// assigns through them. Start, restart and on_sync_userdata do this.
	/// </summary>
	private int current_score;
	private int current_carrot;
	private int current_flower;
	private int current_star;

	[Header("[DEBUG MODE]")] 
	public bool QA_Version;	
	/// <summary>
	/// Index into CGameReferences.ref_levels. set_leveldata and get_nextlevel_goal_count index with
	/// it directly, so it must stay within that list.
	/// </summary>
	private int current_level_index;

	// =======================================================

	private CCameraShake camera_shake;
	private CPlayingContinueManager continue_manager;
	
	private GameObject main_cam_object;
	/// <summary>
	/// Its default value is byte 0, which is GAMEOVER. So is_gameover() reports true, and the pause
	/// handler does nothing, until play_now sets PLAYING.
	/// </summary>
	private GAMEOVER_STATE gameover_state;

	// ========================================================
	public int CurrentScore
	{
		// Example: setting 5 stores 5 ^ KEY_XOR. The getter applies ^ KEY_XOR again and returns 5.
		// The setter is private, so outside code can only change the score through add_score.
		get { return  current_score ^ KEY_XOR; }
		private set { current_score = value ^ KEY_XOR;}
	}
	public int CurrentCarrot
    {
        get { return current_carrot ^ KEY_XOR; }
        set { current_carrot = value ^ KEY_XOR; }
    }
    public int CurrentFlower
	{
        get { return current_flower ^ KEY_XOR; }
		set { current_flower = value ^ KEY_XOR; }
	}
	public int CurrentStar
	{
        get { return current_star ^ KEY_XOR; }
		set { current_star = value ^ KEY_XOR; }
	}
    /// <summary>
    /// Multipliers applied to a run's counts in UpdateIngameInfo. A value of 0.1 adds 10% of that
    /// count on top.
    /// </summary>
    private double bonus_score;
    private double bonus_material;
    private double bonus_magnet_time;
    public double BonusScore
    {
        get { return bonus_score; }
        set { bonus_score = value; }
    }
    public double BonusMaterial
    {
        get { return bonus_material; }
        set { bonus_material = value; }
    }
    public double BonusMagnetTime
    {
        get { return bonus_magnet_time; }
        set { bonus_magnet_time = value; }
    }

	/// <summary>
	/// Counts collected during the current run only. restart zeroes them, and UpdateIngameInfo
	/// reads them to work out the bonus.
	/// </summary>
	private int ingame_score;
	private int ingame_carrot;
	private int ingame_flower;
	public int IngameScore
	{
        get { return ingame_score ^ KEY_XOR; }
		set { ingame_score = value ^ KEY_XOR;}
	}
	public int IngameCarrot
	{
        get { return ingame_carrot ^ KEY_XOR; }
		set { ingame_carrot = value ^ KEY_XOR;}
	}
	public int IngameFlower
    {
        get { return ingame_flower ^ KEY_XOR; }
        set { ingame_flower = value ^ KEY_XOR; }
    }

	public CCaptureManager capture_manager {get;private set;}

	/// <summary>
	/// Unity calls this before Start. It initialises the singletons in dependency order so that
	/// Start can rely on loaded references and an attached CUIManager.
	/// </summary>
	void Awake()
	{
        /// 플레이어가 갖는 버프정보를 초기화한다.
        BonusMagnetTime = 0;
        BonusMaterial = 0;
        BonusScore = 0;

        // Reapplies the current screen size with fullscreen set to false, which forces windowed
        // mode.
        Screen.SetResolution(Screen.width, Screen.height, false);

		test_auto_move = false;
		test_ignore_collision_flag = false;

		// Finds the camera that zoomin and zoom_out move. It is looked up by name under
		// "camera_root", so renaming either object in the scene breaks camera moves.
		main_cam_object = CGameUtility.find_in(GameObject.Find("camera_root"), "main_cam");

		CSingletonMonobehaviour<CMapManager>.Instance.initialize();

		capture_manager = GameObject.Find("CaptureManager").GetComponent<CCaptureManager>();
		CSingletonMonobehaviour<CEffectManager>.Instance.initialize();

		light_shadow = GameObject.Find("goat_light");
        CSingletonMonobehaviour<CAdManager>.Instance.initialize();
        CSingletonMonobehaviour<CAdManager>.Instance.load_interstitial();
		
		// CUIManager is attached at runtime to this same GameObject. Start later calls its
		// initialize and enter_mainmenu.
		gameObject.AddComponent<CUIManager>();
		camera_shake = gameObject.GetComponent<CCameraShake>();
		continue_manager = new CPlayingContinueManager();

		CSingleton<CGameReferences>.Instance.load_all();
        load_sounds();

        //DailyReward 세팅
        setting_daily_reward();
	}

    /// <summary>
    /// Rebuilds the seven-day reward list from scratch. The Clear call stops entries from piling up
    /// if this runs again. Every entry routes to DailyReward, which picks the grant by index, not
    /// from reward_amount.
    /// </summary>
    private void setting_daily_reward()
    {
        //UI적용
        DRADAFEN_DailyRewardManager.Instance.RewardInfoList.Clear();
        DailyRewardInfo data = new DailyRewardInfo();
        data.reward_name = "1일차";
        data.reward_amount = 5;
        data.reward_sprite_name = "icon_star";
        data.reward_action = DailyReward;
        DRADAFEN_DailyRewardManager.Instance.RewardInfoList.Add(data);
        
        DailyRewardInfo data1 = new DailyRewardInfo();
        data1.reward_name = "2일차";
        data1.reward_amount = 10;
        data1.reward_sprite_name = "icon_carrot";
        data1.reward_action = DailyReward;
        DRADAFEN_DailyRewardManager.Instance.RewardInfoList.Add(data1);

        DailyRewardInfo data2 = new DailyRewardInfo();
        data2.reward_name = "3일차";
        data2.reward_amount = 10;
        data2.reward_sprite_name = "icon_flower";
        data2.reward_action = DailyReward;
        DRADAFEN_DailyRewardManager.Instance.RewardInfoList.Add(data2);

        DailyRewardInfo data3 = new DailyRewardInfo();
        data3.reward_name = "4일차";
        data3.reward_amount = 5;
        data3.reward_sprite_name = "icon_star";
        data3.reward_action = DailyReward;
        DRADAFEN_DailyRewardManager.Instance.RewardInfoList.Add(data3);

        DailyRewardInfo data4 = new DailyRewardInfo();
        data4.reward_name = "5일차";
        data4.reward_amount = 20;
        data4.reward_sprite_name = "icon_carrot";
        data4.reward_action = DailyReward;
        DRADAFEN_DailyRewardManager.Instance.RewardInfoList.Add(data4);

        DailyRewardInfo data5 = new DailyRewardInfo();
        data5.reward_name = "6일차";
        data5.reward_amount = 20;
        data5.reward_sprite_name = "icon_flower";
        data5.reward_action = DailyReward;
        DRADAFEN_DailyRewardManager.Instance.RewardInfoList.Add(data5);

        DailyRewardInfo data6 = new DailyRewardInfo();
        data6.reward_name = "7일차";
        data6.reward_amount = 10;
        data6.reward_sprite_name = "icon_star";
        data6.reward_action = DailyReward;
        DRADAFEN_DailyRewardManager.Instance.RewardInfoList.Add(data6);

    }

    /// <summary>
    /// Grants the reward for the claimed day and then persists it.
    /// </summary>
    void DailyReward(ReceiveReward receive_reward)
    {
        // reward_number is the zero-based day, and each case repeats the amount and material shown
        // in setting_daily_reward. For example, day 5 (index 4) adds 20 carrots. Any other number
        // grants nothing but still saves.
        switch (receive_reward.reward_number)
        {
            case 0:
                this.CurrentStar += 5;
                break;
            case 1:
                this.CurrentCarrot += 10;
                break;
            case 2:
                this.CurrentFlower += 10;
                break;
            case 3:
                this.CurrentStar += 5;
                break;
            case 4:
                this.CurrentCarrot += 20;
                break;
            case 5:
                this.CurrentFlower += 20;
                break;
            case 6:
                this.CurrentStar += 10;
                break;
        }
        // Writes the new totals to the user record and save file straight away, so a claimed
        // reward survives if the app closes.
        this.UpdateUserData();
        
    }

	void Start ()
	{


		// The reference data was loaded in Awake, so the default speed is ready here. The
		// generator and the player get the same value so they move in step.
		float default_speed = CSingleton<CGameReferences>.Instance.default_speed;
		block_generator.initialize(default_speed);
		player_movement.initialize(default_speed);
		
		set_leveldata(0);
		generate_all_blocks();

		// First writes through the encoded setters. Until now the raw zero fields would decode to
		// KEY_XOR itself.
		this.CurrentScore = 0;
		this.CurrentCarrot = 0;
		this.CurrentFlower = 0;
		this.CurrentStar = 0;
		
		
		CUIManager.get_uimanager().initialize();
		CUIManager.get_uimanager().enter_mainmenu();
		// Cached for the pickup, score and restart paths. Those throw if they run before Start has
		// assigned it.
		score_ui = CUIManager.get_uimanager().get_object(UISTATE.TOP_TITLE).GetComponent<CTopInfoUI>();
	}

	/// <summary>
	/// Registers every clip under its SOUND_ID. Only the BGM, jump and magnet entries pass true in
	/// the last argument.
	/// </summary>
	void load_sounds()
	{
		CSingletonMonobehaviour<CSoundManager>.Instance.load_sound("sound/bgm/BGM_GAMEPLAY", CSoundManager.SOUND_ID.MAIN_BGM, CSoundManager.SOUND_TYPE.BGM, true);
		CSingletonMonobehaviour<CSoundManager>.Instance.load_sound("sound/fx/FX_GOAT_JUMP", CSoundManager.SOUND_ID.JUMP, CSoundManager.SOUND_TYPE.FX, true);
		CSingletonMonobehaviour<CSoundManager>.Instance.load_sound("sound/fx/FX_GOAT_TURN", CSoundManager.SOUND_ID.TURN, CSoundManager.SOUND_TYPE.FX, false);
		CSingletonMonobehaviour<CSoundManager>.Instance.load_sound("sound/fx/FX_OBJECT_GET", CSoundManager.SOUND_ID.ITEM_GET, CSoundManager.SOUND_TYPE.FX, false);
		CSingletonMonobehaviour<CSoundManager>.Instance.load_sound("sound/fx/FX_BRANCH", CSoundManager.SOUND_ID.BRANCH, CSoundManager.SOUND_TYPE.FX, false);
		CSingletonMonobehaviour<CSoundManager>.Instance.load_sound("sound/fx/FX_CRASH", CSoundManager.SOUND_ID.CRASH, CSoundManager.SOUND_TYPE.FX, false);
		CSingletonMonobehaviour<CSoundManager>.Instance.load_sound("sound/fx/FX_ANIMAL_DIE", CSoundManager.SOUND_ID.DIE, CSoundManager.SOUND_TYPE.FX, false);
		CSingletonMonobehaviour<CSoundManager>.Instance.load_sound("sound/fx/FX_GAME_OVER", CSoundManager.SOUND_ID.GAME_OVER, CSoundManager.SOUND_TYPE.FX, false);
		CSingletonMonobehaviour<CSoundManager>.Instance.load_sound("sound/fx/FX_UI_NEWRECORD_01", CSoundManager.SOUND_ID.NEW_RECORD, CSoundManager.SOUND_TYPE.FX, false);
		CSingletonMonobehaviour<CSoundManager>.Instance.load_sound("sound/fx/FX_MAGNETIC", CSoundManager.SOUND_ID.ITEM_MAGNETIC, CSoundManager.SOUND_TYPE.FX, true);
		CSingletonMonobehaviour<CSoundManager>.Instance.load_sound("sound/fx/FX_UI_BUTTON", CSoundManager.SOUND_ID.BUTTON, CSoundManager.SOUND_TYPE.FX, false);
	}



	
/// <summary>
/// Marks the state first so that is_gameover and SoundCheck react at once. StopAllCoroutines
/// cancels any earlier game-over sequence before a new one starts.
/// </summary>
public void gameover(GAMEOVER_REASON gameover_reason)
	{
		gameover_state = GAMEOVER_STATE.GAMEOVER;
		StopAllCoroutines();
		StartCoroutine(run_gameover_action(gameover_reason));
	}
	
	/// <summary>
	/// Timed game-over sequence. The camera zooms onto the player, the world and the player fall,
	/// the impact sounds play, and after about 2.55 seconds in total the continue or game-over UI
	/// appears.
	/// </summary>
	IEnumerator run_gameover_action(GAMEOVER_REASON gameover_reason)
	{

		zoomin();
		
		// change bgm volume
		CSoundUtility.set_bgm_volume(0.5f);
		
		// GAME_OVER is scheduled 0.8 s later, while DIE plays at once, so the two clips overlap in
		// a fixed order.
		CSoundUtility.play_delayed(CSoundManager.SOUND_ID.GAME_OVER, 0.8f);
		CSoundUtility.play(CSoundManager.SOUND_ID.DIE);
		
		block_generator.pause();
		player_movement.pause();
		block_generator.falling_all_blocks();
		player_movement.fall();
		CSingletonMonobehaviour<CEffectManager>.Instance.show_falling_effect(player_movement.get_direction(), player_movement.transform.position);

		// The waits of 1.8 s, 0.25 s and 0.5 s line the branch and crash sounds up with the
		// falling animation.
		yield return new WaitForSeconds(1.8f);
		CSoundUtility.play(CSoundManager.SOUND_ID.BRANCH);
		yield return new WaitForSeconds(0.25f);
		CSoundUtility.play(CSoundManager.SOUND_ID.CRASH);
		yield return new WaitForSeconds(0.5f);


		// Item info is cleared only after the fall finishes, and before the UI is shown.
		player_item.init_item_info();
		
		// restore bgm volume
		CSoundUtility.set_bgm_volume(1.0f);
		
		// The BGM volume comes back to 1.0 before the UI shows, even if sound is off. update_sound
		// sets the volume back to match the user's choice when restart runs.
		show_gameover_ui();


	}
	

	// ================================

	public void UpdateUserData()
	{
		// Best score only ever goes up. The material totals are always copied, and then the whole
		// user record is serialised with ToString and saved.
		if (CSingleton<CUserManager>.Instance.owner.best_score < CurrentScore )
		{
			CSingleton<CUserManager>.Instance.owner.update_best_score(CurrentScore);
        }

		CSingleton<CUserManager>.Instance.owner.update_carrot(CurrentCarrot);
		CSingleton<CUserManager>.Instance.owner.update_flower(CurrentFlower);
		CSingleton<CUserManager>.Instance.owner.update_star(CurrentStar);

		CSingleton<CSaveFileManager>.Instance.save(CSingleton<CUserManager>.Instance.owner.ToString());
	}
	
	void zoomin() 
	{
		player_costume.SetScarf(false);
		// Puts the camera 1.4 up and 2 back from the player's position. An orthographic size of
		// 0.7, against 5 when zoomed out, gives a tight close-up.
		main_cam_object.transform.localPosition = ( player_movement.transform.position + new Vector3(0f, 1.4f, -2f) );
		Camera.main.orthographicSize = 0.7f;
	}
	
	void zoom_out() 
	{
		// Fixed overview position and size used for the tap-to-play screen.
		main_cam_object.transform.localPosition = new Vector3(0, 8, -15);
		Camera.main.orthographicSize = 5f;
	}

	public void show_gameover_ui()
	{
        zoomin();

		// The continue manager decides whether another continue is allowed. When it is not, the
		// count is reset so the next game starts with a fresh allowance.
		if(continue_manager.can_continue())
		{
			CUIManager.get_uimanager().set_visible(UISTATE.POPUP_CONTINUE, true);
		}
		else
		{
			continue_manager.reset_continue_count();
			CContinueUI.show_gameover_ui();
		}
	}

	public void UpdateIngameInfo()
	{
        // Casting to int truncates toward zero. Example: IngameScore 150 with BonusScore 0.1 gives
        // 15, and IngameCarrot 7 with BonusMaterial 0.2 gives 1.4, which becomes 1.
        int extraScore = (int)((double)IngameScore * BonusScore);
        int extraCarrot = (int)((double)IngameCarrot * BonusMaterial);
        int extraFlower = (int)((double)IngameFlower * BonusMaterial);

		// The score is replaced by run score plus bonus. The carrot and flower totals already hold
		// this run's pickups from on_obtain_item, so only the extra is added.
		CurrentScore = IngameScore + extraScore;
		CurrentCarrot = CurrentCarrot + extraCarrot;
		CurrentFlower = CurrentFlower + extraFlower;
        // Posts the boosted score to the leaderboard, then saves it as a possible new best.
        CSingletonMonobehaviour<CUnityGooglePlayManager>.Instance.post_score_to_main_leaderboard(CurrentScore);
		UpdateUserData();
	}

	// ======================================
	public void generate_initial_blocks_when_restart()
	{
		// Goes back to level 0 before regenerating, so the new blocks use the first level's
		// settings.
		current_level_index = 0;
		set_leveldata(current_level_index);
		generate_all_blocks();
	}

	public void generate_all_blocks()
	{
		// Clears the old blocks first, so blocks are not stacked on the previous layout.
		block_generator.destroy_all();
    	block_generator.generate_initial_blocks();
	}

	/// <summary>
	/// Resets a run back to the tap-to-play screen. The score and the per-run counts go back to
	/// zero. Carrot, flower and star totals carry over, because they are the player's holdings.
	/// </summary>
	public void restart()
	{
		// reset
		current_level_index = 0;
        // The score goes back to zero, and so does every Ingame count. From here on the encoded
        // fields hold real values.
        CurrentScore = 0;
        IngameCarrot = 0;
        IngameFlower = 0;
        IngameScore = 0;
		set_leveldata(current_level_index);
		
		// Cancels any running game-over coroutine so it can't show its UI over the new run.
		StopAllCoroutines();
		show_tap_to_play_ui(false);
		reset_game_scene();

        CSingletonMonobehaviour<CAdManager>.Instance.hide_ad_banner();
        
		CSingletonMonobehaviour<CSoundManager>.Instance.stop_all();
		// Only the materials are refreshed here. show_score_ui writes the score when play_now
		// starts.
		score_ui.update_carrot(CurrentCarrot);
		score_ui.update_flower(CurrentFlower);
		score_ui.update_star(CurrentStar);

		update_sound();
		GoogleAnalytics.SendGamePlay();

        // Tutorial mode switches on whenever the stored "tutorial" value is anything other than
        // "clear". This is checked on each restart.
        if(false==( CSingleton<DRADAFEN_Prefs>.Instance.GetString("tutorial").CompareTo("clear") == 0))
        {
            bTutorialMode = true;
        }
    }

	/// <summary>
	/// Starts or resumes play after tap-to-play. A continue skips the play-count increments, so one
	/// game with continues counts once.
	/// </summary>
	public	void	play_now(bool is_continue)
	{
		playing_start_time = Time.time;
		if(!is_continue)
        {
            CSingletonMonobehaviour<CAchievementManager>.Instance.increase_playcount();
            CSingleton<CUserManager>.Instance.owner.increase_playcount();
        }

		// PLAYING has to be set before play starts so that SoundCheck plays jump sounds and the
		// pause handler takes effect.
		gameover_state = GAMEOVER_STATE.PLAYING;

		// ============= start playing =============

		CSingletonMonobehaviour<CEffectManager>.Instance.clear();

		block_generator.restart();
		player_movement.restart();

		// Reapplies the auto-test collider setting, since the generator has just restarted its
		// blocks.
		block_generator.enable_cube_collider_for_auto_testing(test_auto_move);

		show_score_ui();
		// ===========================================
	}
	
	void show_tap_to_play_ui(bool is_continue)
	{
		// is_continue is passed through so the tap-to-play UI can tell a continue apart from a new
		// game.
		zoom_out();
		CUIManager.get_uimanager().set_visible(UISTATE.TAP_TO_PLAY, true);
		CUIManager.get_uimanager().set_visible(UISTATE.INGAME_UNDER_BUTTON, true);
		CUIManager.get_uimanager().get_object(UISTATE.TAP_TO_PLAY).GetComponent<CTapToPlayUI>().set_reason(is_continue);
	}
	
	void reset_game_scene()
	{
		// Puts the generator and the player back at their start positions without destroying
		// blocks. Callers regenerate blocks separately when needed.
		block_generator.reset_position();
		player_movement.reset_position();
		CSingletonMonobehaviour<CEffectManager>.Instance.clear();
	}

	void OnGUI()
	{
		// In QA builds a button in the top-right corner toggles the debug panel. All the other
		// buttons appear only while bIsDebugMode is set.
		if (QA_Version)
		{
			if (GUI.Button(new Rect(Screen.width-150, 0, 150, 50), string.Format("DebugMode on/off{0}", bIsDebugMode)))
			{
				this.bIsDebugMode = !bIsDebugMode;
			}
		}

		if (bIsDebugMode)
        {
			// Toggling auto play also switches the cube colliders used for automated testing, so
			// the two stay in step.
			if (GUI.Button(new Rect(0, 0, 200, 50), string.Format("Auto Play: {0}\nCurrent Level: {1}", test_auto_move, (current_level_index + 1))))
			{
				test_auto_move = (!test_auto_move);
				block_generator.enable_cube_collider_for_auto_testing(test_auto_move);
			}
			
			// The label shows the generator's z position. Clicking it flips the collision-ignore
			// flag and also requests the top 20 all-time global scores.
			if (GUI.Button(new Rect(0, 50, 200, 50), string.Format("Collision Detect: {0:F3}", block_generator.gameObject.transform.position.z)))
			{
				test_ignore_collision_flag = (!test_ignore_collision_flag);
				SA_Singleton<GooglePlayManager>.Instance.LoadTopScores("YOUR_LEADERBOARD_ID" , GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL, 20);
			}

            if (GUI.Button(new Rect(0, 100, 200, 50), string.Format("Tutorial: {0}", bTutorialMode)))
            {
                // Sets the stored tutorial value to something other than "clear", so restart keeps
                // tutorial mode on.
                CSingleton<DRADAFEN_Prefs>.Instance.SetString("tutorial", "none");
                
                bTutorialMode = true;
             }

			if (GUI.Button(new Rect(0, 150, 200, 50), "initialize\nCustume Infomation"))
			{
				CSingleton<CGameReferences>.Instance.init_costume_info();
			}

			if (GUI.Button(new Rect(0, 200, 200, 50), "initialize\n Materials(carrot, flower, star)"))
			{
				CurrentCarrot = 0;
				CurrentFlower = 0;
				CurrentStar = 0;

				UpdateUserData();
            }

			if (GUI.Button(new Rect(0, 250, 200, 50), string.Format("inifinite Materials: {0}", bIsInfiniteMaterials)))
			{
                bIsInfiniteMaterials = !bIsInfiniteMaterials;

				// On enable, the real totals are saved to the prev fields before the debug amounts
				// replace them. On disable they are written back. Either way the result is saved.
				if (bIsInfiniteMaterials)
				{
					prev_carrot = CurrentCarrot;
					prev_flower = CurrentFlower;
					prev_star = CurrentStar;
                    CurrentCarrot = debug_carrot;
                    CurrentFlower = debug_flower;
                    CurrentStar = debug_star;
				}
				else
				{
					CurrentCarrot = prev_carrot;
					CurrentFlower = prev_flower;
					CurrentStar = prev_star;
				}

				UpdateUserData();
			}

            if (GUI.Button(new Rect(0, 300, 200, 50), "initialize All data"))
            {
                // Wipes every PlayerPrefs key, including the tutorial flag.
                PlayerPrefs.DeleteAll();
			}
            
            if (GUI.Button(new Rect(0, 350, 200, 50), "receive next-day DailyReward"))
            {
                DRADAFEN_DailyRewardManager.Instance.GetTestReward();
			}
		}
	}
	

	/// <summary>
	/// Goal score of the current level, taken from the shared level list.
	/// </summary>
	int get_nextlevel_goal_count()
	{
		return CSingleton<CGameReferences>.Instance.ref_levels[current_level_index].goal;
	}
	
	// ===============

	void set_leveldata(int level_index)
	{
		// Out-of-range indices throw from the List indexer. Both the generator and the movement
		// get the same level record.
		RefLevel leveldata = CSingleton<CGameReferences>.Instance.ref_levels[level_index];
		
		block_generator.update_from_leveldata(leveldata);
		player_movement.update_from_leveldata(leveldata);
	}

	public void update_sound()
	{
		// NGUI's volume and CSoundUtility are set together so that UI clicks and game audio follow
		// one setting.
		if(CSingleton<CUserManager>.Instance.owner.is_sound_on())
		{
			NGUITools.soundVolume = 1f;
			CSoundUtility.set_bgm_volume(1f);
			CSoundUtility.set_effect_volume(1f);
			CSoundUtility.play_all();
		}
		else
		{
			NGUITools.soundVolume = 0f;
			CSoundUtility.set_bgm_volume(0.0f);
			CSoundUtility.set_effect_volume(0.0f);
			CSoundUtility.stop_all();
		}
	}

	public void on_load_finished_userinfo()
	{
		// Loads the costume list and skill totals before equipping, because the loop below reads
		// that list.
		CSingleton<CGameReferences>.Instance.load_costume_info_list();
		CSingleton<CGameReferences>.Instance.update_total_skill_info();
		
		//init costume
		player_costume.SetCostume(COSTUME_PARTS_TYPE.CLOTH, "0");
		player_costume.SetCostume(COSTUME_PARTS_TYPE.HAT, "0");
		player_costume.SetCostume(COSTUME_PARTS_TYPE.BELL, "0");
		
		// Every part is first reset to id "0". Then each costume marked EQUIP overrides its part,
		// and null entries are skipped.
		foreach (KeyValuePair<string, RefCostumeInfo> pair in CSingleton<CGameReferences>.Instance.ref_costume_info_list)
        {
			RefCostumeInfo data = pair.Value;
            if (data != null && data.item_state == COSTUME_ITEM_STATE.EQUIP)
				player_costume.SetCostume(data.parts, data.id);
        }
		
		// The shadow light is on only when the stored flag is exactly 1.
		if (CSingleton<CUserManager>.Instance.owner.shadow_flag == 1)
		{
			light_shadow.SetActive(true);
		}
		else
		{
			light_shadow.SetActive(false);
		}

		CUIManager.get_uimanager().get_object(UISTATE.MAIN_BUTTON_PANEL).GetComponent<CMainButtonPanel>().refresh();

	}

	public void on_sync_userdata()
	{
        // Pulls the saved values into the encoded counters. The score starts from the stored best
        // score.
        CurrentScore = CSingleton<CUserManager>.Instance.owner.best_score;
        CurrentCarrot = CSingleton<CUserManager>.Instance.owner.carrot;
		CurrentFlower = CSingleton<CUserManager>.Instance.owner.flower;
		CurrentStar = CSingleton<CUserManager>.Instance.owner.star;
	}

	public void toggle_sound()
	{
		// Flag 1 means sound is on, and any other value is treated as off and switched on. The
		// choice is saved before it is applied.
		int sound_flag = CSingleton<CUserManager>.Instance.owner.sound_flag;
		if(sound_flag == 1)
		{
			CSingleton<CUserManager>.Instance.owner.set_sound_on_off(false);
		}
		else
		{
			CSingleton<CUserManager>.Instance.owner.set_sound_on_off(true);
		}
		CSingleton<CSaveFileManager>.Instance.save(CSingleton<CUserManager>.Instance.owner.ToString());

		update_sound();
	}
	
	/// <summary>
	/// Continues after game over. It counts the continue, rebuilds the blocks at the current level,
	/// and goes back to tap-to-play with is_continue set.
	/// </summary>
	public void play_continue()
	{
		continue_manager.plus_continue_count();
		playing_start_time = Time.time;
		StopAllCoroutines();
		// Calls through the singleton instance, which is this same object.
		CSingletonMonobehaviour<CGameManager>.Instance.generate_all_blocks();
		reset_game_scene();
		
		show_tap_to_play_ui(true);
	}

	void show_score_ui()
	{
		CUIManager.get_uimanager().set_visible(UISTATE.TOP_TITLE, true);
		// Writes all four counters to the top info UI whenever play starts.
		CUIManager.get_uimanager().get_object(UISTATE.TOP_TITLE).GetComponent<CTopInfoUI>().update_score(CurrentScore);
		CUIManager.get_uimanager().get_object(UISTATE.TOP_TITLE).GetComponent<CTopInfoUI>().update_carrot(CurrentCarrot);
		CUIManager.get_uimanager().get_object(UISTATE.TOP_TITLE).GetComponent<CTopInfoUI>().update_flower(CurrentFlower);
		CUIManager.get_uimanager().get_object(UISTATE.TOP_TITLE).GetComponent<CTopInfoUI>().update_star(CurrentStar);
	}

	public void	toggle_light()
	{
		// The new active state is both what gets saved and what was just applied, so the stored
		// flag matches the scene.
		light_shadow.SetActive(!light_shadow.activeSelf);
		
		CSingleton<CUserManager>.Instance.owner.set_shadow_on_off(light_shadow.activeSelf);
		CSingleton<CSaveFileManager>.Instance.save(CSingleton<CUserManager>.Instance.owner.ToString());
	}

	// ========================================================

	[HideInInspector]
	public CTopInfoUI	score_ui;

	[HideInInspector]
	public bool bTutorialMode = false;

	[HideInInspector]
	public bool bIsDebugMode;

	[HideInInspector]
	public bool bIsInfiniteMaterials;
	

	/// <summary>
	/// Always reports false.
	/// </summary>
	public	bool		is_testmode() { return false; }

	/// <summary>
	/// Also true before the first play_now, because the default state is GAMEOVER.
	/// </summary>
	public	bool		is_gameover() { return gameover_state == GAMEOVER_STATE.GAMEOVER; }


	public GameObject light_shadow { get; private set; }

	public bool test_auto_move { get; private set; }

	public bool test_ignore_collision_flag { get; private set; }

	// play sfx ============
	
	
	public	void	SoundCheck()
	{
		// Jump sounds play only while playing. Stopping the clip first makes a quick repeat jump
		// restart it.
		if(gameover_state == GAMEOVER_STATE.PLAYING)
		{
			
			CSoundUtility.stop(CSoundManager.SOUND_ID.JUMP);
			CSoundUtility.play(CSoundManager.SOUND_ID.JUMP);
		}
	}


	public void on_obtain_item(ITEM_TYPE item_type)
	{
		// play sound
		CSoundUtility.play(CSoundManager.SOUND_ID.ITEM_GET);
		
		CSingletonMonobehaviour<CEffectManager>.Instance.show_item_get_effect(player_movement.transform.position, item_type);
		CSingletonMonobehaviour<CEffectManager>.Instance.show_item_get_icon_effect(player_movement.transform.position, item_type);
		
		// Carrot and flower raise both the running total and the per-run count used for bonuses.
		// Star raises only the total, so no material bonus applies to stars.
		switch(item_type)
		{
			case ITEM_TYPE.CARROT:
		        CurrentCarrot += 1;
				IngameCarrot += 1;
				score_ui.update_carrot(CurrentCarrot);
		        CSingletonMonobehaviour<CAchievementManager>.Instance.increase_obtain_item(CAchievementManager.ACHIEVEMENT_TYPE.OBTAIN_CARROT_ITEM);
				
			break;
			
			case ITEM_TYPE.FLOWER:
                CurrentFlower += 1;
				IngameFlower += 1;
				score_ui.update_flower(CurrentFlower);
                CSingletonMonobehaviour<CAchievementManager>.Instance.increase_obtain_item(CAchievementManager.ACHIEVEMENT_TYPE.OBTAIN_FLOWER_ITEM);
				
			break;
			
			
			case ITEM_TYPE.STAR:
                CurrentStar += 1;
				score_ui.update_star(CurrentStar);
                CSingletonMonobehaviour<CAchievementManager>.Instance.increase_obtain_item(CAchievementManager.ACHIEVEMENT_TYPE.OBTAIN_STAR_ITEM);
				
			break;
			
		}

	}

	public void setWorldbestScore(int score)
	{
	}

	// =================

	public	void		add_score(int score) 
	{ 
		// The running and per-run scores rise together, and the shown score is refreshed at once.
		CurrentScore += score;
		IngameScore += score;
		score_ui.update_score(CurrentScore);

		CSingletonMonobehaviour<CAchievementManager>.Instance.unlock_scoretype(CurrentScore);
		
			// There is no level check once the last level is reached.
			if(current_level_index < CSingleton<CGameReferences>.Instance.ref_levels.Count-1)
			{
				int update_score = CurrentScore;
				int next_index = current_level_index;
				List<RefLevel> ref_levels = CSingleton<CGameReferences>.Instance.ref_levels;
				// Finds the first level whose goal is above the score, and that level's level
				// value minus 1 becomes the index. Example: goals 100, 300 and 600 with levels 1,
				// 2 and 3 and a score of 320 give index 2. If no goal is higher, the index stays
				// the same.
				for(int i=0 ; i<ref_levels.Count ; ++i)
				{
					if(update_score < ref_levels[i].goal)
					{
						next_index = ref_levels[i].level - 1;
						break;
					}
				}
				
				// level up
				if(current_level_index != next_index)
				{
					// Level data is reapplied only when the index changes.
					current_level_index = next_index;
					
					set_leveldata(current_level_index);
				}
			}
	}

   	void Update()
	{
        // The P key fakes an application pause so the pause popup can be tried in the editor.
        if(Input.GetKeyDown(KeyCode.P))
        {
            OnApplicationPause(true);
        }
        else if(Input.GetKeyDown(KeyCode.R))
        {
            // The R key passes false, and the handler does nothing with false.
            OnApplicationPause(false);
        }
	}

	void OnApplicationPause(bool isPause)
	{
        // Unity also calls this when the app is sent to the background. No pause popup appears
        // during the tutorial or after game over.
        if (CSingletonMonobehaviour<CGameManager>.Instance.bTutorialMode)
            return;
		if (is_gameover() == true)
			return;
		
		if(isPause){
			// The popup is shown only if the UI manager has that object.
			if(CUIManager.get_uimanager().get_object(UISTATE.POPUP_PAUSE)!=null)
			{
		      	CUIManager.get_uimanager().set_visible(UISTATE.POPUP_PAUSE, true);
			}
		}else{
		}
	}

	/// <summary>
	/// Stored in a byte. GAMEOVER being 0 makes it the default value.
	/// </summary>
	private enum GAMEOVER_STATE : byte
	{
		GAMEOVER = 0,
		PLAYING = 1,
	}
}

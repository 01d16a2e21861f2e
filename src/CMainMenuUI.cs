/*
 * Runs the main menu and the start-up sequence. enter shows the button panel and the loading
 * screen at step NONE, then defers initialize to the end of the frame. initialize hooks the
 * interstitial handlers, starts Google Play sign-in, sets up ads and schedules the banner. A
 * changed signed-in user triggers load_data, which restores or creates the saved user, reconciles
 * its best score with the leaderboard, advances the loading steps and broadcasts "ScoreUpdate".
 * The best and world-best labels are rewritten on that message and on localization.
 */
using System.Collections;
using UnityEngine;

public class CMainMenuUI : MonoBehaviour
{
	private UILabel       label_world_bestscore;
	private UILabel       label_bestscore;    
	
    private CThreadFunctionCaller dispatcher;
    private static CThreadFunctionCaller test_thread_function_caller;

    /// <summary>
    /// Set true in initialize before sign-in starts. While it is true, both connection handlers
    /// return without doing anything.
    /// </summary>
    public bool is_login;

    void Awake()
    {
        is_login = false;

        dispatcher = gameObject.AddComponent<CThreadFunctionCaller>();
   
		// 버튼들
        CGameUtility.add_button_event(CGameUtility.find_in(gameObject, "button_play"), gameObject, "on_play");
        CGameUtility.add_button_event(CGameUtility.find_in(gameObject, "button_shop"), gameObject,   "on_shop");

        // 최고 점수
        label_bestscore = CGameUtility.find_in(gameObject, "label_your_best").GetComponent<UILabel>();
		// Both labels start at 0 until UpdateScore supplies real values. [FFCD00] and [-] are NGUI
		// color markup around the number.
		label_bestscore.text = DRADAFEN_StringBuilder.Instance.Append(true, new string[] { Localization.Get("title_yourbest"), " ", "[FFCD00]", "0", "[-]" });
        label_world_bestscore = CGameUtility.find_in(gameObject, "label_world_best").GetComponent<UILabel>();
        label_world_bestscore.text = DRADAFEN_StringBuilder.Instance.Append(true, new string[] { Localization.Get("title_worldbest"), " ", "[FFCD00]", "0", "[-]" });

        Messenger.AddListener("ScoreUpdate", UpdateScore);

        // 처음 게임을 실행한 시점에서 한번만 수행하기.
        this.initialize_once_after_app_launched();
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("ScoreUpdate", UpdateScore);
        // Detaches the Google Play handler that initialize adds on Android, along with the score
        // listener.
        GooglePlayConnection.ActionConnectionStateChanged -= google_play_connection_state_changed;
    }

    private void UpdateScore()
    {
        update_best_distance(CUserManager.Instance.owner.best_score);
        update_world_best_distance(CUserManager.Instance.owner.world_best_score);
    }

    public void initialize()
    {
        CAdManager.Instance.add_interstitial_closed_event_handler(HandleAdClosedInterstitial);
        CAdManager.Instance.add_interstitial_opened_event_handler(HandleAdOpenedInterstitial);  
		
        // In the Windows or macOS editor, a background thread waits 2 seconds and then queues
        // HandleAdClosedInterstitial on the CThreadFunctionCaller added in Awake. A banner is also
        // requested here.
        if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
        {
            test_thread_function_caller = gameObject.GetComponent<CThreadFunctionCaller>();
            
            System.Threading.Thread t = new System.Threading.Thread(TestFunc);    
            t.Start();

            CAdManager.Instance.request_banner();
        } 

        is_login = true;

        // The result callback is registered before signin is called, so even a result reported
        // from inside signin reaches handle_signin_result.
        CUnityGooglePlayManager.Instance.initialize_signin_result( handle_signin_result ); 

        CUnityGooglePlayManager.Instance.signin();

        if (Application.platform == RuntimePlatform.Android)
        {
            GooglePlayConnection.ActionConnectionStateChanged += google_play_connection_state_changed;
        }

        GameObject.Find("UnityAdsManager").GetComponent<UnityAdsHelper>().initialize();

        CAdManager.Instance.request_banner();

        // BannerCall waits 5 seconds, then shows the banner and runs HandleAdClosedInterstitial
        // directly.
        StartCoroutine(BannerCall());
    }
   
    private void on_shop()
    {
        CUIManager.get_uimanager().set_visible(UISTATE.SHOP, true);
        CUIManager.get_uimanager().get_object(UISTATE.SHOP).GetComponent<CUIShop>().show();
    }

    void initialize_once_after_app_launched()
    {
    }

    private void google_play_connection_state_changed(GPConnectionState state)
    {
        if (is_login)
            return;

        bool is_changed_user = CUnityGooglePlayManager.Instance.is_changed_user();
        if (is_changed_user)
        {
            load_data();
        }
    }
    private void google_play_connection_result_received(GooglePlayConnectionResult result)
    {             
        if (is_login)
            return;

        bool is_changed_user = CUnityGooglePlayManager.Instance.is_changed_user();
        if (is_changed_user)
        {
            load_data();
        }
    }
    
    void load_data()
    {        
        string saved_data = CSaveFileManager.Instance.load();
        // A missing or empty save is replaced by fresh user data with 10 carrots, which is written
        // before the reload below.
        if( saved_data == null || saved_data.Length == 0 )
        {
            CUserManager.Instance.owner.init_data();
            CUserManager.Instance.owner.update_carrot( 10 );
            CSaveFileManager.Instance.save( CUserManager.Instance.owner.ToString() );
        }

        saved_data = CSaveFileManager.Instance.load();
        if( saved_data != null && saved_data.Length > 0 )
        {
            CUserManager.Instance.owner.update_from_json_string( saved_data );
            
            long saved_score = CUserManager.Instance.owner.best_score;

			// google_score stays 0 when not connected, or when no all-time global score comes back
			// for the first configured leaderboard.
			long google_score = 0; 
            if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected)
            {
                var leaderboard_id = UltimateMobileSettings.Instance.Leaderboards[0].id;
                if (SA_Singleton<UM_GameServiceManager>.Instance.GetCurrentPlayerScore(leaderboard_id, UM_TimeSpan.ALL_TIME,  UM_CollectionType.GLOBAL) != null)
                    google_score = SA_Singleton<UM_GameServiceManager>.Instance.GetCurrentPlayerScore(leaderboard_id, UM_TimeSpan.ALL_TIME,  UM_CollectionType.GLOBAL).LongScore;
            }
            // Uses <=, so the leaderboard wins ties and the save is rewritten even then. For
            // example, saved 1500 with leaderboard 2300 stores 2300, while saved 0 offline writes
            // 0 back. The long score is narrowed to int.
            if (saved_score <= google_score)
            {
                CUserManager.Instance.owner.update_best_score((int)google_score);
                CSaveFileManager.Instance.save( CUserManager.Instance.owner.ToString());
            }
        }

        // Sync
        CGameManager.Instance.on_sync_userdata();
        CGameManager.Instance.on_load_finished_userinfo();

        CUIManager.get_uimanager().get_object(UISTATE.LOADING).GetComponent<CUILoading>().set_loading_step(CUILoading.LOADING_STEP.USERDATA);

        // GooglePlay 랭킹 로드
        if (SA_Singleton<UM_GameServiceManager>.Instance.IsConnected)
        {
            CLeaderboardManager.Instance.LoadTopScore(20);
        }
        else
        {
            CUserManager.Instance.owner.world_best_score = 0;
            CUIManager.get_uimanager().get_object(UISTATE.LOADING).GetComponent<CUILoading>().set_loading_step(CUILoading.LOADING_STEP.TOPSCORE);

            check_daily_reward();         
        }

        // Sent last, so every "ScoreUpdate" listener, this menu and the game-over screen included,
        // reads the loaded values.
        Messenger.Broadcast("ScoreUpdate");
    }

    public void check_daily_reward()
    {
        // CloseLoading is subscribed before the check starts, so completion moves the loading
        // screen to END. Each call adds another subscription.
        DRADAFEN_DailyRewardManager.Instance.action_check_completed += CloseLoading;
        DRADAFEN_DailyRewardManager.Instance.CheckDailyReward(CUIManager.get_uimanager().root_anchor);    
    }
  
    private void handle_signin_result()
    {
        // Unregisters itself first so the sign-in result is handled once, then marks the LOGIN
        // step. Data loads only when the signed-in user changed.
        CUnityGooglePlayManager.Instance.remove_signin_result_callback( handle_signin_result );

        CUIManager.get_uimanager().get_object(UISTATE.LOADING).GetComponent<CUILoading>().set_loading_step(CUILoading.LOADING_STEP.LOGIN);        

        bool is_changed_user = CUnityGooglePlayManager.Instance.is_changed_user(); 
        if (is_changed_user)
        {
            load_data();
        }
    }

    IEnumerator BannerCall()
    {
        yield return new WaitForSeconds(5.0f);
        
        CAdManager.Instance.show_ad_banner();

        HandleAdClosedInterstitial();
    }

    private void waiting_interstitial()
    {
        CAdManager.Instance.start_interstitial_timeout();

        CAdManager.Instance.show_interstitial();
    }

    void TestFunc()
    {
        System.Threading.Thread.Sleep(2000);
        
        test_thread_function_caller.push_callback(HandleAdClosedInterstitial);
    }

    private void HandleAdClosedInterstitial()
    {
        // Removes itself from the closed-interstitial event, so it runs once per registration,
        // then refreshes sound and shows the banner. It is also called directly from BannerCall
        // and queued by the editor thread.
        CAdManager.Instance.remove_interstitial_closed_event_handler(HandleAdClosedInterstitial);   

        CGameManager.Instance.update_sound();

        CAdManager.Instance.show_ad_banner();
    }

    private void HandleAdOpenedInterstitial()
    {
        CAdManager.Instance.remove_interstitial_opened_event_handler(HandleAdOpenedInterstitial);
    }

    void CloseLoading()
    {
        CUIManager.get_uimanager().get_object(UISTATE.LOADING).GetComponent<CUILoading>().set_loading_step(CUILoading.LOADING_STEP.END);
    }

    // UI를 화면에 보여줌.
    public void enter()
    {
        CUIManager.get_uimanager().set_visible( UISTATE.MAIN_BUTTON_PANEL, true);
        CUIManager.get_uimanager().get_object(UISTATE.MAIN_BUTTON_PANEL).GetComponent<CMainButtonPanel>().enter();
        
        CUIManager.get_uimanager().set_visible( UISTATE.LOADING, true);
        CUIManager.get_uimanager().get_object(UISTATE.LOADING).GetComponent<CUILoading>().set_loading_step(CUILoading.LOADING_STEP.NONE);

		// initialize runs only after the current frame ends, once the panels above have been made
		// visible.
		StartCoroutine( delayed_start() );   
    }

    private IEnumerator delayed_start()
    {
        yield return new WaitForEndOfFrame();
        initialize();
    }

    // it will be called with message system once player pressed play button
    private void on_play()
    {
        CUIManager.get_uimanager().set_visible( UISTATE.MAIN_MENU, false );
        CUIManager.get_uimanager().set_visible(UISTATE.MAIN_BUTTON_PANEL, false );
        
        CGameManager.Instance.restart();
    }

    public void update_best_distance( int score )
    {
		// Rebuilds the whole label, so the localized title is fetched again on every call.
		label_bestscore.text = DRADAFEN_StringBuilder.Instance.Append(true, new string[] { Localization.Get("title_yourbest"), " ", "[FFCD00]", CGameUtility.convert_to_comma(score), "[-]" });
    }

	public void update_world_best_distance( int score )
    {
        label_world_bestscore.text = DRADAFEN_StringBuilder.Instance.Append(true, new string[] { Localization.Get("title_worldbest"), " ", "[FFCD00]", CGameUtility.convert_to_comma(score), "[-]" });
    }

    private void on_backbutton()
    {
        CUIManager.get_uimanager().set_visible(UISTATE.POPUP_EXIT, true);
    }

    private void OnLocalize()
    {
        // Refreshing the scores also rebuilds both labels with the new language's titles.
        UpdateScore();
    }
}

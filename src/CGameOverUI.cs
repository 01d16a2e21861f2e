/*
 * Drives the game-over screen. Awake finds its labels, sprites and buttons by child name and binds
 * the button handlers by method name. enter is the entry point each time a run ends: it refreshes
 * in-game info, fills the score, bonus and material labels through show_ui and update_bonus_ui,
 * and hides the play and shop buttons until they are turned back on. The best and world-best
 * labels are also refreshed whenever a "ScoreUpdate" message arrives.
 */
using UnityEngine;

/// <summary>
/// 게임오버 화면 
/// </summary>
public class CGameOverUI : MonoBehaviour
{
	private CCaptureManager capture_manager;

    private UILabel current_score;
    private UILabel bonus_score;
    private UILabel best_score;
    private UILabel world_score;
    private UILabel congratulation_text;

    private UISprite bonus_carrot_icon;
    private UILabel  bonus_carrot_label;
    private UISprite bonus_flower_icon;
    private UILabel  bonus_flower_label;
    
    private string share_image_path;

    private GameObject button_play;
    private GameObject button_shop;

    /// <summary>
    /// Bonus points shown in the bonus label, recomputed on every update_bonus_ui call.
    /// </summary>
    private int add_bonus_score;

    private int view_count;
    private CThreadFunctionCaller dispatcher;

    /// <summary>
    /// Static, so every instance shares it. The worker thread started in enter reaches the
    /// dispatcher through this field.
    /// </summary>
    private static CThreadFunctionCaller test_thread_function_caller;

    void Awake()
    {
		// enter later fetches this component with GetComponent for the editor-only delayed
		// callback.
		dispatcher = gameObject.AddComponent<CThreadFunctionCaller>();
        
		// 버튼들
        button_play = CGameUtility.find_in(gameObject, "button_play");
        button_shop = CGameUtility.find_in(gameObject, "button_shop");

        // Handlers are bound by method-name string, so renaming on_play, on_shop or on_share
        // silently unbinds their buttons.
        CGameUtility.add_button_event(button_play, gameObject, "on_play");
        CGameUtility.add_button_event(button_shop, gameObject, "on_shop");
        CGameUtility.add_button_event(CGameUtility.find_in(gameObject, "button_share"), gameObject, "on_share");
        
        // 현재 게임 점수
        current_score     = CGameUtility.find_in(gameObject, "num_score").GetComponent<UILabel>();
        bonus_score       = CGameUtility.find_in(gameObject, "num_bonus_score").GetComponent<UILabel>();  
        best_score        = CGameUtility.find_in(gameObject, "num_yourbest").GetComponent<UILabel>();
        world_score       = CGameUtility.find_in(gameObject, "num_worldbest").GetComponent<UILabel>();
        congratulation_text = CGameUtility.find_in(gameObject, "label_bestscore").GetComponent<UILabel>();

        bonus_carrot_icon   = CGameUtility.find_about_all_children(gameObject, "img_carrot").GetComponent<UISprite>();
        bonus_carrot_label  = CGameUtility.find_about_all_children(gameObject, "num_bonus_carrot").GetComponent<UILabel>();
        bonus_flower_icon   = CGameUtility.find_about_all_children(gameObject, "img_flower").GetComponent<UISprite>();
        bonus_flower_label  = CGameUtility.find_about_all_children(gameObject, "num_bonus_flower").GetComponent<UILabel>();

        // The text is fixed here. show_ui only toggles whether this label is visible.
        congratulation_text.text = "Best Score!";

        capture_manager = GameObject.Find("CaptureManager").GetComponent<CCaptureManager>();

        view_count = 0;

        // Paired with the RemoveListener in OnDestroy so the messenger stops calling UpdateScore
        // once this object is destroyed.
        Messenger.AddListener("ScoreUpdate", UpdateScore);
    }

    void OnDestroy()
    {
        Messenger.RemoveListener("ScoreUpdate", UpdateScore);
    }

    private void UpdateScore()
    {
        Debug.Log("CGameOverUI.UpdateScore");

        best_score.text  = CGameUtility.convert_to_comma(CUserManager.Instance.owner.best_score);
        world_score.text = CGameUtility.convert_to_comma(CUserManager.Instance.owner.world_best_score);
    }

    public void enter()
    {               
        // Runs before show_ui, which then reads CurrentScore, the in-game counts and the owner's
        // best scores.
        CGameManager.Instance.UpdateIngameInfo();

        show_ui();
        
        // Play and shop stay hidden until the else branch below or HandleAdClosedInterstitial
        // turns them back on.
        set_enable_playbutton(false);
        set_enable_shopbutton(false);

        // In the Windows editor, a background thread waits 2 seconds and then queues
        // HandleAdClosedInterstitial on the CThreadFunctionCaller, so the buttons reappear after
        // that delay. On every other platform they reappear at once.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            test_thread_function_caller = gameObject.GetComponent<CThreadFunctionCaller>();
            
            System.Threading.Thread t = new System.Threading.Thread(TestFunc);    
            t.Start();
        }
        else
        {
            set_enable_playbutton(true);
            set_enable_shopbutton(true);
        }
    }

    void TestFunc()
    {
        // Blocks only the worker thread; the UI work is handed to the dispatcher rather than done
        // here.
        System.Threading.Thread.Sleep(2000);
        
        test_thread_function_caller.push_callback(HandleAdClosedInterstitial);
    }

    private void HandleAdClosedInterstitial()
    {
        // Removes itself from the ad manager's closed-interstitial event so a later close does not
        // run it again, then shows both buttons.
        CAdManager.Instance.remove_interstitial_closed_event_handler(HandleAdClosedInterstitial);
    
        set_enable_playbutton(true);
        set_enable_shopbutton(true);
    }

    private void on_shop()
    {
        CUIManager.get_uimanager().set_visible(UISTATE.SHOP, true);
        CUIManager.get_uimanager().get_object(UISTATE.SHOP).GetComponent<CUIShop>().show();
    }

    private void set_enable_playbutton(bool flag)
    {
        NGUITools.SetActive(button_play, flag);
    }

    private void set_enable_shopbutton(bool flag)
    {
        NGUITools.SetActive(button_shop, flag);
    }

    // 게임오버 UI 보여줌
    private void show_ui()
    {        
        CUIManager.get_uimanager().set_visible(UISTATE.GAMEOVER, true);
        CUIManager.get_uimanager().set_visible(UISTATE.MAIN_BUTTON_PANEL, true);

        CUIManager.get_uimanager().get_object(UISTATE.MAIN_BUTTON_PANEL).GetComponent<CMainButtonPanel>().enter();

        current_score.text = CGameUtility.convert_to_comma(CGameManager.Instance.CurrentScore);

        update_bonus_ui();
        
        // Uses >=, so tying the stored best also shows the "Best Score!" label and plays the
        // new-record sound.
        if (CGameManager.Instance.CurrentScore >= CUserManager.Instance.owner.best_score)
        {
            NGUITools.SetActive(congratulation_text.gameObject, true);

            CSoundUtility.play(CSoundManager.SOUND_ID.NEW_RECORD);
        }
        else
        {
            NGUITools.SetActive(congratulation_text.gameObject, false);
        }
        
        CUIManager.get_uimanager().set_visible(UISTATE.TOP_TITLE, false);
        
        CAdManager.Instance.show_ad_banner();        
    }

    private void on_play()
    {
        // Blocks are generated before restart is called. Both the game-over and button panels are
        // then hidden.
        CGameManager.Instance.generate_initial_blocks_when_restart();
        CGameManager.Instance.restart();
       
        CUIManager.get_uimanager().set_visible(UISTATE.GAMEOVER, false);
        CUIManager.get_uimanager().set_visible(UISTATE.MAIN_BUTTON_PANEL, false);
    }

    private void on_share()
    {
        CGameManager.Instance.capture_manager.ShareGameResult(CGameManager.Instance.CurrentScore);

        GoogleAnalytics.SendShare();
    }

    private void on_backbutton()
    {
        CUIManager.get_uimanager().set_visible(UISTATE.POPUP_EXIT, true);
    }

    private void OnLocalize()
    {
        // NGUI sends OnLocalize when the language changes. Rerunning update_bonus_ui rebuilds the
        // localized bonus text and recenters the rows, whose widths may have changed.
        update_bonus_ui();
    }

    private void update_bonus_ui()
    {
        // The int cast truncates toward zero. For example, IngameScore 1200 with BonusScore 0.5
        // gives 600, and the label reads "(<gameover_bonus text> +600)". Any product below 1 gives
        // 0 and hides the label.
        add_bonus_score = (int)(CGameManager.Instance.IngameScore * CGameManager.Instance.BonusScore);
        
        if (add_bonus_score > 0)
        {
            NGUITools.SetActive(bonus_score.gameObject, true);
            bonus_score.text = DRADAFEN_StringBuilder.Instance.Append(true, new string[] { "(" , Localization.Get("gameover_bonus"), " +", CGameUtility.convert_to_comma(add_bonus_score), ")" });
        }
        else
        {
            NGUITools.SetActive(bonus_score.gameObject, false);
        }

        best_score.text  = CGameUtility.convert_to_comma(CUserManager.Instance.owner.best_score);
        world_score.text = CGameUtility.convert_to_comma(CUserManager.Instance.owner.world_best_score);

        string carrot_text = string.Empty;
        // Same truncation as the bonus score. For example, 7 carrots with BonusMaterial 0.5 give
        // 3, shown as "7(+3)"; a bonus of 0 shows just "7".
        int bonus_carrot  = (int)(CGameManager.Instance.IngameCarrot * CGameManager.Instance.BonusMaterial);

        if (bonus_carrot > 0)
        {
            carrot_text = DRADAFEN_StringBuilder.Instance.Append(true, new string[] { CGameManager.Instance.IngameCarrot.ToString(), "(+", bonus_carrot.ToString(), ")" });
        }
        else
        {
            carrot_text = CGameManager.Instance.IngameCarrot.ToString();
        }

        bonus_carrot_label.text = carrot_text;    

        // Lays out the carrot row left to right: icon at x 0, a 5-unit gap, then the label. The
        // shared parent is then shifted left by half the total width to center the row. For
        // example, with an icon 40 wide and a label 60 wide, the label sits at 45, the total is
        // 105, and the parent moves to x -52.5.
        float accumulated_width = 0.0f;

        bonus_carrot_icon.transform.localPosition = new Vector3(accumulated_width, 0, 0);
        accumulated_width = accumulated_width + bonus_carrot_icon.width;
        accumulated_width = accumulated_width + 5.0f;

        bonus_carrot_label.transform.localPosition = new Vector3(accumulated_width, 0, 0);
        accumulated_width = accumulated_width + bonus_carrot_label.width;

        // Only x is computed; the parent's y is kept and z is set to 0.
        bonus_carrot_icon.transform.parent.localPosition = new Vector3(accumulated_width * -0.5f, bonus_carrot_icon.transform.parent.localPosition.y, 0);

        string flower_text = string.Empty;
        // Flowers use the same BonusMaterial factor and truncation as carrots.
        int bonus_flower  = (int)(CGameManager.Instance.IngameFlower * CGameManager.Instance.BonusMaterial);

        if (bonus_flower > 0)
        {
            flower_text = DRADAFEN_StringBuilder.Instance.Append(true, new string[] { CGameManager.Instance.IngameFlower.ToString(), "(+", bonus_flower.ToString(), ")" });
        }
        else
        {
            flower_text = CGameManager.Instance.IngameFlower.ToString();
        }

        bonus_flower_label.text = flower_text;    

        // The width is reset so the flower row is measured and centered on its own, the same way
        // as the carrot row.
        accumulated_width = 0.0f;

        bonus_flower_icon.transform.localPosition = new Vector3(accumulated_width, 0, 0);
        accumulated_width = accumulated_width + bonus_flower_icon.width;
        accumulated_width = accumulated_width + 5.0f;

        bonus_flower_label.transform.localPosition = new Vector3(accumulated_width, 0, 0);
        accumulated_width = accumulated_width + bonus_flower_label.width;

        bonus_flower_icon.transform.parent.localPosition = new Vector3(accumulated_width * -0.5f, bonus_flower_icon.transform.parent.localPosition.y, 0);


    }
}

/*
 * Creates, shows and hides the game's NGUI screens, each keyed by a UISTATE value, from a
 * MonoBehaviour found on the "GameManager" object. initialize sets up the dictionaries, finds the
 * "UI_2D" root and its camera, and fills a registry that maps each state to a prefab name and an
 * optional setup callback. get_object instantiates a screen the first time it is requested,
 * parents it under the "Anchor_center" transform and leaves it inactive. set_visible and
 * set_visible_all then switch a screen's active state and box colliders, track the latest opened
 * screen and tell exclusive screens to close through SendMessage. The class also casts mouse rays
 * from the GUI camera, stores device-size statics, runs timed fades and loads web images into
 * UITextures, all of which need initialize to have run first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class CUIManager : MonoBehaviour
{
    /// <summary>
    /// Reference resolution that set_uiscale_by_device_resolution divides the screen size by.
    /// </summary>
    public static readonly float POPULAR_DEVICE_SIZE_WIDTH = 800;
    public static readonly float POPULAR_DEVICE_SIZE_HEIGHT = 480;

    private readonly int DEFAULT_LOADING_STEP = 3;

    public Camera gui_camera { get; private set; }
    public delegate void Func();
    /// <summary>
    /// Registry filled by initialize_gui_objects; a state missing here cannot be created, and
    /// create_gui_object logs an error for it.
    /// </summary>
    private Dictionary<UISTATE, CUIInfo> ui_creation_info;
    private GameObject ui_root;

    /// <summary>
    /// Screens instantiated so far. Having a key here is what "created" means for has_created,
    /// get_object and create_gui_object.
    /// </summary>
    private Dictionary<UISTATE, GameObject> ui_objects;
    private Dictionary<UISTATE, Vector3> initial_position;
    /// <summary>
    /// A state with an entry here is not activated or deactivated by set_visible; only its
    /// colliders and bookkeeping change. It is created empty in initialize.
    /// </summary>
    private Dictionary<UISTATE, List<TweenPosition>> tweenpositions;
    private List<GameObject> objects_always_activated;
    /// <summary>
    /// When a key state is shown, each listed state that is active is sent "close_from_other".
    /// </summary>
    private Dictionary<UISTATE, List<UISTATE>> exclusive_uistates;
    private Dictionary<string, UIAtlas> atlases;
    /// <summary>
    /// Cache for get_uimanager, filled on the first lookup.
    /// </summary>
    private static CUIManager uimanager = null;

    public Transform root_anchor;

    /// <summary>
    /// Instances whose state name starts with "POPUP_", added by create_gui_object and targeted by
    /// close_all_popups.
    /// </summary>
    private List<GameObject> popups;
    private Dictionary<string, CWebTextureSet> cached_textures;

    private CCaptureManager capture_manager;

    public bool is_initialized { get; private set; }

    private int total_step = 0;
    private int current_step = 0;

    /// <summary>
    /// Starts at 1 and is overwritten by set_uiscale_by_device_resolution with the smaller of the
    /// two axis ratios.
    /// </summary>
    public static float ui_scale_ratio = 1;

    /// <summary>
    /// Read by is_ignore_list_activated; created empty in initialize.
    /// </summary>
    public Dictionary<UISTATE, List<UISTATE>> ignore_open_list { get; private set; }

    /// <summary>
    /// These stay 0 until set_uiscale_by_device_resolution runs.
    /// </summary>
    public static float CURRENT_DEVICE_SIZE_WIDTH = 0;
    public static float CURRENT_DEVICE_SIZE_HEIGHT = 0;
    public static float CURRENT_DEVICE_HALF_SIZE_WIDTH = 0;
    public static float CURRENT_DEVICE_HALF_SIZE_HEIGHT = 0;

    /// <summary>
    /// Looks up "GameManager" only while the cache is null, so a failed lookup is repeated on the
    /// next call.
    /// </summary>
    public static CUIManager get_uimanager() {
        if ( uimanager == null ) {
            uimanager = GameObject.Find("GameManager").GetComponent<CUIManager>();
        }

        return uimanager;
    }

    /// <summary>
    /// UIManager 초기화 함수.
    /// </summary>
    public void initialize() {
        // The dictionaries must exist before initialize_gui_objects and any get_object call.
        // is_initialized is reset to false here, and this method does not set it back to true.
        cached_textures = new Dictionary<string, CWebTextureSet>();
        popups = new List<GameObject>();

        ui_objects = new Dictionary<UISTATE, GameObject>();

        tweenpositions = new Dictionary<UISTATE, List<TweenPosition>>();

        is_initialized = false;

        atlases = new Dictionary<string, UIAtlas>();
        ui_root = GameObject.Find("UI_2D");
        // Every screen created later is parented under this transform.
        root_anchor = CGameUtility.find_about_all_children(ui_root, "Anchor_center").transform;
        
        // The first Camera under UI_2D; all mouse rays and the UIAnchor cameras of new screens use
        // it.
        gui_camera = ui_root.GetComponentInChildren<Camera>();

        exclusive_uistates = new Dictionary<UISTATE, List<UISTATE>>();
        ignore_open_list = new Dictionary<UISTATE, List<UISTATE>>();
        
        initialize_gui_objects();

        // 플랫폼 밖으로 나가는 것을 처리하는 부분.
        CSingletonMonobehaviour<CAndroidGameExitManager>.Instance.initialize();
    }

    /// <summary>
    /// 메인메뉴 단계로 진입.
    /// </summary>
    public void enter_mainmenu() {
        // Hides every created screen except the fade panel. It then shows the main menu, creating
        // it if needed, and calls enter on its CMainMenuUI.
        get_uimanager().set_visible_all(false);
        get_uimanager().set_visible(UISTATE.MAIN_MENU, true);
        get_uimanager().get_object(UISTATE.MAIN_MENU).GetComponent<CMainMenuUI>().enter();
    }

    /// <summary>
    /// Manager에 등록된 게임 Gui 오브젝트에 클릭된 ray가 충돌하는지 확인한다.
    /// </summary>
    /// <returns></returns>
    public bool is_ray_to_uicontrol() {
        // The ray starts at the mouse position on the GUI camera. Physics.Raycast with no layer
        // mask can hit any collider on the default raycast layers, not only colliders inside
        // registered screens.
        Ray ray = gui_camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit o_hitInfo;
        if ( Physics.Raycast(ray, out o_hitInfo) ) {
            return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Same ray as is_ray_to_uicontrol, but hands the hit data back to the caller.
    /// </summary>
    public bool get_rayinfo(out RaycastHit hit) {
        Ray ray = gui_camera.ScreenPointToRay(Input.mousePosition);
        return Physics.Raycast(ray, out hit);
    }

    /// <summary>
    /// GetComponentsInChildren gives depth-first order, so the stack holds the chain of ancestors
    /// of the current node. Popping until the top is trf's parent, then pushing the parent and trf,
    /// rebuilds that chain. The method needs UI_2D to have no parent, because only then does the
    /// null-parent check skip the root.
    /// </summary>
    private void print_children() {
        Stack<Transform> stack = new Stack<Transform>();
        stack.Push(ui_root.transform);

        string s_log = string.Empty;

        Transform[] trf_arr = ui_root.GetComponentsInChildren<Transform>();

        foreach ( Transform trf in trf_arr ) {
            if ( trf.parent == null ) continue;
            Transform trf2 = stack.Pop();

            while ( trf.parent != trf2 ) { 
                if ( stack.Count <= 0 ) {
                    Debug.LogError("[Fatal] Cannot find parent!!");
                    return;
                }

                trf2 = stack.Pop();
            }
            stack.Push(trf2);
            stack.Push(trf);

            // Stack.ToArray lists the top first, so the loop runs backwards to write each path
            // root-first, for example "UI_2D/Anchor_center/main_title/".
            Transform[] trf_st = stack.ToArray();
            for ( int i = trf_st.Length - 1; i >= 0; i-- ) {
                s_log += string.Format("{0}/", trf_st[i].name );
            }
            s_log += "\n";
        }        
    }

    /// <summary>
    /// Runs only while the cache is empty. The local array shadows the field, so this.atlases names
    /// the cache. When two atlases share a name, the first one found is kept.
    /// </summary>
    private void initialize_atlases() {
        if ( atlases.Count <= 0 ) {
            UIAtlas[] atlases = Resources.FindObjectsOfTypeAll(typeof(UIAtlas)) as UIAtlas[];
            foreach ( UIAtlas atlas in atlases ) {
                if ( this.atlases.ContainsKey(atlas.name) ) {
                    Debug.Log("Duplicate atlas name : " + atlas.name);
                    continue;
                }

                this.atlases.Add(atlas.name, atlas);
                Debug.Log("ATLAS " + atlas.name);
            }
        }
    }

    public void hide_loading_ui() {
        // Deactivates the whole UI_2D root, so every screen under it is hidden as well.
        ui_root.SetActive(false);
    }

    private bool is_non_pupular_resolution() {
        // Height divided by width. For example, 768/1024 = 0.75 falls in the band and gives true,
        // while 480/800 = 0.6 gives false.
        float divided_resolution = ( float )Screen.height / ( float )Screen.width;

        if ( divided_resolution > 0.74f && divided_resolution < 0.76f )
            return true;

        return false;
    }

    /// <summary>
    /// Loads the GameObject named atlas_name from the bundle and sets its UIAtlas as the
    /// replacement of the cached atlas with the same name. The cache must already hold that name,
    /// which initialize_atlases provides. Each failed check logs and returns with nothing changed.
    /// </summary>
    private void apply_material_to_atlas(AssetBundle bundle,string atlas_name) {
        GameObject temp_atlas = bundle.LoadAsset(atlas_name) as GameObject;
        if ( temp_atlas == null ) {
            Debug.LogError("atlas object is error " + atlas_name );
            return;   
        }

        UIAtlas atlas = temp_atlas.GetComponent<UIAtlas>();

        if ( atlas == null ) {
            Debug.LogError("Cannot find atlas component. " + atlas_name);
            return;
        }

        if ( !atlases.ContainsKey(atlas_name) ) {
            Debug.LogError("Cannot find atlas. " + atlas_name );
            return;
        }

        atlases[atlas_name].replacement = atlas;

        Debug.Log("****************** " + atlas_name + " completed.");
    }

    /// <summary>
    /// GUI 클래스들의 초기화.
    /// 할당.
    /// </summary>
    void initialize_gui_objects() {
        // Each entry gives a prefab under Resources/Export/ui_objects and an optional callback
        // that attaches the controller component after instantiation. A new screen needs an entry
        // here before get_object can build it. The dictionary is recreated first, so the Add calls
        // cannot collide with entries from an earlier run.
        ui_creation_info = new Dictionary<UISTATE,CUIInfo>();

        ui_creation_info.Add(UISTATE.LOADING, new CUIInfo("main_loading",
            (GameObject obj) => { obj.AddComponent<CUILoading>(); }
        ));

        ui_creation_info.Add(UISTATE.HELP, new CUIInfo("help",
            (GameObject obj) => { obj.AddComponent<CUIHelp>(); }
        ));

        ui_creation_info.Add(UISTATE.TURN_TUTORIAL, new CUIInfo("turn_tutorial",
            (GameObject obj) => { obj.AddComponent<CUITurnHelp>(); }
        ));

        ui_creation_info.Add(UISTATE.TOP_TITLE, new CUIInfo("game_score",
            (GameObject obj) => { obj.AddComponent<CTopInfoUI>(); }
        ));

        ui_creation_info.Add(UISTATE.MAIN_MENU, new CUIInfo("main_title",
            (GameObject obj) => { obj.AddComponent<CMainMenuUI>(); }
        ));

        ui_creation_info.Add(UISTATE.MAIN_BUTTON_PANEL, new CUIInfo("main_under_button",
            (GameObject obj) => { obj.AddComponent<CMainButtonPanel>(); }
        ));

        ui_creation_info.Add(UISTATE.POPUP_CONTINUE, new CUIInfo("main_gameover_continue",
            (GameObject obj) => { obj.AddComponent<CContinueUI>(); }
            ));

        ui_creation_info.Add(UISTATE.GAMEOVER, new CUIInfo("main_gameover_replay",
            (GameObject obj) => { obj.AddComponent<CGameOverUI>(); }
        ));

        // The fade panel and the three screens below it get no controller component.
        // set_visible_all also leaves the fade panel alone.
        ui_creation_info.Add(UISTATE.FADE_INOUT_PANEL, new CUIInfo("main_white", null
        ));

        ui_creation_info.Add(UISTATE.OPTION, new CUIInfo("sub_option",
            (GameObject obj) => { obj.AddComponent<CGameOptionUI>(); }
        ));

        ui_creation_info.Add(UISTATE.SELECT_CHARACTER, new CUIInfo("sub_select_char", null));

        ui_creation_info.Add(UISTATE.TRIAL_CHARACTER, new CUIInfo("sub_trial", null));

        ui_creation_info.Add(UISTATE.POPUP_CAPTURE, new CUIInfo("sub_capture", null));

        ui_creation_info.Add(UISTATE.TAP_TO_PLAY, new CUIInfo("main_gamestart_taptoplay", 
            (GameObject obj) => { obj.AddComponent<CTapToPlayUI>(); }));

        ui_creation_info.Add(UISTATE.INGAME_UNDER_BUTTON, new CUIInfo("ingame_under_button",
           (GameObject obj) => { obj.AddComponent<CIngameUnderUI>(); }
           ));

        ui_creation_info.Add(UISTATE.SHOP, new CUIInfo("shop",
           (GameObject obj) => { obj.AddComponent<CUIShop>(); }
        ));

        ui_creation_info.Add(UISTATE.SHOP_HAVE_NOT_MONEY, new CUIInfo("have_not_money",
           (GameObject obj) => { obj.AddComponent<CUIHaveNotMoney>(); }
        ));

        ui_creation_info.Add(UISTATE.SHOP_COSTUME_PURCHASED, new CUIInfo("costume_purchased",
           (GameObject obj) => { obj.AddComponent<CUICostumePurchased>(); }
        ));

        ui_creation_info.Add(UISTATE.LANGUAGE, new CUIInfo("language",
           (GameObject obj) => { obj.AddComponent<CUILanguage>(); }
        ));

        ui_creation_info.Add(UISTATE.POPUP_EXIT, new CUIInfo("exit_dialog", 
           (GameObject obj) => { obj.AddComponent<CUIExitDialog>(); }
        ));

        ui_creation_info.Add(UISTATE.POPUP_SELECT_LANGUAGE, new CUIInfo("sub_select_language",
           (GameObject obj) => { obj.AddComponent<CSelectLanguageUI>(); }
        ));

        ui_creation_info.Add(UISTATE.POPUP_EVERY_PLAY, new CUIInfo("sub_everyplay",
           (GameObject obj) => { obj.AddComponent<CEveryPlayUI>(); }
        ));

        ui_creation_info.Add(UISTATE.POPUP_PAUSE, new CUIInfo("main_pause",
            (GameObject obj) => { obj.AddComponent<CPauseUI>(); }
        ));
    }

    /// <summary>
    /// Reports whether any screen in the ignore list for current_state is active. A state with no
    /// list gives false.
    /// </summary>
    public bool is_ignore_list_activated(UISTATE current_state) {
        // get_object creates any listed screen that does not exist yet, and a newly created screen
        // reports inactive.
        if ( !ignore_open_list.ContainsKey(current_state) ) return false;


        foreach ( UISTATE state in ignore_open_list[current_state] ) {
            if ( get_object(state).activeSelf )
                return true;
        }

        return false;
    }

    private void set_popup_position(UISTATE state) {
        // Indexes ui_objects directly, so the state must already be created. Only world z changes,
        // to -2; x and y are kept.
        Vector3 end_pos = ui_objects[state].transform.position;
        end_pos.z = -2f;
        ui_objects[state].transform.position = end_pos;
    }

    /// <summary>
    /// Joins the parts with a trailing slash; {"a","b"} gives "a/b/" and an empty array gives an
    /// empty string.
    /// </summary>
    private string make_error_log(string[] path) {
        string err_log = string.Empty;

        foreach ( string s in path ) {
            err_log += string.Format("{0}/", s);
        }

        return err_log;
    }

    public GameObject find(string obj_name) {
        // Passing true includes inactive screens. The first name match in depth-first order wins,
        // and null is returned when nothing matches.
        Transform[] transforms = ui_root.GetComponentsInChildren<Transform>(true);

        foreach ( Transform trf in transforms ) {
            if ( trf.parent == null ) continue;

            if ( trf.name == obj_name )
                return trf.gameObject;
        }

        return null;
    }

    public GameObject find_child(string parent, string child) {
        return CGameUtility.find_in(find(parent), child);
    }

    /// <summary>
    /// 모든 UI 오브젝트를 활성화/비활성화 합니다.
    /// </summary>
    /// <param name="visible">비활성화 상태로 할것인가</param>
    public void set_visible_all(bool visible) {
        // Only screens already created are touched. Both their active state and their box
        // colliders are set, and the tweenpositions check used by set_visible is not applied.
        foreach ( KeyValuePair<UISTATE, GameObject> pair in ui_objects ) {
            if ( pair.Value == null )
                continue;

            if ( pair.Key == UISTATE.FADE_INOUT_PANEL )
                continue;

            onoff_ui_object( pair.Key, visible);
            enable_children_collider(pair.Value, visible);
        }
    }

    public static void enable_children_collider(GameObject obj, bool enable) {
        // Only BoxColliders are collected, including those on inactive children; other collider
        // types are not changed.
        Collider[] colliders = obj.GetComponentsInChildren<BoxCollider>(true);

        foreach ( Collider col in colliders )
            col.enabled = enable;
    }

    /// <summary>
    /// Toggles box colliders on every created screen except the one given.
    /// </summary>
    public void enable_all_children_collider(bool enable, UISTATE exclude_state) {
        foreach ( KeyValuePair<UISTATE, GameObject> pair in ui_objects ) {
            if ( pair.Key == exclude_state ) continue;

            enable_children_collider(pair.Value, enable);    
        }
    }

    /// <summary>
    /// Message name sent to active popups. SendMessage's default option logs an error when no
    /// component has a method with this name.
    /// </summary>
    public static readonly string CANCEL_METHOD_NAME = "on_backbutton";

    /// <summary>
    /// The smaller ratio keeps the UI inside both axes. At 1280x720, 1.6 and 1.5 give 1.5; at
    /// 1024x768, 1.28 and 1.6 give 1.28.
    /// </summary>
    public static void set_uiscale_by_device_resolution() {
        float ratio_width = Screen.width / POPULAR_DEVICE_SIZE_WIDTH;
        float ratio_height = Screen.height / POPULAR_DEVICE_SIZE_HEIGHT;

        ui_scale_ratio = Mathf.Min(ratio_width, ratio_height);

        CURRENT_DEVICE_SIZE_WIDTH = Screen.width;
        CURRENT_DEVICE_SIZE_HEIGHT = Screen.height;
        CURRENT_DEVICE_HALF_SIZE_WIDTH = Screen.width * 0.5f;
        CURRENT_DEVICE_HALF_SIZE_HEIGHT = Screen.height * 0.5f;
    }

    static void get_iphone_generation() {
    }

    public static void set_children_scale_by_device_generation(GameObject obj) {
    }

    /// <summary>
    /// 비정상적인 로딩 좌표를 맞춘다. ( notice 0건에 대해서.)
    /// </summary>
    /// <param name="obj"></param>
    private void reset_gui_position(GameObject obj) {
        // Only local y is zeroed; x and z are kept.
        Vector3 obj_position = obj.transform.localPosition;
        obj_position.y = 0;
        obj.transform.localPosition = obj_position;
    }

    /// <summary>
    /// Indexes ui_objects directly, so the state must already be created.
    /// </summary>
    private void onoff_ui_object(UISTATE state, bool visible) {
        NGUITools.SetActive(ui_objects[state], visible);
    }

    /// <summary>
    /// Skips the tween check, colliders, latest_opened_ui and exclusive handling that set_visible
    /// applies.
    /// </summary>
    public void set_visible_immediately(UISTATE state, bool visible) {
        onoff_ui_object(state, visible);
    }

    // ui를 Show 시킨다.
    public void set_visible(UISTATE state, bool visible) {
        // get_object creates the screen if needed. The bool cast uses Unity's object check, so a
        // null or destroyed screen returns early.
        if ( !(bool)get_object(state) ) return;

        if ( !tweenpositions.ContainsKey(state) ) {
            onoff_ui_object(state, visible);
        }

        enable_children_collider(ui_objects[state], visible);



        // Hiding any screen resets this to NONE, even when it was not the latest one. Show A, show
        // B, then hide A, and the value is NONE.
        if ( visible == true )
            latest_opened_ui = state;
        else
            latest_opened_ui = UISTATE.NONE;

        // Runs only when showing. get_object may create listed screens, and inactive ones are
        // skipped.
        if ( visible == true && exclusive_uistates.ContainsKey(state) ) {
            List<UISTATE> exclusives = exclusive_uistates[state];
            exclusives.ForEach((UISTATE state_obj) => {

                GameObject obj = get_object(state_obj);
                if ( !obj.activeSelf ) return;
                
                obj.SendMessage("close_from_other");
            });
        }

    }

    /// <summary>
    /// Written only by set_visible; fades also change it, because they show and hide the fade
    /// panel.
    /// </summary>
    public UISTATE latest_opened_ui { get; private set; }

    /// <summary>
    /// Lazy creation point: a state not yet created is built here. Before initialize the dictionary
    /// is null, so the result is null.
    /// </summary>
    public GameObject get_object(UISTATE state) {
        if ( ui_objects == null ) return null;

        if ( ui_objects.ContainsKey(state) == false )
            create_gui_object(state);

        return ui_objects[state];
    }

    /// <summary>
    /// Inactive screens give false. Otherwise the test uses the combined widget bounds, not
    /// colliders, against the GUI camera's mouse ray.
    /// </summary>
    public bool is_mouse_into_popup(UISTATE state) {
        GameObject obj = get_object(state);

        if ( obj.activeSelf == false )
            return false;

        // box collider로 포지션을 쏘지 않는다. Child가 전체 패널인 경우 예외처리가 필요함.
        UnityEngine.Bounds popupBound = NGUIMath.CalculateAbsoluteWidgetBounds(obj.transform);

        // NGUI 클릭 레이
        Ray ray = gui_camera.ScreenPointToRay(Input.mousePosition);

        if ( popupBound.IntersectRay(ray) ) {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// This overload returns false without checking anything.
    /// </summary>
    public bool is_mouse_into_popup() {
        return false;
    }

    public void refresh_ngui_panel(GameObject obj) {
        // Only a UIPanel on the object itself is refreshed; panels on children are not.
        UIPanel panel = obj.GetComponent<UIPanel>();

        if ( panel == null ) return;

        panel.Refresh();
    }

    /// <summary>
    /// Turns off every UIButtonColor and TweenColor under each created screen, inactive children
    /// included. Nothing here turns them back on.
    /// </summary>
    private void disable_ngui_tweencolor() {        
        foreach ( KeyValuePair<UISTATE, GameObject> pair in ui_objects ) {
            UIButtonColor[] buttoncolors = pair.Value.GetComponentsInChildren<UIButtonColor>(true);
            foreach ( UIButtonColor comp in buttoncolors ) {
                comp.enabled = false;
            }

            TweenColor[] tweencolors = pair.Value.GetComponentsInChildren<TweenColor>(true);
            foreach ( TweenColor tween in tweencolors ) {
                tween.enabled = false;
            }
        }
    }

    public void load_profile_image(UITexture target_ui, string url) {
        // The coroutine runs on this component, so it stops if this object is disabled or
        // destroyed.
        StartCoroutine(load_profile_from_web(target_ui, url));
    }

    public IEnumerator load_profile_from_web(UITexture target_ui, string url) {
        // Each call makes its own material and 1x1 texture. LoadImageIntoTexture later resizes the
        // texture to the downloaded image.
        Material profile_material
            = new Material(Shader.Find("Unlit/Transparent Colored"));

        Texture2D texture = new Texture2D( 1, 1 );

        yield return StartCoroutine(load_profile_from_web_or_cached(target_ui, url, profile_material, texture));
        
    }

    public IEnumerator load_profile_from_web_or_cached(UITexture target_ui, string url, Material profile_material, Texture2D texture) {
        // An empty url just hides the target. Otherwise the target is hidden during the download,
        // then shown again with the loaded texture on the given material.
        if ( url.Length <= 0 ) {
            NGUITools.SetActive(target_ui.gameObject, false);
        }
        else {
            NGUITools.SetActive(target_ui.gameObject, false);
            WWW www = new WWW(url);

            yield return www;

            www.LoadImageIntoTexture(texture);
            www.Dispose();

            NGUITools.SetActive(target_ui.gameObject, true);

            target_ui.material = profile_material;
            target_ui.material.mainTexture = texture;

            // Waits one more frame before the coroutine ends.
            yield return 0;
        }
    }
    
    /// <summary>
    /// Needs Camera.main. The viewport z is the distance from the main camera; it is passed to the
    /// GUI camera and then replaced by the popup's own z.
    /// </summary>
    public void set_position_on_screen(GameObject ui_obj, Vector3 obj_pos) {
        // 이동하고자하는 오브젝트의 ViewPort 좌표를 구한다.
        Vector3 pos = Camera.main.WorldToViewportPoint(obj_pos);

        // UIManager의 Gui 카메라 기준으로 NGUI의 Viewport 좌표를 구한다.
        Vector3 desktopcoor = get_uimanager().gui_camera.ViewportToWorldPoint(pos);

        // 위치를 목표 지점으로 유지한다.
        desktopcoor.z = ui_obj.transform.position.z;  // Popup Depth
        ui_obj.transform.position = desktopcoor;
    }

    /// <summary>
    /// The cache is filled only by initialize_atlases, so an unknown name, or a call before it
    /// runs, logs an error and returns null.
    /// </summary>
    public UIAtlas find_atlas_by_name( string atlas_name ) {
        if ( !atlases.ContainsKey(atlas_name) ) {
            Debug.LogError("Cannot find atlas. " + atlas_name);
            return null;
        }

        return atlases[atlas_name];
    }

    /// <summary>
    /// Unlike get_object, this check never creates the screen.
    /// </summary>
    public bool has_created(UISTATE state) {
        return ui_objects.ContainsKey(state);
    }

    /// <summary>
    /// The prefab path is relative to a Resources folder, for example "Export/ui_objects/shop" for
    /// SHOP.
    /// </summary>
    public void create_gui_object( UISTATE state ) {
        if ( ui_objects.ContainsKey(state) ) return;

        if ( !ui_creation_info.ContainsKey(state) ) {
            Debug.LogError("Cannot find ui creation info. " + state);
            return;
        }

        CUIInfo ui_info = ui_creation_info[state];

        // resource load
        string s_path = string.Format("Export/ui_objects/{0}",ui_info.prefab_name);
        UnityEngine.Object prefab = Resources.Load(s_path);

        // instantiate
        GameObject obj = Instantiate(prefab) as GameObject;
        obj.name = prefab.name;
        
        // apply position
        obj.transform.parent = this.root_anchor;
        // Reads the world position after parenting and writes it back as a local position with y
        // zeroed.
        Vector3 uipos = obj.transform.position;
        uipos.y = 0;
        obj.transform.localPosition = uipos;
        obj.transform.localScale = Vector3.one;

        // Anchors in the new screen, including inactive ones, are pointed at the GUI camera.
        refresh_anchor_camera(obj, gui_camera);

        // The instance is registered before the callback runs, so a get_object call for this state
        // inside the callback returns it instead of creating another.
        ui_objects.Add(state, obj);
        if ( state.ToString().StartsWith("POPUP_") ) popups.Add(obj);

        if ( ui_info.creation_fn != null )
            ui_info.creation_fn(obj);

        // default is off.
        obj.SetActive(false);
    }

    private static void refresh_anchor_camera(GameObject go, Camera cam) {
        UIAnchor[] anchors = go.GetComponentsInChildren<UIAnchor>(true);
        foreach ( UIAnchor anchor in anchors ) {
            anchor.uiCamera = cam;
        }
    }

    public void begin_fade(CUIManager.Func begin_fadein_fn) {
        StartCoroutine(fade_update(begin_fadein_fn, null ));
    }

    public void begin_fade(CUIManager.Func begin_fadein_fn, CUIManager.Func fade_finished_fn) {
        StartCoroutine(fade_update(begin_fadein_fn, fade_finished_fn));
    }

    /// <summary>
    /// Order of steps: show the fade panel, wait 0.5 s, call begin_fadein_fn, wait 0.7 s, hide the
    /// panel, call fade_finished_fn, for 1.2 s in total. WaitForSeconds uses scaled time, so a
    /// lower Time.timeScale stretches the fade.
    /// </summary>
    private IEnumerator fade_update(CUIManager.Func begin_fadein_fn, CUIManager.Func fade_finished_fn) {
        get_uimanager().set_visible(UISTATE.FADE_INOUT_PANEL, true);

        yield return new WaitForSeconds(0.5f);

        if ( begin_fadein_fn != null )
            begin_fadein_fn();

        yield return new WaitForSeconds(0.7f);

        get_uimanager().set_visible(UISTATE.FADE_INOUT_PANEL, false);

        if( fade_finished_fn != null )
            fade_finished_fn();
    }

    public void close_all_popups() {
        // Only popups already created are in the list. Each active one receives on_backbutton and
        // decides itself how to close.
        popups.ForEach((GameObject obj) => {
            if ( obj.activeSelf )
                obj.SendMessage(CANCEL_METHOD_NAME);
        });
    }

    /// <summary>
    /// dynamic banner size change event.
    /// </summary>
    /// <param name="is_ad_removed"></param>
    public void reset_position(bool is_ad_removed) {
        // Only logs when the flag is true; no position is changed here.
        if ( is_ad_removed ) {
            Debug.Log("reset ui position to ad area!");
        }
    }
}

/// <summary>
/// Pairs a material with its texture; both are set once in the constructor. It is the value type of
/// cached_textures.
/// </summary>
public class CWebTextureSet {
    public Material material { get; private set; }
    public Texture2D texture { get; private set; }

    public CWebTextureSet(Material material, Texture2D texture ) {
        this.material = material;
        this.texture = texture;
    }
}

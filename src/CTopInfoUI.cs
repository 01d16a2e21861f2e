/*
 * Keeps the in-game top bar up to date. Other code pushes distance, carrot, flower and star counts
 * and the magnet timer into its labels, and asks for the icon positions of collected materials.
 * The back button opens the pause popup except during the tutorial or after game over.
 */
using UnityEngine;

/// <summary>
/// 인게임 상단 UI
/// </summary>
public class CTopInfoUI : MonoBehaviour
{
    private UILabel  distance_label;
    private UILabel  carrot_label;
    private UILabel  flower_label;
    private UILabel  star_label;
    private UILabel  magnet_label;

    private UISprite carrot_sprite;
    private UISprite flower_sprite;
    private UISprite star_sprite;
    
    void Awake()
    {
        distance_label  = CGameUtility.find_about_all_children(gameObject, "num_score").GetComponent<UILabel>();

        carrot_sprite = CGameUtility.find_about_all_children(gameObject, "icon_carrot").GetComponent<UISprite>();
        flower_sprite = CGameUtility.find_about_all_children(gameObject, "icon_flower").GetComponent<UISprite>();
        star_sprite = CGameUtility.find_about_all_children(gameObject, "icon_star").GetComponent<UISprite>();

        carrot_label = CGameUtility.find_about_all_children(gameObject, "num_carrot").GetComponent<UILabel>();
        flower_label = CGameUtility.find_about_all_children(gameObject, "num_flower").GetComponent<UILabel>();
        star_label = CGameUtility.find_about_all_children(gameObject, "num_star").GetComponent<UILabel>();

        magnet_label = CGameUtility.find_about_all_children(gameObject, "label_magnet_time").GetComponent<UILabel>();

        // Starts with the magnet timer hidden.
        update_magnet_time(false, 0.0f);
    }

    public void update_score( int score)
    {
        distance_label.text = score.ToString();
    }

    public void update_carrot( int carrot )
    {
        carrot_label.text = carrot.ToString();
    }

    public void update_flower( int flower )
    {
        flower_label.text = flower.ToString();
    }

    public void update_star( int star )
    {
        star_label.text = star.ToString();
    }

    /// <summary>
    /// isStart true shows the label and writes the time. isStart false with time 0 or less hides
    /// it. isStart false with time above 0 only updates the text. For example, 2.5 is shown as
    /// "2.50s", and isStart true with time 0 shows "0.00s".
    /// </summary>
    public void update_magnet_time( bool isStart, float time )
    {
        if (isStart)
        {
            magnet_label.gameObject.SetActive(true);
        }

        if (isStart == false && time <= 0f)
        {
            magnet_label.gameObject.SetActive(false);
        }
        else
        {
            magnet_label.text = string.Format("{0:f2}s", time);
        }
    }

    private void on_backbutton()
    {
        if (CGameManager.Instance.bTutorialMode == true)
        {
            // 튜토리얼 진행 중에는 뒤로 가기 금지
            return;
        }
        if (CGameManager.Instance.is_gameover())
        {
            return;
        }

		Debug.Log( "CTopInfoUI.on_backbutton" );
        CUIManager.get_uimanager().set_visible(UISTATE.POPUP_PAUSE, true);
    }

    /// <summary>
    /// Returns the world position of the matching top-bar icon; any other item type gets
    /// Vector3.zero.
    /// </summary>
    public Vector3 get_material_position( ITEM_TYPE type )
    {
        switch( type )
        {
            case ITEM_TYPE.CARROT : return carrot_sprite.transform.position;
            case ITEM_TYPE.FLOWER : return flower_sprite.transform.position;
            case ITEM_TYPE.STAR   : return star_sprite.transform.position;
            default : return Vector3.zero;
        }
    }
}

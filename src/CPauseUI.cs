/*
 * Pauses the game for as long as this popup object is active. OnEnable mutes effect sound and sets
 * Time.timeScale to 0, and OnDisable restores effect volume from the user's sound setting and sets
 * time back to 1. Tapping the background hides the pause popup.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 게임 일시 중지!
/// </summary>
public class CPauseUI : MonoBehaviour
{
    private GameObject icon_pause;
    private UILabel    label_count;            
    private int        count = 3;
    private GameObject background;            
        
    void Awake ()
    {
        icon_pause    = CGameUtility.find_in( gameObject, "icon_pause" );
        label_count   = CGameUtility.find_in( gameObject, "label_count" ).GetComponent<UILabel>();
        background    = CGameUtility.find_in( gameObject, "background");

        CGameUtility.add_button_event( background, gameObject, "on_backbutton");
    }
    
    void OnEnable()
    {
        Debug.Log("OnEnable");

        // Effect sound is muted while paused, and OnDisable sets it back as the sound setting says.
        CSoundUtility.set_effect_volume(0.0f);

        if( icon_pause != null )
        {
            icon_pause.SetActive( false );
        }

        if( label_count != null )
        {
            label_count.gameObject.SetActive( false );
        }

        Time.timeScale = 0.0f;
        
        if( icon_pause != null )
        {
            icon_pause.SetActive( true );
        }
    }

    void OnDisable()
    {
        // Volume comes back as 1 or 0 from the user's setting, not as the level before the pause.
        CSoundUtility.set_effect_volume(CSingleton<CUserManager>.Instance.owner.is_sound_on() ? 1.0f : 0.0f);
    
        Debug.Log("Ondisable");
        Time.timeScale = 1.0f;
    }

    IEnumerator CountCoroutine()
    {
        // Counts down from 3: it shows 3, waits a second, shows 2, waits, shows 1, then hides the
        // popup at once with no wait after 1.
        count = 3;
        while( true )
        {
            if( label_count != null )
            {
                label_count.text = count.ToString();
            }

            count--;
            if( count <= 0 )
            {
                break;
            }

            yield return new WaitForSeconds(1.0f);
        }

        on_backbutton();
    }

    private void on_backbutton()
    {
        CUIManager.get_uimanager().set_visible( UISTATE.POPUP_PAUSE, false );
    }
}

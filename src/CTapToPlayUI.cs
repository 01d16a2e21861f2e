/*
 * Waits for a tap on its button, then resumes time, starts play with the reason given through
 * set_reason, and hides itself and the in-game bottom buttons.
 */
using UnityEngine;

/// <summary>
/// Tap to play UI
/// </summary>
public class CTapToPlayUI : MonoBehaviour
{
    /// <summary>
    /// Defaults to false until set_reason is called.
    /// </summary>
    private bool is_continue;
    private GameObject button_tabtoplay;

    void Awake()
    {
        button_tabtoplay = CGameUtility.find_in( gameObject, "button_taptoplay" );
        CGameUtility.add_button_event( button_tabtoplay, gameObject, "on_touch");
    }

    public void set_reason( bool is_continue )
    {
        this.is_continue = is_continue;
    }

    // 터치하면
    private void on_touch()
    {
        // A tap is ignored when the pointer is over some other object; nothing hovered still
        // counts as a tap.
        if( UICamera.hoveredObject   != null &&
            UICamera.hoveredObject   != button_tabtoplay)
        {
            return;
        }

        Time.timeScale = 1.0f;

        // 인게임 실행    
        CGameManager.Instance.play_now(is_continue);

        CUIManager.get_uimanager().set_visible( UISTATE.TAP_TO_PLAY, false );
        CUIManager.get_uimanager().set_visible( UISTATE.INGAME_UNDER_BUTTON, false );
    }
    
    private void on_backbutton()
    {
        CUIManager.get_uimanager().set_visible( UISTATE.POPUP_EXIT, true );
    }
}

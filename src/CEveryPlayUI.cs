/*
 * Hides the POPUP_EVERY_PLAY UI when its button_close child is pressed or the back-key message
 * arrives.
 */
using UnityEngine;

public class CEveryPlayUI : MonoBehaviour {

    void Awake()
    {
        CGameUtility.add_button_event(CGameUtility.find_in(this.gameObject, "button_close"), this.gameObject, "on_backbutton");
    }

    private void on_backbutton()
    {
        CUIManager.get_uimanager().set_visible(UISTATE.POPUP_EVERY_PLAY, false);
    }
}

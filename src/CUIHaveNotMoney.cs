/*
 * Hides the not-enough-money shop popup when its touch button, wired in Awake, or the back button
 * is pressed.
 */
using UnityEngine;

public class CUIHaveNotMoney : MonoBehaviour 
{
    private GameObject button_close;
    
    void Awake()
    {
        button_close = CGameUtility.find_in(gameObject, "button_touch");	
		CGameUtility.add_button_event(button_close, gameObject, "on_backbutton");
    }

    public void on_backbutton()
    {
        CUIManager.get_uimanager().set_visible(UISTATE.SHOP_HAVE_NOT_MONEY, false);
    }
}

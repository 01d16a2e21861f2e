/*
 * Shows the exit confirmation popup and freezes game time while it is enabled. OK quits the
 * application. Cancel or the back button restores the time scale to 1, runs the game manager's
 * sound check and hides the popup.
 */
using UnityEngine;

public class CUIExitDialog : MonoBehaviour 
{
	private void Awake()
	{
		GameObject popup_object = CGameUtility.find_in(gameObject, "popup_object");

		CGameUtility.add_button_event(CGameUtility.find_about_all_children(popup_object, "button_ok"), gameObject, "on_ok");
		CGameUtility.add_button_event(CGameUtility.find_about_all_children(popup_object, "button_cancel"), gameObject, "on_cancel");
		
	}

	private void on_ok()
    {
        CGameUtility.quit();
    }

    private void on_cancel()
    {
  		Time.timeScale = 1.0f;
        CSingletonMonobehaviour<CGameManager>.Instance.SoundCheck();
        CUIManager.get_uimanager().set_visible(UISTATE.POPUP_EXIT, false);
    }
	
	private void on_backbutton()
	{
		on_cancel();	
	}
	
	private void OnEnable()
	{
		Time.timeScale = 0.0f;
	}
}

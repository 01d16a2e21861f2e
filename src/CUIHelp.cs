/*
 * Closes the help screen when its close button, wired in Start rather than Awake, or the back
 * button is used.
 */
using UnityEngine;

public class CUIHelp : MonoBehaviour 
{
	private GameObject button_close;
	
	// Use this for initialization
	void Start () 
	{
		button_close = CGameUtility.find_in(gameObject, "button_help_close");
		CGameUtility.add_button_event(button_close, gameObject, "on_backbutton");
	}
	
	private void on_backbutton()
	{
		CUIManager.get_uimanager().set_visible(UISTATE.HELP, false);
	}
}

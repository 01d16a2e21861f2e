/*
 * Options panel that binds eight named child buttons to handler methods by name through
 * add_button_event in Awake. The language button opens the language selection popup and the login
 * button toggles the game-service connection. The close button and the back key both hide the
 * OPTION UI.
 */
using UnityEngine;

public class CGameOptionUI : MonoBehaviour
{
	private UILabel signin_label;
	
	void Awake()
    {
		CGameUtility.add_button_event( CGameUtility.find_in( gameObject, "button_info" ), gameObject, "on_info" );
		CGameUtility.add_button_event( CGameUtility.find_in( gameObject, "button_language" ), gameObject, "on_language" );
		CGameUtility.add_button_event( CGameUtility.find_in( gameObject, "button_login" ), gameObject, "on_login" );
		CGameUtility.add_button_event( CGameUtility.find_in( gameObject, "button_quality" ), gameObject, "on_quality" );
		CGameUtility.add_button_event( CGameUtility.find_in( gameObject, "button_reminders" ), gameObject, "on_reminders" );
		CGameUtility.add_button_event( CGameUtility.find_in( gameObject, "button_restore" ), gameObject, "on_purchase_restore" );
		CGameUtility.add_button_event( CGameUtility.find_in( gameObject, "button_sound" ), gameObject, "on_sound" );

        CGameUtility.add_button_event( CGameUtility.find_in( gameObject, "button_close" ), gameObject, "on_close" );

		// The login button is looked up again to reach its Label child, which is kept in
		// signin_label.
		GameObject login_object = CGameUtility.find_in( gameObject, "button_login" );
		this.signin_label = CGameUtility.find_in( login_object, "Label" ).GetComponent<UILabel>();
	}
	
	private void on_info()
	{
	}
	
	private void on_language()
	{
		CUIManager.get_uimanager().set_visible( UISTATE.POPUP_SELECT_LANGUAGE, true );
	}

	private void on_login()
	{
        // Signs in when not connected and signs out when connected, so the same button toggles the
        // connection.
        if(SA_Singleton<UM_GameServiceManager>.Instance.IsConnected == false)
        {
            CSingletonMonobehaviour<CUnityGooglePlayManager>.Instance.signin();
        }
        else
        {
            CSingletonMonobehaviour<CUnityGooglePlayManager>.Instance.signout();
        }
    }
	
	private void on_quality()
	{
	}
	
	private void on_reminders()
	{
	}
	
	private void on_purchase_restore()
	{
	}
	
	private void on_sound()
	{
	}
	
	private void on_close()
	{
		CUIManager.get_uimanager().set_visible( UISTATE.OPTION, false );
	}
	
	/// <summary>
	/// Called by the back-key handler's SendMessage; it behaves exactly like the close button.
	/// </summary>
	private void on_backbutton()
	{
		this.on_close();
	}
}

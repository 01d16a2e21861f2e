/*
 * Handles the hardware back key (Escape in Unity) by routing it to whichever UI is open.
 * initialize fills a BACK list of UI states. Update polls for the key each frame unless
 * is_back_ignoring is set. backbutton_touched first messages the most recently opened UI if it is
 * listed, and otherwise the last active listed UI. initialize must run before the first key
 * release, since backbutton_touched indexes behaviours directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class CAndroidGameExitManager : CSingletonMonobehaviour<CAndroidGameExitManager>
{
	private enum BEHAVIOUR_TYPE
	{
		BACK = 0,
		EXIT,
	}
	
	private Dictionary<BEHAVIOUR_TYPE, List<UISTATE>> behaviours;
	private List<UISTATE> ignored_back_button;
    public bool is_back_ignoring;
	
	public void initialize()
	{
        // This is reset even on repeat calls, so calling initialize again always re-enables back
        // handling, while the lists are built only once.
        is_back_ignoring = false;
		
		if( behaviours != null )
			return;
		
		// create list
		{
			behaviours = new Dictionary<BEHAVIOUR_TYPE, List<UISTATE>>();
			behaviours.Add( BEHAVIOUR_TYPE.EXIT, new List<UISTATE>() );
			behaviours.Add( BEHAVIOUR_TYPE.BACK, new List<UISTATE>() );
		}
		
		List<UISTATE> list;
		
		list = behaviours[ BEHAVIOUR_TYPE.BACK ];
		list.Add( UISTATE.MAIN_MENU );
        list.Add( UISTATE.GAMEOVER );
        list.Add( UISTATE.POPUP_CONTINUE );
		list.Add( UISTATE.TOP_TITLE );
		list.Add( UISTATE.HELP );
        list.Add( UISTATE.SHOP );
		list.Add( UISTATE.SHOP_HAVE_NOT_MONEY );
		list.Add( UISTATE.SHOP_COSTUME_PURCHASED );
		list.Add( UISTATE.TAP_TO_PLAY );
		list.Add( UISTATE.LANGUAGE );
        list.Add( UISTATE.POPUP_PAUSE );
        list.Add( UISTATE.POPUP_EXIT );
	}
	
	void Update()
	{
        if( this.is_back_ignoring == true )
        {
            return;
        }

		if( Input.GetKeyUp( KeyCode.Escape ) )
		{
			this.backbutton_touched();
		}
	}
	
	public void backbutton_touched()
	{
		BEHAVIOUR_TYPE type;
		// Walks the enum in declared order, BACK (0) then EXIT (1), so a BACK match always wins.
		for( type = 0; type < BEHAVIOUR_TYPE.EXIT + 1; type++ )
		{
			switch( type )
			{
			case BEHAVIOUR_TYPE.BACK:
				{
					if( behaviours[ type ].Exists( obj => obj == CUIManager.get_uimanager().latest_opened_ui ) )
					{
						CUIManager.get_uimanager().get_object( CUIManager.get_uimanager().latest_opened_ui ).SendMessage( "on_backbutton" );
						return;
					}

					// Scans from the end, so later entries take priority: with both MAIN_MENU and
					// POPUP_PAUSE active, POPUP_PAUSE receives the cancel message.
					for( int i = behaviours[ type ].Count - 1; i >= 0; i-- )
					{
						UISTATE ui = behaviours[ type ][ i ];
						if( CUIManager.get_uimanager().has_created( ui ) == false )
							continue;
						
						GameObject o = CUIManager.get_uimanager().get_object( ui );
						if( o.activeSelf == true )
						{
							o.SendMessage( CUIManager.CANCEL_METHOD_NAME );
							return;
						}
					}
				}
				break;
				
			case BEHAVIOUR_TYPE.EXIT:
				{
					foreach( UISTATE ui in behaviours[ type ] )
					{
						if( CUIManager.get_uimanager().has_created( ui ) == false )
							continue;
						
						GameObject o = CUIManager.get_uimanager().get_object( ui );
						if( o.activeSelf == true )
						{
							show_exit_ui();
							return;
						}
					}
				}
				break;
			}
		}
	}
	
	void show_exit_ui()
	{
	}
}

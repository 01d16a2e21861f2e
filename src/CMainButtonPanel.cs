/*
 * Wires the main button panel. Awake binds the achievement, leaderboard, sound, more-games and
 * language buttons by method name. Achievement and leaderboard calls go through a one-second
 * coroutine delay. The sound button toggles the sound setting and redraws itself from the saved
 * flag, and refresh lets other screens redraw that state.
 */
using UnityEngine;
using System.Collections;

public class CMainButtonPanel : MonoBehaviour
{
    private CButtonColorChanger sound_button; 

    void Awake()
    {
        // 버튼들 
        GameObject sound_obj = CGameUtility.find_about_all_children(gameObject, "button_sound");
        // The color changer is added at runtime and given the sprite names for the on and off
        // states.
        sound_button = sound_obj.AddComponent<CButtonColorChanger>();
        sound_button.initialize( "b_sound", "b_sound_off" );

        CGameUtility.add_button_event(CGameUtility.find_about_all_children(gameObject, "button_achive"), gameObject, "on_achievement");
        CGameUtility.add_button_event(CGameUtility.find_about_all_children(gameObject, "button_rank"), gameObject, "on_rank");
        CGameUtility.add_button_event(sound_button.gameObject, gameObject, "on_sound");
        // These two buttons are bound to methods that share their object names, so renaming either
        // method unbinds its button.
        CGameUtility.add_button_event(CGameUtility.find_about_all_children(gameObject, "button_moregames"), gameObject, "button_moregames");
        CGameUtility.add_button_event(CGameUtility.find_about_all_children(gameObject, "button_language"), gameObject, "button_language");
    }

    public void enter()
    {
    }
    
    private IEnumerator delayed_show( float delay, CGameUtility.Func fn )
    {
        // WaitForSeconds counts scaled time, so the call keeps waiting while Time.timeScale is 0.
        yield return new WaitForSeconds( delay );

        fn();
    }


    private void on_shop()
    {
        CUIManager.get_uimanager().set_visible(UISTATE.SHOP, true);
        CUIManager.get_uimanager().get_object(UISTATE.SHOP).GetComponent<CUIShop>().show();
    }

    private void on_achievement()
    {
        StartCoroutine( delayed_show( 1.0f, () => { CUnityGooglePlayManager.Instance.show_achievement();}) );
    }

    private void on_rank()
    {
        StartCoroutine( delayed_show( 1.0f, () => { CUnityGooglePlayManager.Instance.show_main_leaderboard(); }) );
    }

    private void button_help()
    {
        CUIManager.get_uimanager().set_visible(UISTATE.HELP, true);
    }
    
    private void button_language()
    {
        CUIManager.get_uimanager().set_visible(UISTATE.LANGUAGE, true);
    }
    
    private void button_moregames()
    {
        // On platforms other than Android and iPhone, the button does nothing.
        if ( Application.platform == RuntimePlatform.Android )
        {
            DRADAFEN_AOS_SocialSharingProxy.GoToPlayStore();
        }
        else
        if ( Application.platform == RuntimePlatform.IPhonePlayer )
        {
            Application.OpenURL( "itms://itunes.com/apps/SampleStudio" );
        }
    }

    public void refresh()
    {
        refresh_sound_button();
    }

    private void on_sound()
    {
        CGameManager.Instance.toggle_sound();

        refresh_sound_button();
    }
  
    public void refresh_sound_button()
    {
        int sound_flag = CUserManager.Instance.owner.sound_flag;
        // Only a flag of exactly 1 counts as on; every other value draws the off state.
        if( sound_flag == 1 )
        {
            sound_button.turn_on();
        }
        else
        {
            sound_button.turn_off();
        }
    }    
}

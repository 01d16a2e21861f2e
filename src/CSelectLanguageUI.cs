/*
 * Closes the language selection popup when its close button, bound by method name in Awake, is
 * tapped.
 */
using UnityEngine;

/// <summary>
/// 언어 선택하는 부분 처리
/// </summary>
public class CSelectLanguageUI : MonoBehaviour 
{
    void Awake()
    {
        // 버튼들
        CGameUtility.add_button_event(CGameUtility.find_in(gameObject, "button_close"), gameObject, "on_backbutton");
    }
    
    private void on_backbutton()
    {
        CUIManager.get_uimanager().set_visible( UISTATE.POPUP_SELECT_LANGUAGE, false );
    }
}

/*
 * Runs an in-game bottom panel whose shop button, bound by method name in Awake, opens the shop
 * panel and calls show on its CUIShop. enter does nothing.
 */
using UnityEngine;

public class CIngameUnderUI : MonoBehaviour 
{
    void Awake()
    {
        // 버튼들
        CGameUtility.add_button_event(CGameUtility.find_in(gameObject, "button_shop"), gameObject, "on_shop");
    }

    public void enter()
    {
    }

    private void on_shop()
    {
        CUIManager.get_uimanager().set_visible(UISTATE.SHOP, true);
        CUIManager.get_uimanager().get_object(UISTATE.SHOP).GetComponent<CUIShop>().show();
    }
}

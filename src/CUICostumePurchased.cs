/*
 * Fills in and closes the costume purchase popup. Awake wires the touch button to hide the popup
 * and caches the icon sprite and message label. set_item looks up a costume's reference data,
 * shows its thumbnail and a two-part localized message, then plays a sound.
 */
using UnityEngine;

public class CUICostumePurchased : MonoBehaviour
{
	
	private GameObject button_close;
	private UISprite icon;
	private UILabel message;
	
    void Awake()
    {
		button_close = CGameUtility.find_in(gameObject, "button_touch");	
		CGameUtility.add_button_event(button_close, gameObject, "on_backbutton");
		
		icon = CGameUtility.find_about_all_children(gameObject, "sprite_icon").GetComponent<UISprite>();
		message = CGameUtility.find_about_all_children(gameObject, "label_message").GetComponent<UILabel>();
    }

	public void on_backbutton()
	{
		CUIManager.get_uimanager().set_visible(UISTATE.SHOP_COSTUME_PURCHASED, false);
	}
	
	public void set_item(string costume_id)
	{
		RefCostumeInfo ref_costume_data = CSingleton<CGameReferences>.Instance.get_costume_info(costume_id);
		
        if (ref_costume_data != null)
        {
			icon.spriteName = "Thumbnail_" + ref_costume_data.id;
			
			string s = Localization.Get("shop_purchased");
			// The lookup key joins the numeric parts value and the id, e.g. parts 2 and id 15 give
			// costume_2_15, and that localized name fills the shop_purchased format.
			string sub = Localization.Get(
				CSingleton<DRADAFEN_StringBuilder>.Instance.Append(true, "costume_", ((int)ref_costume_data.parts).ToString(), "_", ref_costume_data.id));
			string msg1 = string.Format(s, sub);
			
			string msg2 = string.Format(Localization.Get(
				CSingleton<DRADAFEN_StringBuilder>.Instance.Append(true, "costume_", ((int)ref_costume_data.parts).ToString(), "_desc")), ref_costume_data.skill_value);
			
			message.text = string.Format("{0}.\n\n{1}", msg1, msg2);
        }

		CSoundUtility.play(CSoundManager.SOUND_ID.NEW_RECORD);
	}
}

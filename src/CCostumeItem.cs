/*
 * Shows one costume in the shop and handles clicks on it. Awake caches the child widgets, found by
 * name. CreateCostumeItem stores the shop and the costume, then UpdateCostumeItem reloads the
 * costume from the shared reference table by id and redraws the background, text, thumbnail and
 * price button. OnClicked reloads the costume the same way, buys and equips it or equips it
 * directly, and then calls the shop's on_toggle_tab. Because each refresh reads the table again,
 * state set elsewhere shows on the next update.
 */
using UnityEngine;

public class CCostumeItem : MonoBehaviour 
{
	private CUIShop shopObject;

	private UISprite sprite_background;
	private UISprite sprite_image;
	private UISprite sprite_button;
	private GameObject materials;
	private UILabel label_name;
	private UILabel label_desc;
	[HideInInspector]
	public RefCostumeInfo costumeInfo	{ get; private set; }
		
	void Awake()
	{
		sprite_background = CGameUtility.find_about_all_children(gameObject, "bg").GetComponent<UISprite>();
		sprite_image = CGameUtility.find_about_all_children(gameObject, "item_sprite").GetComponent<UISprite>();
		sprite_button = CGameUtility.find_about_all_children(gameObject, "purchase_button").GetComponent<UISprite>();
		label_name = CGameUtility.find_about_all_children(gameObject, "name").GetComponent<UILabel>();
		label_desc = CGameUtility.find_about_all_children(gameObject, "desc").GetComponent<UILabel>();
		materials = CGameUtility.find_about_all_children(gameObject, "materials");
	}

	public void updateText()
	{
		if (label_name != null)
		{
			// The localization key is costume_, then the numeric parts value, an underscore and
			// the id.
			label_name.text = Localization.Get(CSingleton<DRADAFEN_StringBuilder>.Instance.Append(true, "costume_", ((int)costumeInfo.parts).ToString(), "_", costumeInfo.id));

			if (costumeInfo.skill_type != COSTUME_SKILL_TYPE.NONE)
			{
				// 이름의 위치 수정
				label_name.transform.localPosition = new Vector3(label_name.transform.localPosition.x, label_name.height * 0.5f, 0);

				// 기술설명
				if (label_desc != null)
				{
					// The description key uses only the parts value, and skill_value fills its {0}
					// placeholder. The name above moves up by half its height and this label moves
					// down by half its height, so the two stack around y 0.
					label_desc.text = string.Format(Localization.Get(CSingleton<DRADAFEN_StringBuilder>.Instance.Append(true, "costume_", ((int)costumeInfo.parts).ToString(), "_desc")), costumeInfo.skill_value);

					// 기술설명의 위지 수정
					label_desc.transform.localPosition = new Vector3(label_desc.transform.localPosition.x, -(label_desc.height * 0.5f), 0);
				}
			}
		}
	}
	
	private void updateImage()
	{
		if (sprite_image != null)
		{
			// Items still in the RELEASE state show the _gray thumbnail.
			if (costumeInfo.item_state == COSTUME_ITEM_STATE.RELEASE)
				sprite_image.spriteName = CSingleton<DRADAFEN_StringBuilder>.Instance.Append(true, "Thumbnail_", costumeInfo.id, "_gray");
			else
				sprite_image.spriteName = CSingleton<DRADAFEN_StringBuilder>.Instance.Append(true, "Thumbnail_", costumeInfo.id);
		}
	}

	private void updateButton()
	{
		// Only RELEASE items show a button and prices. For any other state the button is hidden
		// and the cost widgets are left as they are.
		if (costumeInfo.item_state != COSTUME_ITEM_STATE.RELEASE)
		{
			if (sprite_button != null)
				sprite_button.gameObject.SetActive(false);
			return;
		}

		if (sprite_button != null)
			sprite_button.spriteName = costumeInfo.IsAvailablePurchase() ? "Shop_BuyOn" : "Shop_BuyOff";

		UISprite carrot = CGameUtility.find_about_all_children(gameObject, "cost_carrot").GetComponent<UISprite>();
		UILabel carrot_text = CGameUtility.find_about_all_children(gameObject, "cost_carrot_text").GetComponent<UILabel>();
		UISprite flower = CGameUtility.find_about_all_children(gameObject, "cost_flower").GetComponent<UISprite>();
		UILabel flower_text = CGameUtility.find_about_all_children(gameObject, "cost_flower_text").GetComponent<UILabel>();
		UISprite star = CGameUtility.find_about_all_children(gameObject, "cost_star").GetComponent<UISprite>();
		UILabel star_text = CGameUtility.find_about_all_children(gameObject, "cost_star_text").GetComponent<UILabel>();

		float totalHeight = 0;
		float partsHeight = 0;
		int n = 0;
		int t = 0;
		if (costumeInfo.carrot_count > 0)
		{
			totalHeight += carrot.height;
			t++;
		}
		if (costumeInfo.flower_count > 0)
		{
			totalHeight += flower.height;
			t++;
		}
		if (costumeInfo.star_count > 0)
		{
			totalHeight += star.height;
			t++;
		}

		// Stacks the visible cost icons centred on y 0: star first, then flower, then carrot going
		// up. Example: carrot and star costs with icons 40 high give a total of 80, t of 2,
		// partsHeight of 40 and an offset of (80 - 40) * 0.5 = 20. The star then sits at -20 and
		// the carrot at 20.
		partsHeight = totalHeight / t;

		totalHeight = (totalHeight - partsHeight) * 0.5f;

		if(costumeInfo.star_count > 0)
		{
			star.transform.localPosition= new Vector3(star.transform.localPosition.x, (n*partsHeight) - totalHeight, 0);
			star_text.text = costumeInfo.star_count.ToString();
			n++;
		}
		else
		{
			star.gameObject.SetActive(false);
			star_text.gameObject.SetActive(false);
		}
		
		if (costumeInfo.flower_count > 0)
		{
			flower.transform.localPosition = new Vector3(flower.transform.localPosition.x, (n * partsHeight) - totalHeight, 0);
			flower_text.text = costumeInfo.flower_count.ToString();
			n++;
		}
		else
		{
			flower.gameObject.SetActive(false);
			flower_text.gameObject.SetActive(false);
		}

		if (costumeInfo.carrot_count > 0)
		{
			carrot.transform.localPosition = new Vector3(carrot.transform.localPosition.x, (n * partsHeight) - totalHeight, 0);
			carrot_text.text = costumeInfo.carrot_count.ToString();
			n++;
		}
		else
		{
			carrot.gameObject.SetActive(false);
			carrot_text.gameObject.SetActive(false);
		}
	}

	public void CreateCostumeItem(CUIShop shop, RefCostumeInfo costumeInfo)
	{
		this.shopObject = shop;
		this.costumeInfo = costumeInfo;

		this.UpdateCostumeItem();
	}

	public void UpdateCostumeItem()
	{
		// This is a dictionary indexer keyed by id, so the id must be in the table; a null entry
		// skips the refresh.
		costumeInfo = CSingleton<CGameReferences>.Instance.ref_costume_info_list[costumeInfo.id];

		if (costumeInfo != null)
		{
			if (sprite_background != null)
				sprite_background.spriteName = "Shop_ItemBase_" + ((int)costumeInfo.item_state).ToString();
			
			this.updateText();
			this.updateImage();
			this.updateButton();
		}
	}

	public void OnClicked()
	{
		costumeInfo = CSingleton<CGameReferences>.Instance.ref_costume_info_list[costumeInfo.id];
		
		if (costumeInfo != null)
		{			
			if (costumeInfo.item_state == COSTUME_ITEM_STATE.RELEASE)
			{
				if (costumeInfo.IsAvailablePurchase())
				{
					// The state is set to PURCHASE and then to EQUIP, in that order. Skill totals
					// are then recomputed before the purchased popup is given the item id.
					costumeInfo.SetItemState(COSTUME_ITEM_STATE.PURCHASE);
					costumeInfo.SetItemState(COSTUME_ITEM_STATE.EQUIP);
					CSingleton<CGameReferences>.Instance.update_total_skill_info();
					
					CUIManager.get_uimanager().set_visible(UISTATE.SHOP_COSTUME_PURCHASED, true);
					
					CUIManager.get_uimanager().get_object(UISTATE.SHOP_COSTUME_PURCHASED).GetComponent<CUICostumePurchased>().set_item(costumeInfo.id);
				}
				else
				{
					// The purchase check failed, so the SHOP_HAVE_NOT_MONEY popup is shown and the
					// costume state stays unchanged.
					CUIManager.get_uimanager().set_visible(UISTATE.SHOP_HAVE_NOT_MONEY, true);
				}
			}
			else
				costumeInfo.SetItemState(COSTUME_ITEM_STATE.EQUIP);
		}
		
		// Runs after every click, including a refused purchase.
		if (shopObject != null)
			shopObject.on_toggle_tab();
	}
}

/*
 * Runs the costume shop screen. Awake finds child widgets by name, wires the close and share
 * buttons, the three tab toggles and an id sort on each grid; tab index 0, 1, 2 (cloth, hat, bell)
 * is cast straight to COSTUME_PARTS_TYPE, so the arrays and that enum must share one order. show
 * is called when the screen opens: it prepares a preview player dressed in equipped costumes,
 * fills material counts and bonus labels, then fills the active tab's grid. Tab changes go through
 * on_toggle_tab, which refreshes the counts and the list, and closing hides the screen and the
 * preview model.
 */
using UnityEngine;
using System.Collections.Generic;

public class CUIShop : MonoBehaviour
{
	/// <summary>
	/// Parallel arrays indexed by tab: 0 cloth, 1 hat, 2 bell.
	/// </summary>
	private UIGrid[] costume_grid_list;
	private UIScrollView[] costume_scrollview_list;
	private UIToggle[] costume_tab_list;
	private UILabel[] label_tab_title_list;

	private GameObject shop_player_object;
	private CPlayerCostume shop_player_costume_script;

	private GameObject button_close;
	private GameObject button_share;

	private UISprite sprite_carrot;
	private UISprite sprite_flower;
	private UISprite sprite_star;
	private UILabel label_carrot_count;
	private UILabel label_flower_count;
	private UILabel label_star_count;

	private UILabel label_added_score;
	private UILabel label_added_material;
	private UILabel label_added_magnetic_time;

	/// <summary>
	/// Keeps the first tab turning on after Awake silent in on_toggle_tab.
	/// </summary>
	private bool is_first;

	void Awake()
	{
		is_first = true;

		// == 닫기 버튼 ==
		button_close = CGameUtility.find_in( this.gameObject, "button_help_close");
		// The handler is passed by method name, so this string must match on_backbutton below.
		CGameUtility.add_button_event( button_close, this.gameObject, "on_backbutton");

		button_share = CGameUtility.find_in( this.gameObject, "button_share");
		CGameUtility.add_button_event( button_share, this.gameObject, "on_screen_share");

		sprite_carrot = CGameUtility.find_about_all_children( this.gameObject, "icon_carrot").GetComponent<UISprite>();
		sprite_flower = CGameUtility.find_about_all_children( this.gameObject, "icon_flower").GetComponent<UISprite>();
		sprite_star = CGameUtility.find_about_all_children( this.gameObject, "icon_star").GetComponent<UISprite>();
		label_carrot_count = CGameUtility.find_about_all_children( this.gameObject, "amount_carrot").GetComponent<UILabel>();
		label_flower_count = CGameUtility.find_about_all_children( this.gameObject, "amount_flower").GetComponent<UILabel>();
		label_star_count = CGameUtility.find_about_all_children( this.gameObject, "amount_star").GetComponent<UILabel>();

		label_added_score = CGameUtility.find_about_all_children( this.gameObject, "label_added_score").GetComponent<UILabel>();
		label_added_material = CGameUtility.find_about_all_children( this.gameObject, "label_added_material").GetComponent<UILabel>();
		label_added_magnetic_time = CGameUtility.find_about_all_children( this.gameObject, "label_added_magnetic_time").GetComponent<UILabel>();

		// == 코스튬 상점 ==

		// scrollview
		costume_scrollview_list = new UIScrollView[3];
		costume_scrollview_list[0] = CGameUtility.find_about_all_children( this.gameObject, "scrollview_cloth").GetComponent<UIScrollView>();
		costume_scrollview_list[1] = CGameUtility.find_about_all_children( this.gameObject, "scrollview_hat").GetComponent<UIScrollView>();
		costume_scrollview_list[2] = CGameUtility.find_about_all_children( this.gameObject, "scrollview_bell").GetComponent<UIScrollView>();

		// grid
		costume_grid_list = new UIGrid[3];
		costume_grid_list[0] = CGameUtility.find_about_all_children( this.gameObject, "grid_cloth").GetComponent<UIGrid>();
		// Each grid gets the id comparison below as its custom sort.
		costume_grid_list[0].onCustomSort = SortByCostumeId;
		costume_grid_list[1] = CGameUtility.find_about_all_children( this.gameObject, "grid_hat").GetComponent<UIGrid>();
		costume_grid_list[1].onCustomSort = SortByCostumeId;
		costume_grid_list[2] = CGameUtility.find_about_all_children( this.gameObject, "grid_bell").GetComponent<UIGrid>();
		costume_grid_list[2].onCustomSort = SortByCostumeId;

		// tab
		costume_tab_list = new UIToggle[3];
		costume_tab_list[0] = CGameUtility.find_about_all_children( this.gameObject, "tab_cloth").GetComponent<UIToggle>();
		// All three tabs share one handler, which works out the active tab by itself.
		costume_tab_list[0].onChange.Add( new EventDelegate(this.on_toggle_tab) );
		costume_tab_list[1] = CGameUtility.find_about_all_children( this.gameObject, "tab_hat").GetComponent<UIToggle>();
		costume_tab_list[1].onChange.Add( new EventDelegate(this.on_toggle_tab) );
		costume_tab_list[2] = CGameUtility.find_about_all_children( this.gameObject, "tab_bell").GetComponent<UIToggle>();
		costume_tab_list[2].onChange.Add( new EventDelegate(this.on_toggle_tab) );

		// title
		label_tab_title_list = new UILabel[3];
		label_tab_title_list[0] = CGameUtility.find_about_all_children( this.gameObject, "label_cloth_title").GetComponent<UILabel>();
		label_tab_title_list[1] = CGameUtility.find_about_all_children( this.gameObject, "label_hat_title").GetComponent<UILabel>();
		label_tab_title_list[2] = CGameUtility.find_about_all_children( this.gameObject, "label_bell_title").GetComponent<UILabel>();
	}

	//
	// 코스튬 정렬 함수
	//
	public static int SortByCostumeId( Transform a, Transform b )
	{
		// Both transforms must carry a CCostumeItem whose costumeInfo is set.
		CCostumeItem c_a = a.GetComponent<CCostumeItem>();
		CCostumeItem c_b = b.GetComponent<CCostumeItem>();

		// Culture-sensitive string compare, so "10" sorts before "9"; ids need
		// fixed-width digits to sort numerically.
		return string.Compare( c_a.costumeInfo.id, c_b.costumeInfo.id );
	}

	// ==== UI 이벤트 처리 ====

	///
	/// 상점 UI 닫기
	///
	void on_backbutton()
	{
		// Skill totals are recomputed before hiding; the preview model from show is only
		// deactivated, so the next show reuses it.
		CSingleton<CGameReferences>.Instance.update_total_skill_info();

		CUIManager.get_uimanager().set_visible( UISTATE.SHOP, false );

		shop_player_object.SetActive(false);
	}

	/// <summary>
	/// The preview is prepared first because the grid refresh path dresses
	/// shop_player_costume_script, which create_shop_player sets.
	/// </summary>
	public void show()
	{
		create_shop_player();

		update_materials();
		update_skill_info_ui();

		update_tab_list();
	}

	//  == 재화 ==
	///
	/// 아이템 갯수 보여줌
	///
	private void update_materials()
	{
		label_carrot_count.text = CGameManager.Instance.CurrentCarrot.ToString();
		label_flower_count.text = CGameManager.Instance.CurrentFlower.ToString();
		label_star_count.text = CGameManager.Instance.CurrentStar.ToString();

		// Lays out icon and count pairs left to right: 5 units after each icon and 15 before the
		// next icon. E.g. an icon 40 wide and a count 30 wide put the carrot count at 45 and the
		// flower icon at 90.
		float offset = 0f;
		sprite_carrot.transform.localPosition = new Vector3(offset, 0, 0);
		offset += sprite_carrot.width;
		offset += 5;
		label_carrot_count.transform.localPosition = new Vector3(offset, 0, 0);
		offset += label_carrot_count.width;
		offset += 15;
		sprite_flower.transform.localPosition = new Vector3(offset, 0, 0);
		offset += sprite_flower.width;
		offset += 5;
		label_flower_count.transform.localPosition = new Vector3(offset, 0, 0);
		offset += label_flower_count.width;
		offset += 15;
		sprite_star.transform.localPosition = new Vector3(offset, 0, 0);
		offset += sprite_star.width;
		offset += 5;
		label_star_count.transform.localPosition = new Vector3(offset, 0, 0);
		offset += label_star_count.width;
	}

	///
	/// 스킬 UI 갱신
	///
	public void update_skill_info_ui()
	{
		// Bonuses are fractions shown as percentages: 0.15 becomes 15 in the localized format
		// string.
		label_added_score.text = string.Format(Localization.Get("shop_bonus_score"), CGameManager.Instance.BonusScore * 100);
		label_added_material.text = string.Format(Localization.Get("shop_bonus_material"), CGameManager.Instance.BonusMaterial * 100);
		label_added_magnetic_time.text = string.Format(Localization.Get("shop_bonus_magnet_time"), CGameManager.Instance.BonusMagnetTime * 100);
	}

	// == 코스툠 상점 ==

	///
	/// 상점에 보여줄 플레이어 모델 생성
	///
	private void create_shop_player()
	{
		// The prefab is loaded from Resources once; later calls reuse the instance, dress it again
		// and reactivate it.
		if( shop_player_object == null )
		{
			string resource_name = string.Format( "Export/ui_objects/{0}", "shop_player");
			var rawObject = Resources.Load( resource_name );
			shop_player_object = Instantiate( rawObject ) as GameObject;
		}

		shop_player_costume_script = shop_player_object.GetComponent<CPlayerCostume>();
		if( shop_player_costume_script != null )
		{
			foreach( KeyValuePair<string, RefCostumeInfo> pair in CSingleton<CGameReferences>.Instance.ref_costume_info_list )
			{
				RefCostumeInfo costume_info = pair.Value;

				// Only costumes in EQUIP state are applied, one SetCostume per entry.
				if( costume_info != null && costume_info.item_state == COSTUME_ITEM_STATE.EQUIP )
				{
					shop_player_costume_script.SetCostume( costume_info.parts, costume_info.id );
				}
			}
		}

		if( shop_player_object.activeSelf == false )
		{
			shop_player_object.SetActive(true);
		}
	}

	/// <summary>
	/// Does nothing until create_shop_player has found a CPlayerCostume on the preview.
	/// </summary>
	public void set_player_costume( COSTUME_PARTS_TYPE parts, string costumeId )
	{
		if( shop_player_costume_script != null )
		{
			shop_player_costume_script.SetCostume( parts, costumeId );
		}
	}

	///
	/// 코스튬 아이템 리스트 업데이트
	///
	public void update_tab_list( bool is_refresh=false )
	{
		// The tabs must belong to toggle group 1; with no active toggle, nothing changes.
		UIToggle activeToggle = UIToggle.GetActiveToggle(1);
		if( activeToggle != null )
		{
			int count = costume_tab_list.Length;
			for( int i=0; i<count; i++ )
			{
				// The active tab loads its part's items and gets a brown title outline; every
				// other tab gets gray.
				if( costume_tab_list[i] == activeToggle && activeToggle.isActiveAndEnabled == true )
				{
					load_item_info( (COSTUME_PARTS_TYPE) i, is_refresh );

					if( label_tab_title_list[i] != null )
					{
						label_tab_title_list[i].effectColor = new Color( 168/255f, 100/255f, 19/255f );
					}
				}

				else
				{
					if( label_tab_title_list[i] != null )
					{
						label_tab_title_list[i].effectColor = new Color( 90/255f, 90/255f, 90/255f );
					}
				}
			}
		
		}
	}

	///
	/// 전달 된 코스튬 파츠에 맞는 아이템들을 목록에 표시
	public void load_item_info( COSTUME_PARTS_TYPE type, bool is_refresh=false )
	{
		// A grid with more than one child counts as built; with zero or one child, an item is
		// created for every costume of this part.
		bool is_created = false;

		// 해당 그리드에 그려진 아이템이 있는가
		if( costume_grid_list[(int)type] != null && costume_grid_list[(int)type].transform.childCount > 1 )
		{
			is_created = true;
		}

		// 새로 생성
		if( is_created == false )
		{
			foreach( KeyValuePair<string, RefCostumeInfo> pair in CSingleton<CGameReferences>.Instance.ref_costume_info_list )
			{
				// 코스튬 정보
				RefCostumeInfo costume_info = pair.Value;

				// parts equals type here, so (int)costume_info.parts below is the same grid index
				// as (int)type.
				if( costume_info != null && costume_info.parts == type )
				{
					// 그리드에 아이템 그리기
					GameObject itemInst = Instantiate( Resources.Load("Export/ui_objects/costume_item") ) as GameObject;

					if( itemInst != null )
					{
						// Each item is parented to the grid at zero position, no rotation and unit
						// scale, then filled from its costume info with this shop passed along.
						itemInst.transform.parent = costume_grid_list[(int)costume_info.parts].transform;
						itemInst.transform.localPosition = Vector3.zero;
						itemInst.transform.localRotation = Quaternion.identity;
						itemInst.transform.localScale = Vector3.one;

						CCostumeItem CCostume = itemInst.GetComponent<CCostumeItem>();
						if( CCostume != null )
						{
							CCostume.CreateCostumeItem( this, costume_info );
						}
					}
				}
			}
		}

		// 업데이트
		else
		{
			// The refresh branch updates every item and applies each equipped one to both the
			// preview and the in-game player costume, keeping the two in step.
			CCostumeItem[] item_list = costume_grid_list[(int)type].GetComponentsInChildren<CCostumeItem>();
			if( item_list.Length > 0 )
			{
				for( int i = 0 ; i < item_list.Length ; i++ )
				{
					item_list[i].UpdateCostumeItem();

					if( item_list[i].costumeInfo.item_state == COSTUME_ITEM_STATE.EQUIP )
					{
						shop_player_costume_script.SetCostume( item_list[i].costumeInfo.parts, item_list[i].costumeInfo.id );
						CGameManager.Instance.player_costume.SetCostume( item_list[i].costumeInfo.parts, item_list[i].costumeInfo.id );
					}
				}
			}
		}

		if( is_refresh == true && costume_scrollview_list[(int)type] != null )
		{
			// Only a refresh scrolls the list back to its start.
			costume_scrollview_list[(int)type].ResetPosition();
		}
	}

	///
	/// 코스튬 탭
	///
	public void on_toggle_tab()
	{
		Debug.Log( "on_toggle_tab" );

		update_materials();
		update_tab_list(false);

		// Both the toggle turning off and the one turning on raise this event; the click sound
		// plays only for the one turning on. A costume click calls this outside a toggle event
		// (no current toggle) and only refreshes.
		if( UIToggle.current == null || UIToggle.current.value == false )
		{
			return;
		}

		// The first turning-on event after Awake plays no sound; later ones play the button sound.
		if( is_first == true )
		{
			is_first = false;
			return;
		}

		CSoundUtility.play( CSoundManager.SOUND_ID.BUTTON );
	}

	public void on_screen_share()
	{
		// Android goes through the sharing proxy's permission check; other platforms take the
		// snapshot directly.
		if( Application.platform == RuntimePlatform.Android )
		{
			DRADAFEN_AOS_SocialSharingProxy.CheckPermission();
		}
		else
		{
			CGameManager.Instance.capture_manager.snapshot();
		}
	}
}

/*
 * Drives the continue popup. Each time the popup is enabled it rolls whether to show the plain
 * popup or the ad popup with a bonus. For a bonus it also rolls the currency and amount and fills
 * in the icon and label. Accepting hides the popup, shows an ad and adds any rolled bonus to the
 * game manager's totals. Cancelling or the back key hands over to the game-over UI.
 */
using UnityEngine;

public class CContinueUI : MonoBehaviour
{
    /// <summary>
    /// Mask applied to bonus_amount so the backing field never holds the plain value; the getter
    /// and setter XOR it in and out.
    /// </summary>
    private const int KEY_XOR = 19088743;

    private GameObject popup_object;
    private GameObject ad_popup_object;
    private GameObject bonus_object;

    private bool is_bonus_ad;
    private ITEM_TYPE bonus_type;
    public int bonus_amount
    {
        get
        {
            return m_bonus_amount ^ KEY_XOR;
        }
        set
        {
            m_bonus_amount = value ^ KEY_XOR;
        }
    }
    private int m_bonus_amount;

    private int bonus_popup_percent;
    private int[] bonus_material_type_rate;
    private float[] bonus_star_type_rate;
    private int bonus_material_amount_min;
    private int bonus_material_amount_max;
    
    void Awake()
    {
        this.popup_object = CGameUtility.find_in(this.gameObject, "popup_object");
        this.ad_popup_object = CGameUtility.find_in(this.gameObject, "ad_popup_object");
        this.bonus_object = CGameUtility.find_in(this.ad_popup_object, "bonus_object");

        CGameUtility.add_button_event(CGameUtility.find_about_all_children(this.popup_object, "button_ok"), this.gameObject, "on_ok");
        CGameUtility.add_button_event(CGameUtility.find_about_all_children(this.popup_object, "button_cancel"), this.gameObject, "on_cancel");
        CGameUtility.add_button_event(CGameUtility.find_about_all_children(this.ad_popup_object, "button_ok"), this.gameObject, "on_ok");
        CGameUtility.add_button_event(CGameUtility.find_about_all_children(this.ad_popup_object, "button_cancel"), this.gameObject, "on_cancel");

        // Odds and ranges used by OnEnable: a 30 in 100 chance of the ad popup, material weights
        // 25/50/25, six star weights summing to 100, and 1 to 10 units for non-star bonuses.
        this.bonus_popup_percent = 30;
        this.bonus_material_type_rate = new int[] { 25, 50, 25 };
        this.bonus_star_type_rate = new float[] { 50.25f, 24.5f, 15f, 8f, 2f, 0.25f };
        this.bonus_material_amount_min = 1;
        this.bonus_material_amount_max = 10;
    }

    private void on_ok()
    {
        CUIManager.get_uimanager().set_visible(UISTATE.POPUP_CONTINUE, false);
        
        CSingletonMonobehaviour<CUnityAdsManager>.Instance.show_ad();

        GoogleAnalytics.SendGameContinue();

        // Without the bonus roll, accepting only hides the popup, shows the ad and logs the
        // continue.
        if (this.is_bonus_ad == true)
        {
            switch (this.bonus_type)
            {
                case ITEM_TYPE.CARROT:
                    CSingletonMonobehaviour<CGameManager>.Instance.CurrentCarrot += this.bonus_amount;
                    CUIManager.get_uimanager().get_object(UISTATE.TOP_TITLE).GetComponent<CTopInfoUI>().update_carrot(CSingletonMonobehaviour<CGameManager>.Instance.CurrentCarrot);
                    break;
                case ITEM_TYPE.FLOWER:
                    CSingletonMonobehaviour<CGameManager>.Instance.CurrentFlower += this.bonus_amount;
                    CUIManager.get_uimanager().get_object(UISTATE.TOP_TITLE).GetComponent<CTopInfoUI>().update_flower(CSingletonMonobehaviour<CGameManager>.Instance.CurrentFlower);
                    break;
                case ITEM_TYPE.STAR:
                    CSingletonMonobehaviour<CGameManager>.Instance.CurrentStar += this.bonus_amount;
                    CUIManager.get_uimanager().get_object(UISTATE.TOP_TITLE).GetComponent<CTopInfoUI>().update_star(CSingletonMonobehaviour<CGameManager>.Instance.CurrentStar);
                    break;
                default:
                    break;
            }
        }
    }

    private void on_cancel()
    {
        CContinueUI.show_gameover_ui();
    }
    
    /// <summary>
    /// Reached by the back-key handler's SendMessage, since POPUP_CONTINUE is in its BACK list.
    /// </summary>
    private void on_backbutton()
    {
        this.on_cancel();
    }

    private void OnEnable()
    {
        // Reset first so a plain popup carries no bonus over from an earlier showing.
        this.bonus_type = ITEM_TYPE.CARROT;
        this.bonus_amount = 0;

        this.is_bonus_ad = false;
        // Integer Range excludes the upper bound, so this yields 1 to 100, and values 1 to 30
        // select the ad popup.
        int result = UnityEngine.Random.Range(1, 101);
        if (result <= this.bonus_popup_percent)
        {
            this.is_bonus_ad = true;
        }

        this.ad_popup_object.SetActive(this.is_bonus_ad);
        this.popup_object.SetActive(!this.is_bonus_ad);

        if (this.is_bonus_ad == true)
        {
            // calculate type
            int type_offset = 1;
            // Starting at 1 makes the exclusive upper bound the weight sum plus one: 1 + 25 + 50 +
            // 25 = 101, so rand spans 1 to 100.
            int type_max = 1;
            for (int i = 0; i < this.bonus_material_type_rate.Length; ++i)
            {
                type_max += this.bonus_material_type_rate[i];
            }
            int type_min = 0;
            int rand = UnityEngine.Random.Range(type_offset, type_max);
            // The cumulative thresholds are 25, 75 and 100; a roll of 30 passes the first and
            // stops at index 1. The index is cast straight to ITEM_TYPE, so the order of the
            // weights must follow the enum's numbering.
            for (int i = 0; i < this.bonus_material_type_rate.Length; ++i)
            {
                type_min += this.bonus_material_type_rate[i];
                if (rand <= type_min)
                {
                    this.bonus_type = (ITEM_TYPE)i;
                    break;
                }
            }

            // calculate amount
            if (this.bonus_type == ITEM_TYPE.STAR)
            {
                float type_offset2 = 0f;
                // Weights add up to 100, so the roll spans 0..100 and every value lands in a slot.
                float type_max2 = 0f;
                int target_star_type = 0;
                int[] target_star_amount = new int[] { 1, 2, 3, 4, 5, 10 };
                for (int i = 0; i < this.bonus_star_type_rate.Length; ++i)
                {
                    type_max2 += this.bonus_star_type_rate[i];
                }
                float type_min2 = 0;
                // Float Range includes both ends; a roll of 60 passes 50.25 and stops at 74.75,
                // index 1, which gives 2 stars from target_star_amount.
                float rand2 = UnityEngine.Random.Range(type_offset2, type_max2);
                for (int i = 0; i < this.bonus_star_type_rate.Length; ++i)
                {
                    type_min2 += this.bonus_star_type_rate[i];
                    if (rand2 <= type_min2)
                    {
                        target_star_type = i;
                        break;
                    }
                }
                this.bonus_amount = target_star_amount[target_star_type];
            }
            else
            {
                // The max is plus one because integer Range excludes its upper bound, giving 1 to
                // 10.
                this.bonus_amount = UnityEngine.Random.Range(this.bonus_material_amount_min, this.bonus_material_amount_max + 1);
            }

            // update ui
            UISprite material_icon = CGameUtility.find_in(this.bonus_object, "material_icon").GetComponent<UISprite>();
            switch (this.bonus_type)
            {
                case ITEM_TYPE.CARROT:
                    material_icon.spriteName = "Shop_Carrot 1";
                    break;
                case ITEM_TYPE.FLOWER:
                    material_icon.spriteName = "Shop_Flower 1";
                    break;
                case ITEM_TYPE.STAR:
                    material_icon.spriteName = "Shop_Star 1";
                    break;
                default:
                    break;
            }

            UILabel bonuse_label = CGameUtility.find_in(this.bonus_object, "label_amount").GetComponent<UILabel>();
            bonuse_label.text = "+" + this.bonus_amount.ToString();
        }
    }
    
    /// <summary>
    /// Static, so it needs no instance; it hides the continue popup, then calls enter on the
    /// CGameOverUI of the GAMEOVER object.
    /// </summary>
    public static void show_gameover_ui()
    {
        CUIManager.get_uimanager().set_visible(UISTATE.POPUP_CONTINUE, false);
        CUIManager.get_uimanager().get_object(UISTATE.GAMEOVER).GetComponent<CGameOverUI>().enter();
    }
}

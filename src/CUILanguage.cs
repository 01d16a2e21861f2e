/*
 * Shows a language picker. Awake wires the OK button to hide the panel, finds the grid and fills a
 * fixed list of thirteen languages. Each time the panel is enabled, it builds one button per
 * language into the grid if the grid is still empty. It then repositions the grid and selects the
 * user's current language.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// index equals the entry's position in language_info_list, as set in Awake.
/// </summary>
[System.Serializable]
public struct LanguageInfo
{
	public int index;
	public string id;
	public string name;
	
	public LanguageInfo(int idx, string id, string name)
	{
		index = idx;
		this.id = id;
		this.name = name;
	}
}

public class CUILanguage : MonoBehaviour
{
	private GameObject button_ok;
	private UIGrid language_grid;
	private List<LanguageInfo> language_info_list = new List<LanguageInfo>();
	private List<CLanguageButton> language_button_list = new List<CLanguageButton>();
	
	void Awake()
	{
		button_ok = CGameUtility.find_about_all_children(gameObject, "button_ok");	
		CGameUtility.add_button_event(button_ok, gameObject, "on_backbutton");
		
		language_grid = CGameUtility.find_about_all_children(gameObject, "language_grid").GetComponent<UIGrid>();
		
		language_info_list.Add(new LanguageInfo(0, "EN", "English"));
		language_info_list.Add(new LanguageInfo(1, "KR", "한국어"));
		language_info_list.Add(new LanguageInfo(2, "FR", "Français"));
		language_info_list.Add(new LanguageInfo(3, "DE", "Deutsch"));
		language_info_list.Add(new LanguageInfo(4, "IT", "Italiano"));
		language_info_list.Add(new LanguageInfo(5, "ES", "Español"));
		language_info_list.Add(new LanguageInfo(6, "PT", "Português"));
		language_info_list.Add(new LanguageInfo(7, "JA", "日本語"));
		language_info_list.Add(new LanguageInfo(8, "ZH_CN", "中国简体"));
		language_info_list.Add(new LanguageInfo(9, "ZH_TW", "中国传统"));
		language_info_list.Add(new LanguageInfo(10, "RU", "Россия"));
		language_info_list.Add(new LanguageInfo(11, "IN", "भारतीय"));
		language_info_list.Add(new LanguageInfo(12, "AR", "العربية"));

	}
	
	private void on_backbutton()
	{
		CUIManager.get_uimanager().set_visible(UISTATE.LANGUAGE, false);
	}
	
	private void OnEnable()
	{
		load_language_list();
	}
	
	private void load_language_list()
	{
		if (language_grid != null)
		{
			int transform_count = language_grid.transform.childCount;

			// Buttons are created only when the grid has no children, so re-enabling the panel
			// reuses the existing buttons instead of adding duplicates.
			if (transform_count == 0)
			{
				for (int index = 0; index < language_info_list.Count; ++index)
				{
					GameObject prefab = Instantiate(Resources.Load("Export/ui_objects/language_button")) as GameObject;
					
					if (prefab != null)
					{
						// Parenting each button and then resetting its local position, rotation
						// and scale makes it take the grid's transform before Reposition lays the
						// buttons out.
						prefab.transform.parent = language_grid.transform;
						prefab.transform.localPosition = Vector3.zero;
						prefab.transform.localRotation = Quaternion.identity;
						prefab.transform.localScale = Vector3.one;
						
						CLanguageButton button = prefab.GetComponent<CLanguageButton>();
						
						if (button != null)
						{
							button.update_title(language_info_list[index]);
							language_button_list.Add(button);
						}
					}
				}
			}
			
			language_grid.Reposition();
			
			if (language_button_list.Count > 0)
			{
				// The owner's language value is used directly as a list position, e.g. 2 selects
				// the third button, Français.
				language_button_list[CSingleton<CUserManager>.Instance.owner.language].select();
			}
		}
	}
}

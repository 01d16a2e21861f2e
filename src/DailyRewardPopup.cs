using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The popup of prefab DailyReward/Prefabs/DailyRewardPopup: its DailyReward children, in order,
/// show the days; the child button_confirm appears when the received day's animation is over and
/// closes the popup.
/// </summary>
public class DailyRewardPopup : MonoBehaviour
{
	private GameObject button_confirm;

	void Awake()
	{
		button_confirm = CGameUtility.find_about_all_children(gameObject, "button_confirm");
		CGameUtility.add_button_event(button_confirm, gameObject, "on_confirm");
		set_confirm_button(false);
	}

	// Days before target_index are already received; target_index is received now.
	public void show_popup(int target_index)
	{
		DailyReward[] days = GetComponentsInChildren<DailyReward>(true);
		List<DailyRewardInfo> infos = DRADAFEN_DailyRewardManager.Instance.RewardInfoList;

		for (int i = 0; i < days.Length && i < infos.Count; ++i)
		{
			if (infos[i] != null)
				days[i].set_daily_reward(i == target_index, i < target_index, infos[i].reward_sprite_name, infos[i].reward_amount, i + 1);
		}

		days[target_index].show_receive_reward_animation();
	}

	public void set_confirm_button(bool flag)
	{
		if (button_confirm != null)
			button_confirm.SetActive(flag);
	}

	private void on_confirm()
	{
		Destroy(gameObject);
	}
}

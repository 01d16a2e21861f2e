using System;

/// <summary>
/// One day of the daily reward: what the popup shows and what receiving it does.
/// </summary>
public class DailyRewardInfo
{
	public string reward_name;
	public int reward_amount;
	public string reward_sprite_name;
	public Action<ReceiveReward> reward_action;
}

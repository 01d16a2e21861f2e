/*
 * Fills one day's cell in the reward popup (check mark, background, icon, amount and day label)
 * and plays the check-mark animation for the day being granted. When the tween ends, it switches
 * the background to the received look and re-enables the popup's confirm button through the
 * manager.
 */
using UnityEngine;

public class DailyReward : MonoBehaviour {

    public UISprite sprite_check;
    public UISprite sprite_icon;
    public UILabel label_amount;
    public UILabel label_day;

    UISprite sprite_background;

    void Awake ()
    {
        // The background is the UISprite on this same object; every use is null-checked.
        sprite_background = this.gameObject.GetComponent<UISprite>();
    }

    public void set_daily_reward(bool is_target, bool already_check, string icon_name, int amount, int day)
    {
        // is_target -> 타겟 보상일 경우
        if (is_target)
        {
            if (sprite_check != null)
            {
                // The target cell's check is scaled to 3 without changing its active state; this
                // is the start size the receive tween shrinks to 1.
                sprite_check.transform.localScale = new Vector3(3, 3, 1);
            }
        }
        else
        {
            if (sprite_check != null)
            {
                // Other cells show the check only if that day was already received.
                sprite_check.gameObject.SetActive(already_check);
            }
        }

        // already_check -> 이미 받은 보상일 경우
        if (already_check)
        {
            if (sprite_background != null)
            {
                sprite_background.spriteName = "daily_reward_day_bg_off";
            }
        }
        else
        {
            if (sprite_background != null)
            {
                sprite_background.spriteName = "daily_reward_day_bg_on";
            }
        }

        // reward_icon -> 리워드 아이콘
        if (sprite_icon != null)
        {
            sprite_icon.spriteName = icon_name;
        }

        // reward_amount -> 리워드 수량
        if (label_amount != null)
        {
            // For example, amount 5 shows "X 5", and day 3 shows "3 day" below.
            label_amount.text = "X " + amount.ToString();
        }

        // reward_day -> 리워드 일차
        if (label_day != null)
        {
            label_day.text = day.ToString() + " day";
        }
    }

    public void show_receive_reward_animation()
    {
        if (sprite_check != null)
        {
            float duration = 0.15f;
            // Scales the check to 1 over 0.15 s after a 0.5 s delay; the curve overshoots to 1.2
            // at 70% of the time, then settles to 1.
            TweenScale tween_check_scale = TweenScale.Begin(sprite_check.gameObject, duration, new Vector3(1, 1, 1));
            tween_check_scale.delay = 0.5f;
            tween_check_scale.animationCurve = new AnimationCurve 
                (
                 new Keyframe(0f, 0f, 0f, 1f), 
                 new Keyframe(0.7f, 1.2f, 1f, 1f), 
                 new Keyframe(1f, 1f, 1f, 0f) 
                );
            // The callback is bound by its method name as a string, so renaming
            // on_animation_complete silently breaks it.
            tween_check_scale.onFinished.Add (new EventDelegate (this, "on_animation_complete"));
        }
    }

    private void on_animation_complete()
    {
        if (sprite_background != null)
        {
            sprite_background.spriteName = "daily_reward_day_bg_off";
        }

        // Relies on the manager's daily_reward_popup, which ShowRewardUI assigns.
        DRADAFEN_DailyRewardManager.Instance.daily_reward_popup.set_confirm_button(true);
    }
}

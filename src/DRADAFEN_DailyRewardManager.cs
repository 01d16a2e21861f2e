/*
 * Grants at most one daily reward per calendar day of the month, using the day from a network time
 * response as the final check. CheckDailyReward first compares the stored day with the local UTC
 * day. If they differ, it marks the loading step and requests network time. The response handler
 * raises action_check_completed, stores the response text and hooks ShowPopup to the end of
 * loading. ShowPopup then checks the network day against the stored day, and get_daily_reward
 * shows the popup, runs the reward action and advances the stored index. All progress is kept as
 * strings in SecurePrefs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public struct ReceiveReward
{
    public int reward_number;
    public ReceiveReward(int number)
    {
        this.reward_number = number;
    }
}

public class DRADAFEN_DailyRewardManager : MonoBehaviour {

    /// <summary>
    /// Cached singleton; Instance first searches the scene and, if none is found, creates a new
    /// GameObject carrying this component.
    /// </summary>
    private static DRADAFEN_DailyRewardManager instance;
    public static DRADAFEN_DailyRewardManager Instance {
        get {
            if (null == instance)
            {
                instance = GameObject.FindObjectOfType(typeof(DRADAFEN_DailyRewardManager)) as DRADAFEN_DailyRewardManager; // 존재 여부 파악
                
                if (null == instance) // 여전히 없다면
                {
                    GameObject obj = new GameObject (typeof (DRADAFEN_DailyRewardManager).Name);
                    instance = obj.AddComponent<DRADAFEN_DailyRewardManager> ();
                }
            }
            return instance;
        }
    }

    /// <summary>
    /// Indexed by the stored count: entry N is granted on the (N+1)th rewarded day, and its
    /// reward_action receives N.
    /// </summary>
    public List<DailyRewardInfo> RewardInfoList = new List<DailyRewardInfo>();
    /// <summary>
    /// Raised both when no fetch is needed and when the HTTP response arrives, including a failed
    /// one.
    /// </summary>
    public event Action action_check_completed;

    [HideInInspector]
    public DailyRewardPopup daily_reward_popup;

    private string network_time;
    private const long REWARD_PERIOD_TIME = 86400; // 1 days

    private Transform root_transform;

    /// <summary>
    /// Values under these keys are strings parsed with int.Parse, with "0" as the default meaning
    /// no reward has been received yet.
    /// </summary>
    private const string LAST_REWARD_RECEIVED_TIME_KEY = "last_reward_received_time_key";
    private const string LAST_REWARD_RECEIVED_DAY_KEY = "last_reward_received_day_key";
    private const string LAST_REWARD_RECEIVED_COUNT_KEY = "last_reward_received_count_key";
    public bool has_daily_reward;
    [HideInInspector]
    public bool is_checking;

    void Awake () {

        is_checking = false;
        has_daily_reward = false;
    }

    public void get_current_network_time()
    {
        is_checking = true;

        string url = "http://www.timeapi.org/utc/now";

        WWWHelper httpreq = WWWHelper.Instance;
        httpreq.OnHttpRequest += OnHttpRequest;
        httpreq.get(100, url);
    }


    private void OnHttpRequest(int id, WWW www)
    {
        // The event fires before the error check, so listeners continue even if the request
        // failed; on error network_time is not updated and ShowPopup is never hooked.
        is_checking = false;

        if (action_check_completed != null)
            action_check_completed();

        if(www.error != null)
        {
            Debug.Log("[Error] " + www.error);
            return;
        }

        this.network_time = www.text;

        CUIManager.get_uimanager().get_object(UISTATE.LOADING).GetComponent<CUILoading>().action_loading_end += ShowPopup;
    }

    public void CheckDailyReward(Transform root_transform)
    {
        this.root_transform = root_transform;

        // Only the day of the month is compared, so a stored 15 matches the 15th of any month and
        // skips the fetch.
        int last_reward_received_day = int.Parse(SecurePrefs.Instance.GetString(LAST_REWARD_RECEIVED_DAY_KEY, "0"));
        int today = System.DateTime.UtcNow.Day;
        if (last_reward_received_day == 0 || last_reward_received_day != today) {
            CUIManager.get_uimanager().get_object(UISTATE.LOADING).GetComponent<CUILoading>().set_loading_step(CUILoading.LOADING_STEP.DAILY_REWARD);
            get_current_network_time();
        }
        else
        {
            if (action_check_completed != null)
                action_check_completed();
        }
    }

    #region Reward
    public void ShowPopup()
    {
        // Unhooks itself first, so one response leads to at most one popup.
        CUIManager.get_uimanager().get_object(UISTATE.LOADING).GetComponent<CUILoading>().action_loading_end -= ShowPopup;


        if (is_exist_popup())
            return;


        if (IsReceptibleReward())
        {
            get_daily_reward();
        }
    }

    public void get_daily_reward()
    {
        // The stored count is the index of the next reward to grant, not the number already
        // granted.
        int last_reward_count = int.Parse(SecurePrefs.Instance.GetString(LAST_REWARD_RECEIVED_COUNT_KEY, "0"));

        ShowRewardUI(last_reward_count);

        if (RewardInfoList [last_reward_count] != null)
        {
            RewardInfoList [last_reward_count].reward_action(new ReceiveReward(last_reward_count));
        }

        // 최종 리워드일 경우 처음으로 리셋
        if (last_reward_count + 1 >= RewardInfoList.Count)
        {
            // Wraps after the last entry: with 7 entries, count 6 gives 6+1 >= 7 and resets to 0,
            // while count 3 becomes 4.
            last_reward_count = 0;
        }
        else
        {
            last_reward_count++;
        }

        SecurePrefs.Instance.SetString(LAST_REWARD_RECEIVED_COUNT_KEY, last_reward_count.ToString());
    }

    private bool is_exist_popup()
    {
        // Finds an open popup by its instantiated clone name anywhere under the root anchor, so a
        // second popup is not stacked.
        GameObject pop_up_box = CGameUtility.find_about_all_children(CUIManager.get_uimanager().root_anchor.gameObject, "DailyRewardPopup(Clone)");

        if (pop_up_box != null)
        {
            return true;
        }

        return false;
    }

    public bool IsReceptibleReward()
    {
        int last_reward_count = int.Parse(SecurePrefs.Instance.GetString(LAST_REWARD_RECEIVED_COUNT_KEY, "0"));
        int last_reward_received_day = int.Parse(SecurePrefs.Instance.GetString(LAST_REWARD_RECEIVED_DAY_KEY, "0"));

        // Takes the two characters at indices 8 and 9 as the day; in text shaped like
        // YYYY-MM-DD..., these hold DD.
        int network_day = int.Parse(network_time.Substring(8, 2));

        // Refuses when the stored index is past the list, e.g. count 7 with only 6 entries.
        if(RewardInfoList.Count < last_reward_count + 1)
            return false;

        // The day is saved here, before the reward is granted, so a second call on the same day
        // returns false.
        if (network_day != last_reward_received_day) // 1일마다 리워드 획득 가능
        {
            // 마지막 리워드 획득일 수정
            SecurePrefs.Instance.SetString(LAST_REWARD_RECEIVED_DAY_KEY, network_day.ToString());
            return true;
        }

        return false;
    }
    #endregion

    public void GetTestReward()
    {
        if (is_exist_popup())
            return;

        // Clears the stored day and grants the next reward directly, without any time check, using
        // the same wrap rule as get_daily_reward.
        SecurePrefs.Instance.SetString(LAST_REWARD_RECEIVED_DAY_KEY, "0");
        int last_reward_count = int.Parse(SecurePrefs.Instance.GetString(LAST_REWARD_RECEIVED_COUNT_KEY, "0"));

        ShowRewardUI(last_reward_count);

        if (RewardInfoList [last_reward_count] != null)
        {
            RewardInfoList [last_reward_count].reward_action(new ReceiveReward(last_reward_count));
        }

        // 최종 리워드일 경우 처음으로 리셋
        if (last_reward_count + 1 >= RewardInfoList.Count)
        {
            last_reward_count = 0;
        }
        else
        {
            last_reward_count++;
        }

        SecurePrefs.Instance.SetString(LAST_REWARD_RECEIVED_COUNT_KEY, last_reward_count.ToString());
    }


    #region UI
    private void ShowRewardUI(int target_index)
    {
        // The popup is parented to root_transform, which CheckDailyReward sets, so that call must
        // come first; then its scale and position are reset.
        GameObject popup = Instantiate(Resources.Load("DailyReward/Prefabs/DailyRewardPopup")) as GameObject;
        if (popup != null)
        {
            popup.transform.parent = root_transform;
            popup.transform.localScale = Vector3.one;
            popup.transform.localPosition = Vector3.zero;

            // Kept public so each DailyReward cell can re-enable the confirm button once its
            // animation ends.
            daily_reward_popup = popup.GetComponent<DailyRewardPopup>();
            if (daily_reward_popup != null)
            {
                daily_reward_popup.show_popup(target_index);
            }
        }
    }
    #endregion
}

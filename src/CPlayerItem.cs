/*
 * Runs the timed magnet item. StartItem resets any running magnet, sets its duration, shows the
 * effect object, starts the score UI countdown and plays a sound. Update then counts elapsed time
 * and reports what remains; at the end it reports 0 and resets. The magnet counts as active
 * exactly when MagnetEffectObject is active, which is also what CItemMagnet checks.
 */
using UnityEngine;

public class CPlayerItem : MonoBehaviour
{

    public const double MAGNET_ACTIVE_TIME = 5d;                  // 자석은 5초동안 유지   

    public GameObject MagnetEffectObject = null;                    // "자석"이펙트 오브젝트를 담당할 오브젝트
    private ITEM_TYPE mItemType;                                    // 특정버프를 담당하는 CPlayerItem인지 업데이트시 구분하기위한 변수
    private double mItemValue = 0;                                  // 아이템이 유지될 시간값  

    private float mItemElapsedValue = 0f;                           // 아이템의 경과시간

    public void StartItem(ITEM_TYPE type)
    {
        // Picking up a magnet while one is running restarts the timer from zero at full length.
        init_item_info();

        mItemType = type;

        switch (mItemType)
        {
            case ITEM_TYPE.MAGNET:

                // The extra time scales the base, so a BonusMagnetTime of 0.2 gives 5 + 1 = 6
                // seconds.
                double addExtraTime =  MAGNET_ACTIVE_TIME * CSingletonMonobehaviour<CGameManager>.Instance.BonusMagnetTime;                              // 팻지의 추가 설정값                         
                mItemValue = MAGNET_ACTIVE_TIME + addExtraTime;                
                if (MagnetEffectObject != null) { MagnetEffectObject.SetActive(true); }                                //1.자석이펙트 보여주기

                CSingletonMonobehaviour<CGameManager>.Instance.score_ui.update_magnet_time(true, (float)mItemValue);                                              //2.스코어UI에서 초표시기능 활성화               

                CSoundUtility.play(CSoundManager.SOUND_ID.ITEM_MAGNETIC);                                                  //3.자석 발동 사운드 재생
                break;
        }
    }

    

    public void init_item_info()
    {
        mItemElapsedValue = 0;                                              //1-1.시간 경과값 초기화
        CSoundUtility.stop(CSoundManager.SOUND_ID.ITEM_MAGNETIC);           //1-2.시간 경과값 초기화시 찌찌직 사운드 멈추기

        if (MagnetEffectObject != null && MagnetEffectObject.activeSelf)
        {
            MagnetEffectObject.SetActive(false);                                 //2.초기화시 이펙트 제거
        }

    }

    /// <summary>
    /// With no effect object assigned, the magnet never counts as active, so Update never ticks and
    /// items are not pulled.
    /// </summary>
    public bool is_item_available(ITEM_TYPE item_type)
    {
        switch (item_type)
        {
            case ITEM_TYPE.MAGNET:
                if (MagnetEffectObject != null && MagnetEffectObject.activeSelf)
                {
                    return true;
                }
                return false;
        }
        return false;
    }

    void Update()
    {

        if (!is_item_available(mItemType))                              //1. 특정아이템구분자별로 업데이트(자석)
        {
            return;
        }

        switch (mItemType)
        {
            case ITEM_TYPE.MAGNET:

                // Elapsed time grows by frame time until it reaches mItemValue. The next frame
                // then zeroes the UI and hides the effect, which stops Update's work.
                if (mItemElapsedValue < mItemValue)
                {
                    mItemElapsedValue += Time.deltaTime;
                    CSingletonMonobehaviour<CGameManager>.Instance.score_ui.update_magnet_time(false, (float)mItemValue - mItemElapsedValue);
                }
                else
                {
                    CSingletonMonobehaviour<CGameManager>.Instance.score_ui.update_magnet_time(false, 0);
                    init_item_info();
                }
                break;
        }
    }
}

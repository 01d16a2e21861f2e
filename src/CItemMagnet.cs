/*
 * Pulls this object toward the player while the magnet item is active, once it is within two
 * units.
 */
using UnityEngine;

public class CItemMagnet : MonoBehaviour {
    private Transform mTarget;
    private float distance = 2f;   // 이 값 이하면 쭉 빨려간다
	private bool waitCalled=false;
	  
	// Use this for initialization
	void Start () {
        mTarget = CSingletonMonobehaviour<CGameManager>.Instance.player_movement.transform;
	}

    void MoveToTarget()
    {
        // Comparing squared distances avoids a square root. The Lerp step is SmoothStep of frame
        // time over 0.1 s: at 60 fps this covers about 0.15 of the remaining gap per frame, and
        // any frame of 0.1 s or longer snaps the object onto the player.
        float _mag_dis = distance * distance;

        Vector3 deltaPos = mTarget.transform.position - this.transform.position;  
        float mboDis = deltaPos.sqrMagnitude;
        if (mboDis <= _mag_dis)
        {
            transform.position = Vector3.Lerp(transform.position, mTarget.transform.position, Mathf.SmoothStep(0f, 2.0f, Time.deltaTime / 0.1f));
        }

        Debug.DrawLine(this.transform.position, Vector3.MoveTowards(this.transform.position, mTarget.transform.position, distance), Color.red);
    }
	// Update is called once per frame
	void Update () {
        if (!CSingletonMonobehaviour<CGameManager>.Instance.player_item.is_item_available(ITEM_TYPE.MAGNET))
        {
            return;
        }

        // 플레이어의 근처로 오면, 플레이어에게로 이동
        MoveToTarget();
	}
}

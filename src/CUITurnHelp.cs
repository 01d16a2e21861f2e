/*
 * Turn-help popup: ShowImage reveals one of three images by index with an OK button, and OnOk
 * resumes the paused tutorial turn.
 */
using UnityEngine;

public class CUITurnHelp : MonoBehaviour
{
	private GameObject m_GameObj1;
	private GameObject m_GameObj2;
	private GameObject m_GameObj3;

	private GameObject m_ButtonOk;

	public void ShowImage( int nIndex )
	{
		m_ButtonOk = CGameUtility.find_in( this.gameObject, "button_touch");
		CGameUtility.add_button_event( m_ButtonOk, this.gameObject, "OnOk");
		m_GameObj1 = CGameUtility.find_in( this.gameObject, "img_1");
		m_GameObj2 = CGameUtility.find_in( this.gameObject, "img_2");
		m_GameObj3 = CGameUtility.find_in( this.gameObject, "img_3");

		m_GameObj1.SetActive(false);
		m_GameObj2.SetActive(false);
		m_GameObj3.SetActive(false);

		Vector3 vtTemp = m_ButtonOk.transform.localPosition;
		// Index 0, 1 or 2 shows img_1, img_2 or img_3 and moves the button to y = -300; any other
		// index hides all three and leaves the button in place.
		switch( nIndex )
		{
		case 0:
			vtTemp.y = -300f;
			m_GameObj1.SetActive(true);
			break;
		case 1:
			vtTemp.y = -300f;
			m_GameObj2.SetActive(true);
			break;
		case 2:
			vtTemp.y = -300f;
			m_GameObj3.SetActive(true);
			break;
		}

		m_ButtonOk.transform.localPosition = vtTemp;
	}

	public void OnOk()
	{
		// Acts only while time is stopped, then resumes movement, reverses the scroll and counts
		// the turn.
		if( Time.timeScale == 0f )
		{
			CGameManager.Instance.player_movement.ResumeMovementTutorial();
			CGameManager.Instance.player_movement.scroll_object.invert_direction();
			CGameManager.Instance.player_movement.plus_turn_count();
		}

	}
}

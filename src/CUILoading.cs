/*
 * Drives the loading screen gauge through ordered steps. set_loading_step ignores any step earlier
 * than the current one. Reaching END schedules on_backbutton one second later, which hides the
 * screen, raises action_loading_end and clears the main menu's is_login flag.
 */
using UnityEngine;
using System;

public class CUILoading : MonoBehaviour
{
    public enum LOADING_STEP
    {
        NONE = 0,
        LOGIN,
        USERDATA,
        TOPSCORE,
        DAILY_REWARD,
        END
    }

    public LOADING_STEP current_loading_step;

    private UISlider slider_object;
    private UILabel label_loading;

    public event Action action_loading_end;

    void Awake()
    {
        slider_object = CGameUtility.find_about_all_children(gameObject, "LoadingGauge").GetComponent<UISlider>();
        label_loading = CGameUtility.find_about_all_children(gameObject, "label_loading").GetComponent<UILabel>();
    }

    /// <summary>
    /// Repeating the current step is allowed and applies the same value again; only a smaller step
    /// is dropped.
    /// </summary>
    public void set_loading_step(LOADING_STEP step)
    {
        if (step < current_loading_step)
            return;

        if (slider_object != null)
        {
            current_loading_step = step;
			// Divides by END, the fifth step, e.g. USERDATA (2) gives 0.4 and END gives 1.0.
			slider_object.value = ((float) current_loading_step / (float) LOADING_STEP.END);
		}

        if (current_loading_step == LOADING_STEP.END)
        {
            // Invoke finds the method by its name, so renaming on_backbutton breaks this delayed
            // call.
            Invoke("on_backbutton", 1.0f);
        }
    }

	void Update()
	{
	}
	
	private void on_backbutton()
	{
		if (current_loading_step == LOADING_STEP.END)
		{
			CUIManager.get_uimanager().set_visible(UISTATE.LOADING, false);
		}
		
		if (action_loading_end != null)
		{
			action_loading_end();
		}
		
		CUIManager.get_uimanager().get_object(UISTATE.MAIN_MENU).GetComponent<CMainMenuUI>().is_login = false;
	}
}

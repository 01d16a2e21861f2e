/*
 * Tracks, per UI state, whether that page's text has been translated. A page counts as translated
 * only after translate_completed is called for it. reset forgets every page, so each one reports
 * not updated again. Awake sets the language code to KOR.
 */
using UnityEngine;
using System.Collections.Generic;

public class CTranslationManager : CSingletonMonobehaviour<CTranslationManager>
{
	//UI 변경시 업데이트
    private Dictionary<UISTATE, TRANSLATION_STATE> page_states;

    private enum TRANSLATION_STATE
    {
        NEED_UPDATE,
        UPDATED,
    }

    private static string DEFAULT_LANGUAGE_CODE = "KOR";
    public string current_language_code { get; private set; }
    #region MonoBehaviour
    void Awake()
    {
        page_states = new Dictionary<UISTATE, TRANSLATION_STATE>();
        current_language_code = DEFAULT_LANGUAGE_CODE;
    }
    #endregion
    public void reset()
    {
        page_states.Clear();
    }
    /// <summary>
    /// A page that was never recorded returns false, the same as one not marked UPDATED.
    /// </summary>
    public bool is_updated(UISTATE state)
    {
        if (!page_states.ContainsKey(state))
            return false;
            
        return (page_states[state] == TRANSLATION_STATE.UPDATED);
    }

    public void translate_completed(UISTATE state)
    {
        if (!page_states.ContainsKey(state))
        {
            page_states.Add(state, TRANSLATION_STATE.UPDATED);
            return;
        }
        
        page_states[state] = TRANSLATION_STATE.UPDATED;      
    }
}

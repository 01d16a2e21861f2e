/*
 * Represents one entry in a language list. update_title stores a LanguageInfo and shows its name.
 * When this button's toggle becomes the active one in toggle group 12, select writes the language
 * index to the saved user data and switches the localization language.
 */
using UnityEngine;

public class CLanguageButton : MonoBehaviour
{
    private UILabel label_language;
    private UIToggle toggle_button;

    private LanguageInfo language_info; 

    void Awake ()
    {
        // Find Label Component.
        label_language     = CGameUtility.find_about_all_children(gameObject, "label_language").GetComponent<UILabel>();

        toggle_button = gameObject.GetComponent<UIToggle>();
    }

    public void update_title( LanguageInfo language_info )
    {
        this.language_info = language_info;

        // Label text load from language data.
        if( label_language != null )
        {
            label_language.text = this.language_info.name;
        }
    }

    public void select()
    {
        CUserManager.Instance.owner.language = language_info.index; 
        CSaveFileManager.Instance.save( CUserManager.Instance.owner.ToString() ); 
        
        toggle_button.Set(true);
        
        Localization.language = language_info.id;
    }

    public void on_select( bool is_on )
    {
         // Only the toggle now active in group 12 acts, so the callback fired for the button being
         // switched off does nothing.
         UIToggle active_toggle = UIToggle.GetActiveToggle( 12 );

         if (active_toggle != null && active_toggle == toggle_button)
        {
            select();
        }
    }
}

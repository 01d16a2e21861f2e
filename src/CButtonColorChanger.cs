/*
 * Switches the UISprite on the same GameObject between two sprite names. initialize must run
 * first; it stores the on name at index 0 and the off name at 1.
 */
using UnityEngine;

public class CButtonColorChanger : MonoBehaviour
{
	private UISprite bg;
	private System.Collections.Generic.List<string> sprite_names;
	
	void Awake()
	{
		bg = GetComponent<UISprite>();
	}
	
	public void initialize( string name_on, string name_off )
	{
		sprite_names = new System.Collections.Generic.List<string>();
		sprite_names.Add( name_on );
		sprite_names.Add( name_off );
	}
	
	public void turn_on()
	{
		bg.spriteName = sprite_names[0];
	}
	
	public void turn_off()
	{
		bg.spriteName = sprite_names[1];
	}
}

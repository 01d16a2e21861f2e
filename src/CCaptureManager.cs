/*
 * Takes and shares screenshots. snapshot turns on the capture UI and the scene objects and puts
 * every equipped costume on player_costume. Two seconds later, capture_in_shop renders each
 * capture camera into one shared RenderTexture, writes the result as screen.png in the documents
 * folder and starts PostScreenshot. At the end of that frame PostScreenshot shares the picture and
 * then calls ResetState, which hides the UI and objects again. On Android it reads screen.png
 * back; on other platforms it reads the screen. Awake also calls ResetState, so both start hidden.
 */
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class CCaptureManager : MonoBehaviour
{
	public GameObject UI_Object;
	/// <summary>
	/// The cameras render in array order into render_texture; ReadPixels in capture reads through
	/// the first element's target texture.
	/// </summary>
	[SerializeField]	private Camera[] camera_list_for_capture;
	/// <summary>
	/// Created once in Awake at the screen size of that moment and reused by every capture; capture
	/// also makes it the texture shown by polaroid_picture.
	/// </summary>
	private RenderTexture render_texture;
	private GameObject polaroid_cover;
	private UITexture polaroid_picture;

	private GameObject game_objects;
	public CPlayerCostume player_costume;
	/// <summary>
	/// Suffix for files written by the A key in Update; it grows by one per press.
	/// </summary>
	private int count;

	void Awake()
	{
		// The 24 is the depth buffer bit count.
		render_texture = new RenderTexture(Screen.width, Screen.height, 24);
		this.game_objects = CGameUtility.find_in(this.gameObject, "objects");

		ResetState();
	}

	public void snapshot()
	{
		MNP.ShowPreloader("LOADING", "LOADING...");

		if (UI_Object != null)
			UI_Object.SetActive(true);

		if (this.game_objects != null)
		{
			this.game_objects.SetActive(true);

			// Walks every entry in the reference costume table and skips null entries and anything
			// not in the EQUIP state, so only equipped items are put on.
			Dictionary<string, RefCostumeInfo>.Enumerator enumerator_items = CSingleton<CGameReferences>.Instance.ref_costume_info_list.GetEnumerator();
			while (enumerator_items.MoveNext())
			{
				RefCostumeInfo item = enumerator_items.Current.Value;
				if (item == null) continue;
				if (item.item_state != COSTUME_ITEM_STATE.EQUIP) continue;

				this.player_costume.SetCostume(item.parts, item.id);
			}
		}

		// The delayed call is made by name through Invoke, so renaming capture_in_shop breaks it
		// without a compile error.
		Invoke("capture_in_shop", 2.0f);
	}

	//捕获图片，保存到指定位置
	public void save_to_file(string path, Texture2D tex)
	{
		byte[] val = tex.EncodeToPNG();
		Debug.Log("result path " + path);
		File.WriteAllBytes(path, val);
	}

	private void show_polaroid()
	{
		CUIManager.get_uimanager().set_visible(UISTATE.POPUP_CAPTURE, true);
	}

	public void hide_polaroid()
	{
		if (this.polaroid_cover != null)
			this.polaroid_cover.SetActive(false);

		if (this.polaroid_picture != null)
			this.polaroid_picture.gameObject.SetActive(false);
	}
	
	//截取照片
	private void capture_in_shop()
	{
		capture();
		StartCoroutine(PostScreenshot(true));
	}

	private void capture()
	{
		int camera_length = this.camera_list_for_capture.Length;
		for(int i=0 ; i<camera_length ; ++i)
		{
			if (camera_list_for_capture[i] != null)
			{
				camera_list_for_capture[i].gameObject.SetActive(true);
				camera_list_for_capture[i].enabled = true;
				camera_list_for_capture[i].targetTexture = render_texture;
				camera_list_for_capture[i].Render();
			}
		}

		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24 , false);
		
		// Example: a 1080x1920 portrait screen gives a rate of 0.5625, so uv starts at 0.5 by
		// 0.28125 and after the division becomes about 0.889 by 0.5. A 1920x1080 screen keeps 0.5
		// by about 0.889.
		float screen_rate = (float)width / (float)height;
		float uv_width = 0.5f;
		float uv_height = screen_rate * 0.5f;
		if (screen_rate < 1)		// 照片动画时 横竖比较接近的话 使两头进行相差
		{
			uv_width /= screen_rate;
			uv_height /= screen_rate;
		}
		
		if (this.polaroid_picture != null)
		{
			this.polaroid_picture.gameObject.SetActive(true);
			this.polaroid_picture.mainTexture = render_texture;
			this.polaroid_picture.uvRect = new Rect(0, 0, uv_width, uv_height);
		}
		
		// If the array is empty, the texture is still saved but no pixels are read into it.
		if(camera_list_for_capture.Length > 0)
		{
			RenderTexture.active = camera_list_for_capture[0].targetTexture;
			tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			tex.Apply();
		}
	
		save_to_file(string.Format("{0}/screen.png", CGameUtility.GetDocumentsPath()), tex);
		Destroy(tex);

		// Cleared before the cameras are released, so no later ReadPixels or render uses the
		// capture texture.
		RenderTexture.active = null;
		
		for (int i = 0; i < camera_length; ++i)
		{
			if (camera_list_for_capture[i] != null)
			{
				camera_list_for_capture[i].gameObject.SetActive(false);
				camera_list_for_capture[i].targetTexture = null;
				camera_list_for_capture[i].enabled = false;
			}
		}
	}
	
	//捕获屏幕，保存到指定的位置
	private IEnumerator capture_screen(string path)
	{
		//等待渲染线程结束
		yield return new WaitForEndOfFrame();

		int width = Screen.width;
		int height = Screen.height;
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24 , false);
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		tex.Apply();

		save_to_file(path, tex);
		Destroy(tex);
	}

	public void set_polaroid_target(GameObject cover, UITexture texture)
	{
		this.polaroid_cover = cover;
		this.polaroid_picture = texture;
	}
	
	public void ShareGameResult(int score)
	{
		// The score fills the {0} placeholder, and the text is handed to
		// UM_ShareUtility.ShareMedia with no image.
		string share_text = string.Format("OMG! I got {0} scores in TapTapGoat\nDownLoad Link : https://play.google.com/store/apps/details?id=com.example.game", score);
		UM_ShareUtility.ShareMedia("TapTapGoat", share_text);
	}
	
	/// <summary>
	/// onlyTexture decides whether the Android share carries the download text; capture_in_shop
	/// passes true.
	/// </summary>
	private IEnumerator PostScreenshot(bool onlyTexture)
	{
		yield return new WaitForEndOfFrame();

		if (Application.platform == RuntimePlatform.Android)
		{
			string path = string.Format("{0}/screen.png", CGameUtility.GetDocumentsPath());
			// The file written by capture is read back and passed on as Base64 text.
			byte[] data = File.ReadAllBytes(path);
			string bytesString = Convert.ToBase64String(data);
			
			if (onlyTexture)
				DRADAFEN_AOS_SocialSharingProxy.StartShareIntentMedia("TapTapGoat", "", bytesString);
			else
				DRADAFEN_AOS_SocialSharingProxy.StartShareIntentMedia("TapTapGoat",
					"DownLoad Link : https://play.google.com/store/apps/details?id=com.example.game", bytesString);
		}
		else
		{
			int width = Screen.width;
			int height = Screen.height;
			Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24 , false);
			
			// On other platforms the current screen is read after the frame ends, not the saved
			// file.
			tex.ReadPixels( new Rect(0, 0, width, height), 0, 0);
			tex.Apply();
			
			UM_ShareUtility.ShareMedia("Share your score!!", "", tex);
			Destroy(tex);
		}

		ResetState();
	}
	
	private void ResetState()      
	{
		if (UI_Object != null)
			UI_Object.SetActive(false);

		if (this.game_objects != null)
			this.game_objects.SetActive(false);
		
		MNP.HidePreloader();
	}
	
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.A))      // key 를 'a', 'A' 중 하나가 눌렸는가?
		{
			// Zero pauses scaled time while the screenshot is taken; the S key sets it back to 1.
			Time.timeScale = 0.0f;
			StartCoroutine(capture_screen(string.Format("{0}/TapTapGoat_{1}.png", CGameUtility.GetDocumentsPath(), count)));
			++count;
		}
		if (Input.GetKeyDown(KeyCode.S))      // key 를 's', 'S' 중 하나가 눌렸는가?
		{
			Time.timeScale = 1.0f;
		}
	}

	// 카메라 퍼미션 요청 
	public void GetPermissionState(string isGranted)        
	{
		// Only the exact string "true" starts a snapshot, and the snapshot runs on the
		// capture_manager held by CGameManager, not necessarily on this instance. Any other value
		// does nothing.
		if (0 == isGranted.CompareTo("true"))
		{
			CSingletonMonobehaviour<CGameManager>.Instance.capture_manager.snapshot();
		}
	}
}

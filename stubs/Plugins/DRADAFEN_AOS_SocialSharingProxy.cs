// Stand-in of the Android social sharing plugin, written for this project's calls: each call is only logged.
using UnityEngine;

/// <summary>
/// The Android store page and share sheet. No Android plugin is here, so each call is only logged.
/// </summary>
public static class DRADAFEN_AOS_SocialSharingProxy
{
	public static void GoToPlayStore()
	{
		Debug.Log("[SocialSharing] GoToPlayStore");
	}

	public static void CheckPermission()
	{
		Debug.Log("[SocialSharing] CheckPermission");
	}

	// media is a base64 image, so only its length is logged.
	public static void StartShareIntentMedia(string caption, string message, string media)
	{
		Debug.Log("[SocialSharing] share " + caption + ": " + message + " (" + (media == null ? 0 : media.Length) + " chars of media)");
	}
}

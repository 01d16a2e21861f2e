// Stand-in of the native popup, share and analytics plugins, written for this project's calls: each prints what the user would see.
using System;
using UnityEngine;

public static class GoogleAnalytics
{
	public static void StartTracking()
	{
		Debug.Log("[Analytics] Tracking started");
	}

	public static void SendGamePlay()
	{
		Debug.Log("[Analytics] Game play");
	}

	public static void SendGameContinue()
	{
		Debug.Log("[Analytics] Game continue");
	}

	public static void SendShare()
	{
		Debug.Log("[Analytics] Share");
	}
}

public static class MNP
{
	public static void ShowPreloader(string title, string message)
	{
		Debug.Log("[Popup] Preloader: " + title + " - " + message);
	}

	public static void HidePreloader()
	{
		Debug.Log("[Popup] Preloader hidden");
	}
}

public class MobileNativeMessage
{
	public MobileNativeMessage(string title, string message)
	{
		Debug.Log("[Popup] " + title + ": " + message + " [OK]");
	}
}

public static class UM_ShareUtility
{
	public static void ShareMedia(string caption, string message)
	{
		Debug.Log("[Share] " + caption + ": " + message);
	}

	public static void ShareMedia(string caption, string message, Texture2D texture)
	{
		Debug.Log("[Share] " + caption + ": " + message + (texture != null ? " (with a picture)" : ""));
	}
}

namespace WPG
{
	public enum AndroidDialogResult { YES, NO }

	// The dialog is only printed; no answer comes back.
	public class AndroidDialog
	{
#pragma warning disable CS0067
		public event Action<AndroidDialogResult> ActionComplete;
#pragma warning restore CS0067

		public static AndroidDialog Create(string title, string message, string yes, string no)
		{
			Debug.Log("[Dialog] " + title + ": " + message + " [" + yes + "] [" + no + "]");
			return new AndroidDialog();
		}
	}
}

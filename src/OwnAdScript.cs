/*
 * Shows a promotional popup for another app and rewards its install. Start calls ShowAd, which
 * runs only if OwnAdController has not marked the ad shown and the install was not already
 * rewarded. The coroutine waits briefly for the ad texture, then either shows the popup or opens
 * the daily reward popup instead. The download button opens the store and starts polling every 5
 * seconds for the package. When the package is found, it grants 50 diamonds once and records
 * OwnAdInstalled. SendMail builds a mailto link with device details.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MyExtensions;
using DG.Tweening;

public class OwnAdScript : SingletonBehaviour<OwnAdScript>
{
	[SerializeField] Image adImage;
	[SerializeField] Text mainMenuDiamondText;
	GameObject ownAdPopup;

	void Start()
    {
		// The popup is taken to be the ad image's parent object.
		ownAdPopup = adImage.transform.parent.gameObject;
		ShowAd();
	}
	public void ButtonOwnAdHome()
	{
		ownAdPopup.SetActive(false);
		DailyRewardController.instance.ShowPopupIfNeeded();
	}
	public void ButtonOwnAdDownload()
	{
		OwnAdScript.instance.CheckIfAppInstalled();
		ButtonOwnAdHome();
		if (OwnAdController.instance.PromoteAppBundleID != string.Empty)
			Application.OpenURL("market://details?id=" + OwnAdController.instance.PromoteAppBundleID);
	}

	public void ShowAd()
	{
		if (!OwnAdController.instance.IsAdShown)
		{
			if (EncryptedPlayerPrefs.GetInt("OwnAdInstalled", 0) == 0)
			{
				StartCoroutine(_ShowAd());
			}
			else
			{
				DailyRewardController.instance.ShowPopupIfNeeded();
			}
		}
	}
	IEnumerator _ShowAd()
	{

		// Loop runs for about 2 seconds at most, otherwise if download was slow the app will
		// be stuck with the waiting image.
		for (int i = 0; i < 7; i++)
		{
			if (OwnAdController.instance.IsAdLoaded)
				break;
			// Realtime waits keep the coroutine running even when Time.timeScale is 0.
			yield return new WaitForSecondsRealtime(0.3f);
		}
		if (OwnAdController.instance.IsAdLoaded)
		{
			Texture2D t = OwnAdController.instance.Texture;
			Rect rect = new Rect(0, 0, t.width, t.height);
			// Builds a sprite from the whole texture, with its pivot at the center and 100 pixels
			// per unit.
			adImage.sprite = Sprite.Create(t, rect, new Vector2(0.5f, 0.5f), 100f);
			ownAdPopup.SetActive(true);
			// Marking the ad shown stops later ShowAd calls in the same controller lifetime from
			// showing it again.
			OwnAdController.instance.IsAdShown = true;
		}
		else
		{
			DailyRewardController.instance.ShowPopupIfNeeded();
		}
	}

	public void CheckIfAppInstalled()
	{
		int installed = EncryptedPlayerPrefs.GetInt("OwnAdInstalled", 0);
		if (installed == 0)
		{
			// First check after 1 second, then every 5 seconds, until the install is found.
			InvokeRepeating("CheckAppInstalledInvokeMethod", 1, 5);
		}
	}

	void CheckAppInstalledInvokeMethod()
	{
		int installed = EncryptedPlayerPrefs.GetInt("OwnAdInstalled", 0);
		if (installed == 1)
			return;
		string bundleIDOfAdvert = OwnAdController.instance.PromoteAppBundleID;
		if (IsAppInstalled(bundleIDOfAdvert))
		{
			EncryptedPlayerPrefs.SetInt("OwnAdInstalled", 1);
			DiamondAdd(50);
			CancelInvoke("CheckAppInstalledInvokeMethod");
		}
	}

	public bool IsAppInstalled(string bundleID)
	{
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		AndroidJavaObject packageManager = activity.Call<AndroidJavaObject>("getPackageManager");
		Debug.Log(" ********LaunchOtherApp ");
		AndroidJavaObject launchIntent = null;
		try
		{
			// A null launch intent means no launchable package with that ID. An exception is
			// logged and counts as not installed.
			launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
		}
		catch (System.Exception ex)
		{
			Debug.Log("exception" + ex.Message);
		}

		if (launchIntent == null)
			return false;
		else
			return true;
	}

	public void DiamondAdd(int n)
	{
		int diam = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
		diam += n;
		EncryptedPlayerPrefs.SetInt("DiamondCount", diam);
		// Keeps the main menu diamond label in step with the stored total.
		mainMenuDiamondText.text = "" + diam;
	}

}

public static class SendMail
{
	public static void OpenMailApp()
	{

		string email = "feedback@studio.example";
		string subject = MyEscapeURL("FEEDBACK/SUGGESTION for ARQY.IO");
		string body = MyEscapeURL("Please Enter your message here\n\n\n\n________\n\nPlease Do Not Modify This\n\nModel: " + SystemInfo.deviceModel + "\n\nOS: " + SystemInfo.operatingSystem + "\n\n________");
		Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);

	}

	static string MyEscapeURL(string url)
	{
		// Percent-encodes characters such as spaces (%20) and newlines (%0A) so the subject and
		// body survive in the mailto URL.
		return System.Uri.EscapeUriString(url);
	}

}

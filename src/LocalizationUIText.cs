/*
 * Fills a UI Text with the localized string for its key and picks the font that matches the
 * current language index. The work runs in Start, and OnEnable and ResetLanguage call it again, so
 * reactivating the object or switching language reapplies both the text and the font.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class LocalizationUIText : MonoBehaviour{

	public string key;
	private void OnEnable()
	{
		Start();
	}

	void Start(){
		GetComponent<Text> ().text = LocalizationManager.Instance.GetText (key);
		// Indices in this list get the eastern Noto font, 1 gets the Arabic font, 15 gets the Thai
		// font, and every other index gets Cocogoose.
		var ListOfEasternLanguages = new List<int>() { 4, 5, 9, 10,16 };
		if (ListOfEasternLanguages.Contains (LocalizationManager.Instance.GetCurrentLanguage())) {
			GetComponent<Text> ().font = LocalizationManager.Instance.NotoFontEastern;
		} else if (LocalizationManager.Instance.GetCurrentLanguage () == 1) {
			GetComponent<Text> ().font = LocalizationManager.Instance.NotoFontARABIC;
		}else if (LocalizationManager.Instance.GetCurrentLanguage () == 15) {
			GetComponent<Text> ().font = LocalizationManager.Instance.NotoFontTHAI;
		}else {
			GetComponent<Text> ().font = LocalizationManager.Instance.CocogooseFont;
		}
	}

	public void ResetLanguage()
	{
		Start();
	}

}

/*
 * Translates UI strings from a text asset made of groups of langCount lines. The first line of
 * each group is the source text and the lines after it hold its translations; an index chosen from
 * the system language picks one, with English (0) for unlisted languages. Static texts are
 * translated in Awake, and loaded then marks the table as ready.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class LocManager : MonoBehaviour {

	public TextAsset textAssets;
	public static string[] localizationStrings;
	public static int langIndex;
	public int langCount;
	public string charSet;
	public string inputString;
	private char[] splitChar = {'\n'};
	public static bool loaded = false;

	public Text[] staticTexts;

	void Awake () {
		localizationStrings = textAssets.text.Split (splitChar);
		SetLanguage ();
		loaded = true;
	}

	void SetLanguage(){
		GetLangIndex ();
		for (int i = 0; i < staticTexts.Length; i++) {
			string text = staticTexts [i].text;
			staticTexts [i].text = GetLocalizedString (text);
		}
	}

	public string GetLocalizedString (string originalString) {
		for (int i = 0; i < localizationStrings.Length; i += langCount) {
			if (originalString == localizationStrings [i]) {
				return localizationStrings [i + langIndex];
			}
		}
		return originalString;
	}

	void GetLangIndex(){
		switch (Application.systemLanguage) {
			case SystemLanguage.English:{
				langIndex = 0;
				break;
			}
			case SystemLanguage.French:{
				langIndex = 1;
				break;
			}
			case SystemLanguage.Portuguese:{
				langIndex = 2;
				break;
			}
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
			case SystemLanguage.Chinese:{
				langIndex = 3;
				break;
			}
			case SystemLanguage.Vietnamese:{
				langIndex = 4;
				break;
			}
			case SystemLanguage.Unknown:{
				langIndex = 0;
				break;
			}
			case SystemLanguage.Spanish:{
				langIndex = 6;
				break;
			}
			default:{
				langIndex = 0;
				break;
			}
		}
	}

	/// <summary>
	/// Appends each character of inputString not already in charSet. For example, charSet "ab" with
	/// input "abca" becomes "abc".
	/// </summary>
	public void CreateCharSet () {
		bool isOK;
		for (int i = 0; i < inputString.Length; i++) {
			isOK = true;
			for (int j = 0; j < charSet.Length; j++) {
				if (inputString [i] == charSet [j]) {
					isOK = false;
					break;
				}
			}
			if (isOK) {
				charSet += inputString [i];
			}
		}
	}
}

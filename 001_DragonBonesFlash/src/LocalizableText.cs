/*
 * Loads a translation table once from a JSON resource into a static map from text key to
 * per-language strings. It fills the attached Text or TextMesh with the entry for LocationKey
 * whenever the object is enabled. The current language comes from an encrypted stored preference;
 * the default is the system language if it is in Languages, otherwise English. setCurrentLanguage
 * stores a new choice and reinitialises several game managers. For any language other than
 * English, text components switch to one font loaded through AssetManager, and Text also gets
 * best-fit sizing capped at its original font size.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using MiniJSON;

[RequireComponent(typeof(Text))]
public class LocalizableText : MonoBehaviour {
	/// <summary>
	/// Maps each row's "key" value to a dictionary from language name (every other JSON field) to
	/// its text; stays null until initJSON runs.
	/// </summary>
	private static Dictionary<string, Dictionary<string, string>> _translationData;

	/// <summary>
	/// Built by initJSON and read by getCurrentLanguage, so initJSON must run before any language
	/// lookup.
	/// </summary>
	public static List<string> Languages;

	private static string CURRENT_LANGUAGE = "CURRENT_LANGUAGE";

	private static string _jsonPath = "UI/Localization/translations";
	/// <summary>
	/// Cached language used by the font checks. It is refreshed only by initJSON and
	/// getLocalTextAt, so it can lag behind a newly stored choice.
	/// </summary>
	private static string _languageKey = "English";

	public string LocationKey = "";

	private Text _localText;

	private TextMesh _localTextMesh;
	
	/// <summary>
	/// Example: a Russian system gives the default Russian, and a German system falls back to
	/// English; defLang is passed as the fallback for the stored lookup.
	/// </summary>
	public static string getCurrentLanguage() {
		string defLang = SystemLanguage.English.ToString();

		if (Languages.IndexOf (Application.systemLanguage.ToString ()) < 0) {
			defLang = SystemLanguage.English.ToString();
		} else {
			defLang = Application.systemLanguage.ToString();
		}
		
		return DataMaskManager.GetDecryptedString (CURRENT_LANGUAGE, defLang);
	}

	public static void setCurrentLanguage(string lang) {
		// The choice is stored and flushed before the managers are reinitialised, so they see the
		// new language when they read it.
		DataMaskManager.SetEncryptedString (CURRENT_LANGUAGE, lang);
		PlayerPrefs.Save ();
		SaveManager.Instance.init ();
		SagaMapManager.Instance.initLevelDialogs ();
		AchievementManager.Instance.init ();
	}

	// Use this for initialization
	void Awake () {
		// initJSON runs first, so the table and _languageKey are ready when OnEnable, which Unity
		// calls right after Awake, reads them.
		initJSON ();
		_localText = this.gameObject.GetComponent<Text>();
		_localTextMesh = this.gameObject.GetComponent<TextMesh>();
	}

	// Use this for initialization
	void Start () {
	}

	void OnEnable() {
		if (_localText != null && LocationKey != null && LocationKey.Length > 0) {
			// _languageKey here is the value from the last initJSON or getLocalTextAt call;
			// getLocalTextAt refreshes it only after this check.
			if (_languageKey != SystemLanguage.English.ToString()) {
				_localText.resizeTextForBestFit = true;
				_localText.horizontalOverflow = HorizontalWrapMode.Wrap;
				// Capping the best-fit maximum at the current size lets longer translations shrink
				// but never grow.
				_localText.resizeTextMaxSize = _localText.fontSize;
				_localText.font = (Font)AssetManager.Instance.Load("Fonts/roboto-medium");
			}
			_localText.text = getLocalTextAt (LocationKey);
		}

		if (_localTextMesh != null && LocationKey != null && LocationKey.Length > 0) {
			// Convert Font
			if (_languageKey != SystemLanguage.English.ToString()) {
				Font font = (Font)AssetManager.Instance.Load("Fonts/roboto-medium");
				_localTextMesh.font = font;
				// A TextMesh draws with its renderer's material, so the font's own material must
				// be assigned for the new glyphs to appear.
				_localTextMesh.GetComponent<Renderer>().sharedMaterial = font.material;
			} 
			_localTextMesh.text = getLocalTextAt (LocationKey);
		}
	}

	public static void initJSON() {
		// Later calls return at once; the table and Languages are built only while
		// _translationData is null.
		if (_translationData == null) { // Only need to load once
			// Load the JSON into memory
			_translationData = new Dictionary<string, Dictionary<string, string>>();
			// ToString on the loaded text asset yields the file's text. The JSON must be a
			// top-level array of objects, each with a "key" string and one string field per
			// language.
			List<object> rows = Json.Deserialize(Resources.Load(_jsonPath).ToString()) as List<object>; // Our string here is the entire json file
			foreach (object o in rows) {
				Dictionary<string, object> data = o as Dictionary<string, object>;
				string key = data["key"] as string;
				// A repeated key replaces the earlier row entirely.
				_translationData[key] = new Dictionary<string, string>();
				foreach (string k in data.Keys) {
					if (k != "key") {
						// A non-string value becomes null through the as cast.
						_translationData[key][k] = (data[k] as string);
					}
				}
			}

			// The order here is the dropdown order that LanguageListHandler reads by index.
			Languages = new List<string> ();
			Languages.Add (SystemLanguage.English.ToString());
			Languages.Add (SystemLanguage.Russian.ToString());
			Languages.Add (SystemLanguage.ChineseSimplified.ToString());
			Languages.Add (SystemLanguage.Portuguese.ToString());

			// Runs after Languages is filled, because getCurrentLanguage reads that list.
			_languageKey = getCurrentLanguage();
		}
	}
	
	public static string getLocalTextAt(string key) {
		if (_translationData == null) {
			initJSON ();
		}
		// The preference is re-read on every call, so a language change takes effect without
		// reloading the table.
		_languageKey = getCurrentLanguage();
		if (_translationData.ContainsKey(key)) {
			// A row with no column for the current language throws KeyNotFoundException. Literal
			// backslash-n pairs from the JSON become real line breaks.
			return _translationData[key][_languageKey].Replace("\\n","\n");
		}
		// For example, a missing key "title" shows the text "title is null".
		return key + " is null";
	}
	
	/// <summary>
	/// Reverse lookup: scans every row for text equal to translated in the cached language and
	/// returns that row's English text; the first match wins, and English or no match returns the
	/// input unchanged.
	/// </summary>
	public static string getEnglishTextOf(string translated) {
		if (_translationData == null) { initJSON(); }
		if (_languageKey != SystemLanguage.English.ToString()) {
			foreach (Dictionary<string, string> dict in _translationData.Values) {
				if (dict[_languageKey] == translated) {
					return dict[SystemLanguage.English.ToString()].Replace("\\n","\n");
				}
			}
		}
		return translated;
	}

	/// <summary>
	/// Uses the cached _languageKey without loading the table; if nothing has loaded yet it still
	/// holds its initial English value and no component is changed.
	/// </summary>
	public static void localizeFont(GameObject other) {
		Text t = other.GetComponent<Text>();
		TextMesh mesh = other.GetComponent<TextMesh>();
		if (t != null) {
			// Convert Font
			if (_languageKey != SystemLanguage.English.ToString()) {
				t.resizeTextForBestFit = true;
				t.horizontalOverflow = HorizontalWrapMode.Wrap;
				t.resizeTextMaxSize = t.fontSize;

				t.font = (Font)AssetManager.Instance.Load ("Fonts/roboto-medium");
			}	
		}
		if (mesh != null) {
			// Convert Font
			if (_languageKey != SystemLanguage.English.ToString()) {
				Font font = (Font)AssetManager.Instance.Load ("Fonts/roboto-medium");
				mesh.font = font;
				mesh.GetComponent<Renderer>().sharedMaterial = font.material;
			}
		}
	}

	// Update is called once per frame
	void Update () {
	}
}

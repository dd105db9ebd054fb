/*
 * Holds a set of static integer and string settings that start from built-in defaults and can be
 * replaced by a block of text. ProcessText parses that text as semicolon-separated key=value
 * pairs, assigns each recognised key, and then writes every field into the shared save store under
 * "s.oo." keys. Load reads those keys back, using each field's current value as the fallback. Keys
 * it does not recognise are logged and change nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class OnlineOptions
{
	public const string assetbundleurlFacebook = "https://www.games.example/onlinegames/mahjongsolitaireepic/assets/";

	public static int allowfb = 1;
	public static int showad1 = 1;
	public static int showad2 = 1;
	public static int showad3 = 1;
	public static int showad4 = 1;
	public static int numlevelsad4 = 5;
	public static int showrating = 0;
	public static int interstitialsetup = 0;
	public static string interstitialsetup2 = "ironsource,admob";
	public static int typead4 = 0;
	public static string assetbundleurl = "https://cdn.example/app/assets/mahjongsolitaireepic/";
	public static string feedurl = "https://cdn.example/app/feed/";
	public static string code = string.Empty;
	public static string codemessage = string.Empty;
	public static int updatecheck = 0;

	private static Dictionary<string, int> dw = null;

	/// <summary>
	/// Every field is saved afterwards, not only the ones the text changed, so even null or empty
	/// text still writes the current values.
	/// </summary>
	public static void ProcessText(string text)
	{
		ParseText(text);
		Save();
	}

	private static void ParseText(string text)
	{
		if (string.IsNullOrEmpty (text)) {
			return;
		}
		string[] entries = text.Replace("\n", string.Empty).Replace("\r", string.Empty).Split(';');
		foreach (string item in entries) {
			// The count of 2 splits only at the first '=', so a value keeps any later '='
			// characters, as in the feedurl example above.
			string[] splitted = item.Split(new char[] { '=' }, 2);
			// An upper bound of at least 1 means there are two parts. Entries without '=' are
			// skipped, including the empty entry after a trailing ';'.
			if (splitted.GetUpperBound(0) >= 1) {
				RetrieveValue(splitted[0].Trim(), splitted[1].Trim());
			}
		}
	}

	/// <summary>
	/// A value that does not parse, such as "abc" or an empty string, yields 0. The setting is then
	/// set to 0 rather than kept at its previous value.
	/// </summary>
	private static int TryParseInt(string s)
	{
		int value = 0;
		if (int.TryParse(s, out value))
		{
			return value;
		}
		return 0;
	}

	/// <summary>
	/// Keys must match exactly, case included, after trimming. String settings take the trimmed
	/// value as-is, so "feedurl=" sets feedurl to an empty string.
	/// </summary>
	private static void RetrieveValue(string key, string value)
	{
		switch (key) {
			case "allowfb":
				allowfb = TryParseInt(value);
				break;
			case "showad1":
				showad1 = TryParseInt(value);
				break;
			case "showad2":
				showad2 = TryParseInt(value);
				break;
			case "showad3":
				showad3 = TryParseInt(value);
				break;
			case "showad4":
				showad4 = TryParseInt(value);
				break;
			case "numlevelsad4":
				numlevelsad4 = TryParseInt(value);
				break;
			case "showrating":
				showrating = TryParseInt(value);
				break;
			case "interstitialsetup":
				interstitialsetup = TryParseInt(value);
				break;
			case "interstitialsetup2":
				interstitialsetup2 = value;
				break;
			case "typead4":
				typead4 = TryParseInt(value);
				break;
			case "assetbundleurl":
				assetbundleurl = value;
				break;
			case "feedurl":
				feedurl = value;
				break;
			case "code":
				code = value;
				break;
			case "codemessage":
				codemessage = value;
				break;
			case "updatecheck":
				updatecheck = TryParseInt(value);
				break;
		    // Unknown keys only produce a log line; no field is touched.
		    default:
				Debug.Log ("Invalid Update: " + key + ": " + value);
                break;
		}
	}

	/// <summary>
	/// These calls go through the save wrapper's setters, which only update the in-memory item
	/// list. Nothing reaches PlayerPrefs until Savegame.SaveItems runs.
	/// </summary>
	private static void Save()
	{
		Globals.savegame.save.SetInt ("s.oo.allowfb", allowfb);
		Globals.savegame.save.SetInt ("s.oo.showad1", showad1);
		Globals.savegame.save.SetInt ("s.oo.showad2", showad2);
		Globals.savegame.save.SetInt ("s.oo.showad3", showad3);
		Globals.savegame.save.SetInt ("s.oo.showad4", showad4);
		Globals.savegame.save.SetInt ("s.oo.numlevelsad4", numlevelsad4);
		Globals.savegame.save.SetInt ("s.oo.showrating", showrating);
		Globals.savegame.save.SetInt ("s.oo.interstitialsetup", interstitialsetup);
		Globals.savegame.save.SetString ("s.oo.interstitialsetup2", interstitialsetup2);
		Globals.savegame.save.SetInt ("s.oo.typead4", typead4);
		Globals.savegame.save.SetString ("s.oo.assetbundleurl", assetbundleurl);
		Globals.savegame.save.SetString ("s.oo.feedurl", feedurl);
		Globals.savegame.save.SetString ("s.oo.code", code);
		Globals.savegame.save.SetString ("s.oo.codemessage", codemessage);
		Globals.savegame.save.SetInt ("s.oo.updatecheck", updatecheck);
	}

	/// <summary>
	/// Each field's current value serves as the default, so a key with no stored entry leaves the
	/// built-in initializer or the last parsed value in place. Savegame.Load calls this last, after
	/// the other objects have loaded.
	/// </summary>
	public static void Load()
	{
		allowfb = Globals.savegame.save.GetInt ("s.oo.allowfb", allowfb);
		showad1 = Globals.savegame.save.GetInt ("s.oo.showad1", showad1);
		showad2 = Globals.savegame.save.GetInt ("s.oo.showad2", showad2);
		showad3 = Globals.savegame.save.GetInt ("s.oo.showad3", showad3);
		showad4 = Globals.savegame.save.GetInt ("s.oo.showad4", showad4);
		numlevelsad4 = Globals.savegame.save.GetInt ("s.oo.numlevelsad4", numlevelsad4);
		showrating = Globals.savegame.save.GetInt ("s.oo.showrating", showrating);
		interstitialsetup = Globals.savegame.save.GetInt ("s.oo.interstitialsetup", interstitialsetup);
		interstitialsetup2 = Globals.savegame.save.GetString ("s.oo.interstitialsetup2", interstitialsetup2);
		typead4 = Globals.savegame.save.GetInt ("s.oo.typead4", typead4);
		assetbundleurl = Globals.savegame.save.GetString ("s.oo.assetbundleurl", assetbundleurl);
		feedurl = Globals.savegame.save.GetString ("s.oo.feedurl", feedurl);
		code = Globals.savegame.save.GetString ("s.oo.code", code);
		codemessage = Globals.savegame.save.GetString ("s.oo.codemessage", codemessage);
		updatecheck = Globals.savegame.save.GetInt ("s.oo.updatecheck", updatecheck);
	}
}

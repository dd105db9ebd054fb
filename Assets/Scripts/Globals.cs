using UnityEngine;
using System;
using System.Collections.Generic;
using Norvitia;

public static class Globals
{
	public const int VERSIONCODE = 56;
	public const string VERSION = "2.2.2";

	public const string UPDATE_MESSAGE = "^cFF0FNew in this version:^cFFFF\n\n- 25 new free boards!\n\nEnjoy!";
	public const string UPDATE_MESSAGE_FREE = "^cFF0FNew in this version:^cFFFF\n\n- 25 new free boards!\n\nEnjoy!";
	public const string UPDATE_VERSION = "h";

	public const string WEBSITE = "http://www.norvitia.com/mahjong/";		//DONT CHANGE THIS WITHOUT COMMENTING PROPERLY IN GAMEOBJECTMOI.CS
	public const string BUYLINK = "http://www.norvitia.com/mahjong/";
	public const string GAMEID = "mahjongsolitaireepic";
	
	//bundle id
	public const string IOSID = "com.norvitia.ios.mahjongsolitaireepic";
	public const string ANDROIDID = "com.norvitia.android.mahjongsolitaireepic";
	public const string MACID = "com.norvitia.mac.mahjongsolitaireepic";
	
	//AppStore 
	public const string MACAPPSTORECATEGORY = "public.app-category.board-games";			//BUILD CODE: for cpp injects the Info.plist expects https://developer.apple.com/library/ios/documentation/General/Reference/InfoPlistKeyReference/Articles/LaunchServicesKeys.html#//apple_ref/doc/uid/TP40009250-SW8
	public const string MACAPPSTOREMINOSVERSION = "10.8";
	public const string OSXMINOSVERSION = "10.8";

	public const string MAGICVALUE = "56";			//BUILD CODE: for cpp injects this magic value in to the build so that global.cpp knows where to inject the variables
	
	//debug build
	public const bool DEBUG_BUILD = false;	//BUILD CODE	//Switches sonmar - off, debug logs on etc // dont use runtime platform it does not work for amazon build

	/// <summary>
	/// This stays english until SetGameLanguage runs.
	/// </summary>
	public static GAME_LANGUAGE_TYPE gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
	public static TextManager textManager;
	
	public static List<GuiAnchor> ListGuiAnchor = new List<GuiAnchor>();
	
	public static List<TextBehavior> ListLocalizeText = new List<TextBehavior>();
	
	public static SceneLoad sceneLoad = null;
	public static GoalManager goalManager = null;
	public static Savegame savegame = null;
	public static Options options = null;
	public static NorvitiaPlatform platform = null;
	
	public static bool HasRunInit = false;
	public static bool ScheduledCloudLoad = false;
	
	public static bool Is4x = false;

	public const string TK2DSYSTEM_1X = "1x";
	public const string TK2DSYSTEM_2X = "2x";
	public const string TK2DSYSTEM_4X = "4x";
	public const int VERSION_ASSETBUNDLES = 1;

	public static Color COLOR_INVISIBLE = new Color(1, 1, 1, 0);
	
	public const string OPTION_DEFAULT_TILESET = "classic1";
	public const string OPTION_DEFAULT_BACKGROUND = "ScBackground-01";

	public const string SCENE_MAIN = "SceneMain";
	public const string SCENE_LOAD = "SceneLoad";

	public const string UNITY_TAG_TILE = "Tile";
	public const int UNITY_LAYER_DEFAULT = 0;
	public const int UNITY_LAYER_GUI = 8;


	//string/variable obfuscation
	public static string GAMENAME = "Mahjong Solitaire Epic";
	public static string COMPANY = "Norvitia Games";
	
	//////////////GENERIC MEMBERS & FUNCTIONS BEYOND HERE////////////////////

	public static void Log(object obj) {
		
		Debug.Log(Time.time + " - " + obj);
	}


	public static void SetGameLanguage()
	{
		// options must be loaded before this is called. The stored name is compared in lower case.
		string newLanguage = options.Language.ToLower();
		
		// "default" is resolved from the system language once and written back to options. Later
		// calls then use the stored name.
		if (newLanguage == "default")
		{
			switch (Application.systemLanguage)
			{
			case SystemLanguage.Afrikaans:
			case SystemLanguage.Basque:
			case SystemLanguage.Belarusian:
			case SystemLanguage.Catalan:
			case SystemLanguage.Czech:
			case SystemLanguage.Estonian:
			case SystemLanguage.Hebrew:
			case SystemLanguage.Icelandic:
			case SystemLanguage.Indonesian:
			case SystemLanguage.Polish:
			case SystemLanguage.Romanian:
			case SystemLanguage.SerboCroatian:
			case SystemLanguage.Slovak:
			case SystemLanguage.Thai:
			case SystemLanguage.Turkish:
			case SystemLanguage.Ukrainian:
			case SystemLanguage.Vietnamese:
			case SystemLanguage.Unknown:
			// Any system language without a translation falls back to english, not only the ones
			// listed.
			default:
				newLanguage = "english";
				break;
			case SystemLanguage.Norwegian:
				newLanguage = "norwegian";
				break;
			case SystemLanguage.Swedish:
				newLanguage = "swedish";
				break;
			case SystemLanguage.Danish:
				newLanguage = "danish";
				break;
			case SystemLanguage.Finnish:
				newLanguage = "finnish";
				break;
			case SystemLanguage.French:
				newLanguage = "french";
				break;
			case SystemLanguage.German:
				newLanguage = "german";
				break;
			case SystemLanguage.Spanish:
				newLanguage = "american_spanish";
				break;
			case SystemLanguage.Portuguese:
				newLanguage = "brazil_portuguese";
				break;
			case SystemLanguage.Italian:
				newLanguage = "italian";
				break;
			case SystemLanguage.Japanese:
				newLanguage = "japanese";
				break;
			case SystemLanguage.Dutch:
				newLanguage = "dutch";
				break;
			case SystemLanguage.Russian:
				newLanguage = "russian";
				break;
			case SystemLanguage.Chinese:
				newLanguage = "chinese";
				break;
			case SystemLanguage.Korean:
				newLanguage = "korean";
				break;
			}
			options.Language = newLanguage;
		}

		
		// These names must match the ones produced above and the ones returned by
		// GetLanguageString. An unmatched name leaves gameLanguage unchanged.
		switch (newLanguage)
		{
		case "english":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH;
			break;
		case "norwegian":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN;
			break;
		case "swedish":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH;
			break;
		case "danish":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_DANISH;
			break;
		case "finnish":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH;
			break;
		case "french":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH;
			break;
		case "german":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN;
			break;
		case "american_spanish":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH;
			break;
		case "brazil_portuguese":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE;
			break;
		case "italian":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN;
			break;
		case "japanese":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_JAPANESE;
			break;
		case "dutch":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH;
			break;
		case "russian":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN;
			break;
		case "chinese":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_CHINESE;
			break;
		case "korean":
			Globals.gameLanguage = GAME_LANGUAGE_TYPE.LANGUAGE_KOREAN;
			break;
		}
	}
	
	public static string GetLanguageString() {
		string lang = "english";

		// This is the inverse of the mapping in SetGameLanguage. Unlisted values give english.
		switch (Globals.gameLanguage)
		{
		case GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH:
		default:
			lang = "english";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_NORWEGIAN:
			lang = "norwegian";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_SWEDISH:
			lang = "swedish";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_DANISH:
			lang = "danish";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_FINNISH:
			lang = "finnish";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_FRENCH:
			lang = "french";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_GERMAN:
			lang = "german";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_AMERICAN_SPANISH:
			lang = "american_spanish";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_BRAZIL_PORTUGUESE:
			lang = "brazil_portuguese";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_ITALIAN:
			lang = "italian";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_JAPANESE:
			lang = "japanese";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_DUTCH:
			lang = "dutch";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_RUSSIAN:
			lang = "russian";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_CHINESE:
			lang = "chinese";
			break;
		case GAME_LANGUAGE_TYPE.LANGUAGE_KOREAN:
			lang = "korean";
			break;
		}
		
		return lang;

	}
	
	public static void UpdateAllLocalizedText()
	{
		//update all localized text in the scene
		foreach (TextBehavior tb in ListLocalizeText)
		{
			// Call this after SetGameLanguage. Only TextBehaviors added to ListLocalizeText are
			// refreshed.
			tb.SetLocalizedText();
		}
	}
	
	//This function checks for specific words that need replacing with other words if we are in a pc build
	public static void ReplacePcBuildText()
	{
		// Web and Mac App Store count as PC here. Windows Universal does not.
		if (IsPcBuild())
		{
			//Only replace these words when in pc version
			
			string replaceThis = textManager.GetText("Tap", string.Empty);
			string replaceWith = textManager.GetText("Click", string.Empty);
			
			// Each word is replaced both as it stands and in lower case, so capitalised and
			// mid-sentence uses both change. A missing source word skips the pair.
			if (!string.IsNullOrEmpty(replaceThis))
			{
				textManager.ReplaceOnAll(replaceThis, replaceWith);
				textManager.ReplaceOnAll(replaceThis.ToLower(), replaceWith.ToLower());
			}
			
			
			replaceThis = textManager.GetText("Pinch", string.Empty);
			replaceWith = textManager.GetText("MouseWheel", string.Empty);
			
			if (!string.IsNullOrEmpty(replaceThis))
			{
				textManager.ReplaceOnAll(replaceThis, replaceWith);
				textManager.ReplaceOnAll(replaceThis.ToLower(), replaceWith.ToLower());
			}
			
			
			replaceThis = textManager.GetText("Swipe", string.Empty);
			replaceWith = textManager.GetText("Drag", string.Empty);
			
			if (!string.IsNullOrEmpty(replaceThis))
			{
				textManager.ReplaceOnAll(replaceThis, replaceWith);
				textManager.ReplaceOnAll(replaceThis.ToLower(), replaceWith.ToLower());
			}
		}
	}

	///DONT INCLUDE https:
	public static string GetAssetBundleUrlConst()
	{
		return OnlineOptions.assetbundleurl;
	}

	//Used for debug purposes
	public static string GetBundleIdentifier()
	{
		// PC, Web and Windows Universal append to this prefix. A platform not listed returns the
		// bare prefix.
		string returnValue = "com.norvitia.";

		switch (NorvitiaPlatform.platformType)
		{
		case NorvitiaPlatform.PlatformType.iOS:
			returnValue = IOSID;
			break;
			
		case NorvitiaPlatform.PlatformType.GooglePlay:
		case NorvitiaPlatform.PlatformType.Amazon:
			returnValue = ANDROIDID;
			break;
		case NorvitiaPlatform.PlatformType.PC:
			returnValue = returnValue + "pc.mahjongsolitaireepic";
			break;
		case NorvitiaPlatform.PlatformType.MacAppStore:
			returnValue = MACID;
			break;
		case NorvitiaPlatform.PlatformType.Web:
			returnValue = returnValue + "web.mahjongsolitaireepic";
			break;
		case NorvitiaPlatform.PlatformType.WindowsUniversal:
			returnValue = returnValue + "windowsuniversal.mahjongsolitaireepic";
			break;
		}
		return returnValue;
	}

	///<summary>
	//Used for when an AssetBundle needs to download, this extracts the actual unique filename to download
	///</summary>
	public static string ExtractWwwFilename(string www)
	{
		// The string is split on both slash kinds, and empty entries are dropped. For example,
		// "host/bundles/tiles.unity3d/" gives "tiles.unity3d". www must not be null.
		string[] dirs = www.Split(new string[] { "\\", "/" }, StringSplitOptions.RemoveEmptyEntries);

		if (dirs == null || (dirs != null && dirs.Length == 0))
		{
			return string.Empty;
		}
		else
		{
			return dirs[dirs.GetUpperBound(0)];
		}

	}

	//safely returns a specific field using Mini Json
	public static string GetMiniJsonField(string field, string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return string.Empty;
		}
	
		if (string.IsNullOrEmpty(field))
		{
			return string.Empty;
		}
		
		try {
			// Any exception while decoding or reading the field is swallowed. Bad JSON and a
			// missing field both give an empty string.
			var dict = Norvitia.MiniJSON.jsonDecode(json) as Dictionary<string, object>;
			return dict.getString(field);
		} catch (System.Exception) {}

		return string.Empty;
	}

	///<summary>
	//safely returns a specific field using Mini Json, but it returns the value of the root field as another json as then returns the field you want
	///</summary>
	public static string GetMiniJsonFieldWithinAnotherJson(string rootField, string field, string json)
	{
		if (string.IsNullOrEmpty(json))
		{
			return string.Empty;
		}
		
		if (string.IsNullOrEmpty(field))
		{
			return string.Empty;
		}

		if (string.IsNullOrEmpty(rootField))
		{
			return string.Empty;
		}
		
		try {
			var dict = Norvitia.MiniJSON.jsonDecode(json) as Dictionary<string, object>;
			// The root field's value must itself be a JSON string, which is decoded a second time.
			string innerJson = dict.getString(rootField);
			if (!string.IsNullOrEmpty(innerJson))
			{
				var innerDict = Norvitia.MiniJSON.jsonDecode(innerJson) as Dictionary<string, object>;
				return innerDict.getString(field);
			}
		} catch (System.Exception) {}
		
		return string.Empty;
	}


	//based on the platform it will return http or https

	///<summary>
	//This function converts a https:// scheme URL to http:// on the Mac App Store, and a http:// scheme URL to https:// on every other platform
	///</summary>
	public static string GetHttpsUrl(string url)
	{
		string localUrl = url;
		if (string.IsNullOrEmpty(url))
		{
			return url;
		}
		
		// The Mac App Store gets http, and every other platform gets https. Every occurrence in
		// the string is replaced, not only a leading scheme.
		if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore)
		{
			if (localUrl.Contains("https://"))
			{
				localUrl = localUrl.Replace("https://", "http://");
			}
		}
		else
		{
			if (localUrl.Contains("http://"))
			{
				localUrl = localUrl.Replace("http://", "https://");
			}
		}
		
		return localUrl;
	}

	//Returns the position of the mouse, just provde it the z depth your wish to know about
	public static Vector3 GetMousePosition(float customZ = 0f)
	{
		//create vector 3 // use the camera
		//feed it where your mouse currently is
		//its the game camera
		//its the z depth that you need
		return SceneMain.Instance.CameraGame.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, customZ));
	}
	
	//Converts an integer date in to a DateTime objec
	public static DateTime GetIntDateAsDateTime(int date)
	{
		//use this method to get date time from a date integer stored in the local database
		if (date < 10000000 || date > 99999999)
		{
			return DateTime.Now;
		}
		
		DateTime returnDate = DateTime.Now;

		try
		{
			returnDate = new DateTime(date/10000, date/100%100, date%100);
		}
		catch (Exception)
		{
			//nothing required
		}

		return returnDate;
	}

	///<summary>
	/// Return today's date as int, current local time, which could well be wrong and the user has changed
	///</summary>
	public static int GetTodaysDateAsInt()
	{
		//date is an integer so convert from datetime
		return ((DateTime.Now.Year * 10000) + (DateTime.Now.Month * 100 + DateTime.Now.Day));
	}
	
	//Returns now as minutes since 1 jan year 2014
	public static float GetDateTimeNowAsMinutes()
	{
		//because time.time does not work after app has lost focus, we need to always
		//use datetime now to keep track of wait times
		DateTime tmpDateTime = new DateTime(2014, 1, 1);
		
		return (float)(DateTime.Now - tmpDateTime).TotalMinutes;
	}
	
	//Determines if the device running the game is running below Mountain Lion
	public static bool HasBelowMountainLion()
	{
		string os = SystemInfo.operatingSystem;
		// This is a substring match on the OS string. Versions from 10.8 up return false.
		return os.Contains("Mac OS X 10.4") || os.Contains("Mac OS X 10.5") || os.Contains("Mac OS X 10.6") || os.Contains("Mac OS X 10.7");
	}
	
	//Determines if the device running the game is running below Lion
	public static bool HasBelowLion()
	{
		string os = SystemInfo.operatingSystem;
		return os.Contains("Mac OS X 10.4") || os.Contains("Mac OS X 10.5") || os.Contains("Mac OS X 10.6");
	}

	//Determines if the device running the game is running iOS 4 or below cant catch minor exceptions such as iOS 4.3..need to test on that device
	public static bool HasBelowIos5()
	{
		string os = SystemInfo.operatingSystem;

		// The dot after "1" keeps two-digit versions starting with 1 from matching.
		return os.Contains("iPhone OS 1.") || os.Contains("iPhone OS 2") || os.Contains("iPhone OS 3") || os.Contains("iPhone OS 4");
	}

	//Determines if the device running the game is running iOS5 or below
	public static bool HasBelowIos6()
	{
		string os = SystemInfo.operatingSystem;
		
		return os.Contains("iPhone OS 1.") || os.Contains("iPhone OS 2") || os.Contains("iPhone OS 3") || os.Contains("iPhone OS 4") || os.Contains("iPhone OS 5");
	}
	
	//Determines if the device running the game supports a HD version of the game
	public static bool IsHdDevice()
	{
		try
		{
			//if we support at least a 4096 texture (nicely aligned with the ndevice specs of ipad 3 supported at 2048x2048 textures)
			//AND
			//the resolution is HD 1920x1080 or more
			//is an hd device thus will use the hd textures
			if (SystemInfo.maxTextureSize >= 4096 //This works will due to I am using POWER or 2 textures aligned at 2048, So even iPad 2 supports 4096 texture
			    && SceneMain.Instance.CameraGame.pixelHeight >= 1080)
			{
				
				return true;
			}
			return false;
		}
		catch (Exception)
		{
		}
		
		return false;
	}

	///<summary>
	/// Returns a jedgement call based on the device RAM size pulled from the SystemInfo class systemMemorySize value
	///</summary>
	public static bool IsLowMemoryDevice()
	{
		// systemMemorySize is in megabytes. A value of zero or below is read as unknown and does
		// not count as low memory.
		if (SystemInfo.systemMemorySize > 0 && SystemInfo.systemMemorySize < 520)
		{
			return true;
		}
		
		return false;
	}

	///<summary>
	// This function determines if the device is only 4:3 aspect ratio for the purpose of certain layout artefacts that need to be moved as we prefer the height over the width
	///</summary>
	public static bool IsAspectRatio43andSmall()
	{
		// The ratio is compared as a truncated percentage. For example, 768/1024 gives 75 and
		// matches, while 640/960 gives 66 and does not. FitHeight is set by
		// SetGameResolutionScale.
		int sample = (int)(((float)Screen.height / (float)Screen.width)*100.0f);
		int comparator = (int)(3.0f/4.0f*100.0f);
		return (SceneMain.Instance.tk2dCameraGame.resolutionOverride[0].autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitHeight) && (sample == comparator);
	}

	// These determine the platform and types of things to do, like open url paths and stuff to control the user experience
	//-------------------------------------------------------------------------//
	
	//This function checks if the platform has an update message available for newer versions
	public static bool HasUpdateMessage()
	{
		// This is the same platform set as HasNorvitiaFeed, HasNorvitiaCode and IsRateBuild, that
		// is, everything except PC and Web.
		return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal);
	}
	
	//Returns if the current platform is PC type build, not mobile or web but standalone
	public static bool IsPcBuild()
	{
		return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web);
	}

	//Determines if the current platform supports the norvitia feed
	public static bool HasNorvitiaFeed()
	{
		return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal);
	}
	
	//Determines if the current platform supports the code feature in the donate screen to get rid of missions
	public static bool HasNorvitiaCode()
	{
		return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal);
	}

	//Determines if the current platform only permits limited standard boards
	public static bool HasLimitedStandardBoards()
	{
		return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC);
	}
	
	//Determines if the current platform is a standalone build, used to check for apple miscalls
	public static bool IsStandalonePcBuild()
	{
		return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore);
	}
	
	//Determmines if the current build is a rate build
	public static bool IsRateBuild()
	{
		return (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore ||
		        NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.WindowsUniversal);
	}	

	//-------------------------------------------------------------------------//
	
	///<summary>
	///This function sets the various camera and gui resolutions for all scenes, doe not need SCENE_MAIN As this is updated before the setting up of the scene
	///The camera pixels at the beginning is from the Camera Game only though
	///</summary>
	public static void SetGameResolutionScale(Camera theCamera, tk2dCamera thetk2dCamera)
	{
		//rescale the clamping due to the phone being smaller than 640
		if (theCamera.pixelHeight < 640)
		{
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.FitHeight;
		}
		else
		{
			thetk2dCamera.resolutionOverride[0].autoScaleMode = tk2dCameraResolutionOverride.AutoScaleMode.ClosestMultipleOfTwo;
		}
	}

	public static int TryParseInt(string str, int defaultValue)
	{
		try
		{
			// A null, empty, malformed or overflowing string returns defaultValue instead of
			// throwing.
			return Int32.Parse(str);
		}
		catch
		{
			return defaultValue;
		}
	}

	public static float TryParseFloat(string str, float defaultValue)
	{
		try
		{
			return float.Parse(str);
		}
		catch
		{
			return defaultValue;
		}
	}
	
	/// <summary>
	/// These are the eight corners of a unit cube. Scaled by a mesh's extents and added to its
	/// center, they give that mesh's bounding-box corners.
	/// </summary>
	private static readonly Vector3[] boxExtents = 
	{
		new Vector3(-1.0f, -1.0f, -1.0f),
		new Vector3( 1.0f, -1.0f, -1.0f),
		new Vector3(-1.0f,  1.0f, -1.0f),
		new Vector3( 1.0f,  1.0f, -1.0f),
		new Vector3(-1.0f, -1.0f,  1.0f),
		new Vector3( 1.0f, -1.0f,  1.0f),
		new Vector3(-1.0f,  1.0f,  1.0f),
		new Vector3( 1.0f,  1.0f,  1.0f)
	};
	
	public static void FixColliderBounds(tk2dUIItem item)
	{
		// This resizes the item's collider to the renderers beneath it, minus editorIgnoreBounds,
		// plus editorExtraBounds.
		HashSet<Transform> ignoreItems = new HashSet<Transform>(item.editorIgnoreBounds);
		
		Transform toolbarTransform = item.transform;
		Collider toolbarCollider = item.GetComponent<Collider>();
		Bounds b = Globals.GetRendererBoundsInChildren(toolbarTransform, ignoreItems, toolbarTransform, false);
		
		foreach (Transform t in item.editorExtraBounds) {
			if (t != null) {
				Bounds bb = Globals.GetRendererBoundsInChildren(toolbarTransform, ignoreItems, t, false);
				// A zero size means no mesh was found under t, so it is not merged.
				if (bb.size != Vector3.zero) {
					b.Encapsulate(bb);
				}
			}
		}
		
		BoxCollider boxCollider = toolbarCollider as BoxCollider;
		if (boxCollider != null) {
			// Only X and Y are fitted. The box keeps its own Z depth and Z center.
			b.size = new Vector3(b.size.x, b.size.y, boxCollider.size.z); // XYonly, preserve Z
			b.center = new Vector3(b.center.x, b.center.y, boxCollider.center.z); // XYonly, preserve Z
			boxCollider.size = b.size;
			boxCollider.center = b.center;
		}
		SphereCollider sphereCollider = toolbarCollider as SphereCollider;
		if (sphereCollider != null) {
			sphereCollider.center = new Vector3(b.center.x, b.center.y, 0);
			// The sphere's radius is half the larger side. For example, bounds of 4 by 2 give a
			// radius of 2.
			sphereCollider.radius = 0.5f * Mathf.Max(b.size.x, b.size.y);
		}
	}
	
	// \note, overflows on a depth > 128
	// Vector3[] minMax are in rootWorldToLocal space
	
	static void GetRendererBoundsInChildren(Matrix4x4 rootWorldToLocal, Vector3[] minMax, HashSet<Transform> ignoreItems, Transform t, bool includeAllChildren)
	{
		if (ignoreItems.Contains(t))
			return;
		
		// only computes bounds of static objects that have a mesh filter
		MeshFilter meshFilter = t.GetComponent<MeshFilter>();
		if (meshFilter != null && meshFilter.sharedMesh != null) {
			Bounds origBounds = meshFilter.sharedMesh.bounds;
			// The corners are mapped into the root's local space so the result lines up with a
			// collider on the root.
			Matrix4x4 xform = rootWorldToLocal * t.localToWorldMatrix;
			
			for (int i = 0; i < 8; ++i) {
				Vector3 p = origBounds.center + Vector3.Scale(origBounds.extents, boxExtents[i]);
				Vector3 w = xform.MultiplyPoint(p);
				minMax[0] = Vector3.Min(minMax[0], w);
				minMax[1] = Vector3.Max(minMax[1], w);
			}
		}
		
		for (int i = 0; i < t.childCount; ++i) {
			// Children with their own collider are left out unless includeAllChildren is set,
			// because they supply their own hit area. Ignored transforms skip their whole subtree.
			Transform child = t.GetChild(i);
			if (!includeAllChildren && child.GetComponent<Collider>() != null) {
				continue;
			}
			GetRendererBoundsInChildren(rootWorldToLocal, minMax, ignoreItems, child, includeAllChildren);
		}
	}
	
	private static Bounds GetRendererBoundsInChildren(Transform root, HashSet<Transform> ignoreItems, Transform transform, bool includeAllChildren)
	{
		// These are inverted sentinels. If either is unchanged, no mesh was found and a zero-size
		// Bounds at the origin is returned. FixColliderBounds relies on that zero size to skip
		// empty extra bounds.
		Vector3 vmax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		Vector3 vmin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3[] minMax = new Vector3[] { vmin, vmax };
		GetRendererBoundsInChildren(root.worldToLocalMatrix, minMax, ignoreItems, transform, includeAllChildren);
		Bounds b = new Bounds ();
		if (minMax[0] != vmin && minMax[1] != vmax) {
			b.SetMinMax(minMax[0], minMax[1]);
		}
		return b;
	}
	
	public static Bounds GetRendererBoundsInChildren(Transform root, Transform transform)
	{
		return GetRendererBoundsInChildren(root, new HashSet<Transform>(), transform, true);
	}

	/// <summary>
	/// A new language needs a case in both switches of SetGameLanguage and in GetLanguageString.
	/// </summary>
	public enum GAME_LANGUAGE_TYPE
	{
		LANGUAGE_ENGLISH		= 0,
		LANGUAGE_NORWEGIAN		= 1,
		LANGUAGE_SWEDISH		= 2,
		LANGUAGE_DANISH			= 3,
		LANGUAGE_FINNISH		= 4,
		LANGUAGE_FRENCH			= 5,
		LANGUAGE_GERMAN			= 6,
		LANGUAGE_AMERICAN_SPANISH = 7,
		LANGUAGE_BRAZIL_PORTUGUESE = 8,
		LANGUAGE_ITALIAN		= 9,
		LANGUAGE_JAPANESE		= 10,
		LANGUAGE_DUTCH			= 11,
		LANGUAGE_RUSSIAN		= 12,
		LANGUAGE_CHINESE		= 13,
		LANGUAGE_KOREAN			= 14,
	};


}

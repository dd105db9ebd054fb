/*
 * Keeps one download per asset bundle in a static dictionary keyed by the lowercased name.
 * GetAssetBundle returns an existing entry, or builds a URL, creates a GameObject named "Loading -
 * " plus the key, and lets its LoadAssetBundle component start the download. UnloadAssetBundle
 * finds that object again by the same name and destroys it. It then unloads the bundle while
 * keeping assets already taken from it, disposes the download and drops the entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class AssetBundleManager
{
	public static Dictionary<string, WWW> AssetBundleWwws = new Dictionary<string, WWW>();
	public static WWW GetAssetBundle(string key, bool isOnline, bool checkCache, bool isLocalFile)
	{
		string loweredKey = key.ToLower();
		if (IsAlreadyLoaded(loweredKey))
		{
			return AssetBundleWwws[loweredKey];
		}
		// Local files use the original-case key for the cached path, while the dictionary uses the
		// lowercased one. Online, GetPath returns an empty prefix, so the key must already be a
		// full URL.
		string url = isLocalFile ? GetLocalPathPrefix() + DownloadManager.GetCachedPath(key) : GetPath(isOnline) + key;
		GameObject loadObject = new GameObject();
		loadObject.name = "Loading - " + loweredKey;
		LoadAssetBundle loadAsset = (LoadAssetBundle)loadObject.AddComponent(typeof(LoadAssetBundle));
		WWW www = loadAsset.GetWww(url, checkCache);
		// Add would throw on a duplicate key; the IsAlreadyLoaded check above prevents that.
		AssetBundleWwws.Add(loweredKey, www);
		return www;
	}

	public static bool IsAlreadyLoaded(string key)
	{
		return AssetBundleWwws.ContainsKey(key.ToLower());
	}

	public static void UnloadAssetBundle(string theKey)
	{
		string key = theKey.ToLower();
		
		if (AssetBundleWwws.ContainsKey(key))
		{
			// This name must match the one built in GetAssetBundle, or the loader object is left
			// behind.
			GameObject loadObject = GameObject.Find("Loading - " + key);
			if (loadObject != null)
			{
				UnityEngine.Object.Destroy(loadObject);
			}
			
			WWW www = AssetBundleWwws[key];
			if (www != null)
			{
				if (string.IsNullOrEmpty(www.error) && www.assetBundle != null)
				{
					www.assetBundle.Unload(false);
				}
				www.Dispose();
				www = null;
			}
			
			AssetBundleWwws.Remove(key);
		}
	}
	
	public static string GetLocalPathPrefix()
	{
		return "file://";
	}
	
	public static string GetPath(bool isOnline)
	{
		string path = isOnline ? string.Empty : "file://" + Application.dataPath + "/StreamingAssets/";
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			path = isOnline ? string.Empty : "file://" + Application.dataPath + "/Data/StreamingAssets/";
		}
		else if (Application.platform == RuntimePlatform.Android)
		{
			path = isOnline ? string.Empty : "jar:file://" + Application.dataPath + "!/assets/";
		}
		else if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			path = isOnline ? string.Empty : "file://" + Application.dataPath + "/Raw/";
		}
		
		return path;
	}
}

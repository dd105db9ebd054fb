/*
 * A component that starts a download, either cached or plain, as a coroutine on its own
 * GameObject.
 */
using System.Collections;
using UnityEngine;

public class LoadAssetBundle : MonoBehaviour
{
	public WWW download;
	
	public string thePath = string.Empty;
	public bool checkCache = true;
	
	public WWW GetWww(string path, bool cache)
	{
		this.thePath = path;
		this.checkCache = cache;
		// The coroutine runs up to its first yield right away, so download is assigned before it
		// is returned.
		StartCoroutine(WwwLoad());
		return download;
	}
	
	IEnumerator WwwLoad()
	{
		if (checkCache)
		{
			download = WWW.LoadFromCacheOrDownload(Globals.GetHttpsUrl(thePath), 1);
		}
		else
		{
			download = new WWW(Globals.GetHttpsUrl(thePath));
		}
		
		yield return download;
	}
}

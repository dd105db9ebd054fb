/*
 * Starts downloads of background and tileset images through the DownloadManager base class. The
 * URL is Globals.GetAssetBundleUrlConst plus the item's file path. Results go to the options
 * screen, and failures open a popup.
 */
using UnityEngine;

public class ItemDownloadManager : DownloadManager 
{

	public void DownloadBackground(BackgroundItem background) 
	{
		// A null item is ignored, so no request is made and no callback runs.
		if (background == null) 
		{
			return;
		}

		DownloadItem(Globals.GetAssetBundleUrlConst() + background.GetFilePath(), ".jpg", null, OnFailedBackground, null, OnGetTextureBackground);
	}

	public void OnFailedBackground() 
	{
		SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("download failed", string.Empty), "cross", false, false);
	}

	public void OnGetTextureBackground(Texture2D t) 
	{
		SceneMain.Instance.TheOptionsBehaviour.SelectLoadedBackground(t);
	}

	public void DownloadTileset(TilesetItem tileset) 
	{
		if (tileset == null) 
		{
			return;
		}

        DownloadItem(Globals.GetAssetBundleUrlConst() + tileset.GetFilePath(), ".png", null, OnFailedTileset, null, OnGetTextureTileset);
    }

	public void OnFailedTileset() 
	{
		SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("download failed", string.Empty), "cross", false, false);
	}

	public void OnGetTextureTileset(Texture2D t) 
	{
		SceneMain.Instance.TheOptionsBehaviour.SelectLoadedTileset(t);
	}
}

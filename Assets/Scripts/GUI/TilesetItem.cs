/*
 * Selectable tileset entry in the options list. Init marks every tileset except classic1 as
 * downloadable. Start highlights the entry that matches the saved option and registers it with the
 * options panel. A press selects only if the pointer moved under the scaled tolerance and no other
 * swipe list is active. Downloadable entries show a download icon until their image exists in the
 * download cache.
 */
using UnityEngine;

public class TilesetItem : MonoBehaviour
{
	public tk2dSlicedSprite SpriteSelected;
	public tk2dSprite SpriteDownload;
	public tk2dUIItem uiItem;

	public string Tileset = string.Empty;
	public bool IsDownloadable = false;

	float downTime = 0;
	Vector3 downPosition = Vector3.zero;
	public const float MOVE_LENGTH = 10;
	bool didClickThisFrame = false;

	/// <summary>
	/// Lets Init run before Start without Start repeating it.
	/// </summary>
	bool hasRunInit = false;

	public void Init()
	{
		hasRunInit = true;
		if ( Tileset != "classic1" )
		{
			IsDownloadable = true;
		}
	}

	void Start()
	{
		if ( hasRunInit == false )
		{
			Init();
		}

		bool isSelection = ( Globals.options.Tileset == Tileset );

		if ( isSelection == true )
		{
			SceneMain.Instance.TheOptionsBehaviour.CurrentTilesetItem = this;
		}
		SpriteSelected.gameObject.SetActive( isSelection );
		CheckIsCached();
	}

	void OnEnable()
	{
		// Handlers are attached on enable and removed on disable, so a disabled item receives no
		// UI events.
		uiItem.OnDownUIItem += OnDown;
		uiItem.OnReleaseUIItem += OnRelease;
		uiItem.OnClickUIItem += OnClick;
		CheckIsCached();
	}

	void OnDisable()
	{
		uiItem.OnDownUIItem -= OnDown;
		uiItem.OnReleaseUIItem -= OnRelease;
		uiItem.OnClickUIItem -= OnClick;
	}

	void OnDown( tk2dUIItem theUIItem )
	{
		didClickThisFrame = false;
		downPosition = Globals.GetMousePosition();
		downTime = Time.time;
	}

	void OnRelease( tk2dUIItem theUIItem )
	{
		// If OnClick has already run since the last press, the release does nothing; otherwise a
		// release under 0.5 s after the press is treated as a click.
		if ( didClickThisFrame == false && Time.time - downTime < 0.5f )
		{
			OnClick(theUIItem);
		}
	}

	void OnClick( tk2dUIItem theUIItem )
	{
		Vector3 distance = Globals.GetMousePosition() - downPosition;
		// Converts tk2d screen units to camera pixels, e.g. 2048 px over 1024 units gives 2,
		// making the tolerance 20 px each way.
		float pixelDiff = SceneMain.Instance.CameraGame.pixelHeight / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;
		if ( Mathf.Abs(distance.x) < MOVE_LENGTH * pixelDiff && Mathf.Abs(distance.y) < MOVE_LENGTH * pixelDiff )
		{
			if ( tk2dUIScrollableArea.ActiveSwipeList == null || tk2dUIScrollableArea.ActiveSwipeList == SceneMain.Instance.TheOptionsBehaviour.ScrollableAreaTileset )
			{
				Globals.options.HasChangedBackgroundTileset = true;
				SceneMain.Instance.TheOptionsBehaviour.SelectedTileset(this);
			}
		}
		// Set even when the move was too large, so the following release does not try again.
		didClickThisFrame = true;
	}

	public void CheckIsCached()
	{
		// Entries that are not downloadable never show the icon.
		SpriteDownload.gameObject.SetActive( IsDownloadable ? !IsFileCached() : false );
	}

	public string GetFilePath()
	{
		// Example: tileset "Stone" without Is4x gives "tilesets/sctileset-stone-2x.png".
		return  "tilesets/sctileset-" + Tileset.ToLower() + ( Globals.Is4x ? "-4x" : "-2x" ) + ".png";
	}

	public bool IsFileCached()
	{
		return System.IO.File.Exists(DownloadManager.GetCachedPath( GetFilePath() ));
	}

}

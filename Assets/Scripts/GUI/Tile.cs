/*
 * Board tile component. It holds its layer, row and column, a separate original copy of them, its
 * tile type, state and lock relations to other tiles. Setup places the tile from the current
 * Tileset metrics, and SetState colours it by state. The shake and hint tweens both come from
 * CreateShake, and at most one of each is kept per tile. TilePairAnimation groups two tiles and
 * their tweens.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tile : NorvitiaMonoBehaviour
{
	public static Color ColorNormal = Color.white;
	public static Color ColorSelected = new Color(0, 1, 0, 1);

	public int Layer = -1;
	public int Row = -1;
	public int Column = -1;

	public int OriginalLayer = -1;
	public int OriginalRow = -1;
	public int OriginalColumn = -1;

	public int TileType = -1;
	public int OriginalTileType = -1;

	public tk2dSprite SpriteTile;
	public BoxCollider TheBoxCollider;

	/// <summary>
	/// Neither Reset nor ResetForShuffle clears these lists.
	/// </summary>
	public List<Tile> ListTilesLocked = new List<Tile>();
	public List<Tile> ListBeingLockedBy = new List<Tile>();

	public TILE_STATE State;
	public UndoMatch UndoMatch; // higher level tweening and details for tiles which are queued for undoing
	public TilePairAnimation MatchAnimation; // this is purely to tween tiles off the board

	public Vector3 OriginalPosition = Vector3.zero;

	public TweenSequence TweenShake;
	public TweenSequence TweenHint;

	public bool IsMatchable()
	{
		return State == TILE_STATE.OPEN || State == TILE_STATE.SELECTED;
	}

	/// <summary>
	/// Clears position, type and state but keeps the Original fields and lock lists.
	/// ResetForShuffle also keeps the position, so a shuffle only reassigns type and state.
	/// </summary>
	public void Reset()
	{
		Layer = -1;
		Row = -1;
		Column = -1;
		TileType = -1;
		OriginalPosition = Vector3.zero;
		State = TILE_STATE.NONE;
	}

	public void ResetForShuffle()
	{
		TileType = -1;
		State = TILE_STATE.NONE;
	}

	public void Setup(int theLayer, int theRow, int theColumn)
	{
		Layer = theLayer;
		Row = theRow;
		Column = theColumn;

		// Separate copies that Reset does not clear.
		OriginalLayer = Layer;
		OriginalRow = Row;
		OriginalColumn = Column;

		CalculateOriginalPosition();

		trans.localPosition = OriginalPosition;
		trans.localScale = Vector3.one;
	}

	public void CalculateOriginalPosition()
	{
		// Example: TileWidth 10, TileHeight 12, TileLayerWidth 2, TileLayerHeight 3 at layer 1,
		// row 2, column 3 gives x 32, y -21 and z -0.0999. Layers differ in z by 0.1 and rows or
		// columns by 0.0001, so layer order dominates while row and column differ by under 1000.
		OriginalPosition = new Vector3(
				(Column * SceneMain.Instance.TheTileset.TileWidth) + (Layer * SceneMain.Instance.TheTileset.TileLayerWidth), // calculate the x position
				-((Row * SceneMain.Instance.TheTileset.TileHeight) - (Layer * SceneMain.Instance.TheTileset.TileLayerHeight)), // calculate the y position
				0 - (Layer * 0.1f) - (Row * 0.0001f) + (Column * 0.0001f) // calculate the z position
			);
	}

	public void SetupSprite(bool screenshot = false)
	{
		// Screenshot mode uses a blank tile from the board's collection. Otherwise the type is
		// formatted as two digits, e.g. type 7 gives "tileset-07".
		if ( screenshot )
		{
			SpriteTile.SetSprite(SceneMain.Instance.TheBoard.SpriteCollectionDataMain, "emptytile");
		}
		else
		{
			SpriteTile.SetSprite( SceneMain.Instance.ScDataTileset, "tileset-" + TileType.ToString("D2"));
		}
		// The collider is refreshed on every call so it matches the current tileset.
		TheBoxCollider.size = SceneMain.Instance.TheTileset.ColliderSize;
		TheBoxCollider.center = SceneMain.Instance.TheTileset.ColliderCenter;
	}

	public void SetState( TILE_STATE theState )
	{
		State = theState;
		// Every state leaves the collider enabled and only the colour differs. LOCKED is darkened
		// only when the option is on.
		switch( State )
		{
			case TILE_STATE.LOCKED:
				{
					if ( Globals.options.DarkenLockedTiles )
					{
						SpriteTile.color = SceneMain.Instance.TheTileset.ColorDarken;
					}
					else
					{
						SpriteTile.color = ColorNormal;
					}
					TheBoxCollider.enabled = true;
				} break;

			case TILE_STATE.NONE:
			case TILE_STATE.OPEN:
				{
					SpriteTile.color = ColorNormal;
					TheBoxCollider.enabled = true;
				} break;

			case TILE_STATE.MATCHED:
				{
					SpriteTile.color = ColorNormal;
					TheBoxCollider.enabled = true;
				} break;

			case TILE_STATE.SELECTED:
				{
					SpriteTile.color = ColorSelected;
					TheBoxCollider.enabled = true;
				} break;
		}
	}

	public void CleanupTweenShake()
	{
		if ( TweenShake != null )
		{
			// The running sequence is completed before the reference is dropped, so a new shake
			// never starts alongside an old one.
			TweenShake.Complete();
			TweenShake = null;
		}
	}

	public void CleanupTweenHint()
	{
		if ( TweenHint != null )
		{
			TweenHint.Complete();
			TweenHint = null;
		}
	}

	public void CreateTweenShake()
	{
		CleanupTweenShake();
		TweenShake = CreateShake(TweenShakeCompleted);
	}

	public void CreateTweenHint()
	{
		CleanupTweenHint();
		TweenHint = CreateShake(TweenHintCompleted);
	}

	/// <summary>
	/// Five 0.1 s steps swing between +15 and -15 degrees twice, then return to 0, for 0.5 s in
	/// total; Play starts it at once.
	/// </summary>
	public TweenSequence CreateShake(System.Action onComplete)
	{
		TweenSequence theSequence = new TweenSequence(trans, onComplete);
		theSequence.Add(0.1f, new GoTweenConfig().rotation(new Vector3(0, 0, 15)));
		theSequence.Add(0.1f, new GoTweenConfig().rotation(new Vector3(0, 0, -15)));
		theSequence.Add(0.1f, new GoTweenConfig().rotation(new Vector3(0, 0, 15)));
		theSequence.Add(0.1f, new GoTweenConfig().rotation(new Vector3(0, 0, -15)));
		theSequence.Add(0.1f, new GoTweenConfig().rotation(new Vector3(0,0,0)));
		theSequence.Play();
		return theSequence;
	}

	public void TweenShakeCompleted()
	{
		TweenShake = null;
		// Each completion handler nulls only its own field and zeroes the world rotation.
		trans.eulerAngles = Vector3.zero;
	}

	public void TweenHintCompleted()
	{
		TweenHint = null;
		trans.eulerAngles = Vector3.zero;
	}

	/// <summary>
	/// NONE and OPEN look the same in SetState; only OPEN and SELECTED count in IsMatchable.
	/// </summary>
	public enum TILE_STATE
	{
		NONE = 0,
		LOCKED = 1, // locked to another tile
		OPEN = 2, // not locked to any tiles and open for selection
		MATCHED = 3, // visible on board, but has already been matched
		SELECTED = 4, // selected but not yet matched - waiting to match
	}

}

public class TilePairAnimation // this is just for tweening tiles off the board onto the UndoBehaviour
{
	public TweenSequence TweenTileA;
	public TweenSequence TweenTileB;
	public Tile TileA;
	public Tile TileB;
}

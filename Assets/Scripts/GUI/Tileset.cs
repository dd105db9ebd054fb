/*
 * Plain data for one tileset. Tile uses the widths and heights for placement, ColliderSize and
 * ColliderCenter for hit boxes, and ColorDarken for locked tiles.
 */
using UnityEngine;

public class Tileset
{
	public string ID;
	public float TileWidth;
	public float TileHeight;
	public float TileLayerWidth;
	public float TileLayerHeight;
	public int NumTiles;
	public float UndoScale;
	public float MatchOffset;
	public Vector3 ColliderSize;
	public Vector3 ColliderCenter;
	public float UndoListHeight;
	public tk2dSpriteCollectionData SpriteCollectionData;
	public Color ColorDarken;
}

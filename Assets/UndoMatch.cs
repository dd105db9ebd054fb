/*
 * Plain data record for one matched tile pair kept for undo.
 */
using UnityEngine;

public class UndoMatch 
{
	public Tile TileA = null;
	public Tile TileB = null;
	public Transform TransformUndoListItem = null;
	public bool IsFlying = false;
	public float TimeMatched = 0.0f;

}

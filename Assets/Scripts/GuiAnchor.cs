/*
 * Anchors a GUI element to an edge or the centre of a tk2dCamera's screen extents, then resizes
 * any sprite, collider, mask, scroll area, scrollbar or text mesh that is assigned to it from the
 * same extents. Awake registers each enabled instance in Globals.ListGuiAnchor. Start runs Setup
 * once, then again two frame-ends later. Setup fills in missing camera references, then calls
 * UpdateTransform before UpdateDimensions. The two methods share appliedOffset, so that repeated
 * Setup calls leave an unanchored axis where it was instead of adding the offset again each time.
 * Because of ExecuteInEditMode this also runs in the editor.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class GuiAnchor : MonoBehaviour 
{
	public Camera CameraGame = null;
	
	public enum AnchorHorizontal
	{
		Left = 0,
		Center = 1,
		Right = 2,
		None = 3
	}
	
	public enum AnchorVertical
	{
		Upper = 0,
		Middle = 1,
		Lower = 2,
		None = 3
	}
	
	public AnchorHorizontal anchorHorizontal = AnchorHorizontal.None;
	public AnchorVertical anchorVertical = AnchorVertical.None;
	public Vector2 anchorOffset = Vector2.zero;
	public bool anchorOffsetUsePercentageX = false;
	public bool anchorOffsetUsePercentageY = false;
	
	public tk2dCamera tk2dCamera = null;
	
	public tk2dSlicedSprite slicedSprite = null;
	public Vector2 slicedSpritePercentageDimensions = Vector2.one;
	public Vector2 slicedSpriteSubtractDimensions = Vector2.zero;
	
	public BoxCollider boxCollider = null;
	public Vector2 boxColliderSubtractDimensions = Vector2.zero;
	public Vector2 boxColliderCenterDimensions = Vector2.zero;
	public Vector2 boxColliderCenterSubtractDimensions = Vector2.zero;
	
	public tk2dUIMask tk2dUIMask = null;
	public Vector2 tk2dUIMaskSubtractDimensions = Vector2.zero;
	public tk2dUIScrollableArea tk2dUIScrollableArea = null;
	public float tk2dUIScrollableAreaVisibleAreaLengthSubtract = 0f;
	public tk2dUIScrollbar tk2dUIScrollbar = null;
	public float tk2dUIScrollbarScrollBarLengthSubtract = 0f;
	
	public tk2dTextMesh tk2dTextMesh = null;
	public Vector2 tk2dTextMeshPercentageDimensions = Vector2.one;
	public bool tk2dTextMeshUseWordWrap = false;
	public float tk2dTextMeshWordWrapSubtract = 0f;
	public float tk2dTextMeshMaxWordWrap = 0f;
	public bool tk2dTextMeshUseScale = false;
	public float tk2dTextMeshMaxWordSize = 0f;
	
	/// <summary>
	/// Cached Transform, filled on the first read through trans.
	/// </summary>
	private Transform __transform = null;
	// The offsets Setup last added to the position; an axis with no anchor takes them off before adding them again.
	private Vector3 appliedOffset = Vector3.zero;
	/// <summary>
	/// Returns the cached Transform and fills it on the first read. Any exception from the
	/// transform lookup is swallowed, so this can return null, which UpdateTransform checks for.
	/// </summary>
	private Transform trans
	{
		get
		{
			try
			{
				if (__transform == null)
				{
					__transform = transform;
				}
			}
			catch {}
			return __transform;	
		}
	}
	
	void Awake()
    {
		// Disabled components are never added to Globals.ListGuiAnchor.
		if (!enabled) 
		{
			return;
		}
		Globals.ListGuiAnchor.Add(this);
	}
	
	void Start() 
	{
		Setup();
		StartCoroutine(LateStart());
	}
	
	/// <summary>
	/// Repeats the whole layout after two end-of-frame waits. Running Setup again gives the same
	/// position because appliedOffset is taken off before it is added back.
	/// </summary>
	private IEnumerator LateStart() 
	{
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Setup();
    }
	
	public void Setup() 
	{		
		// Missing references fall back to tk2dCamera.Instance. UpdateTransform has to come before
		// UpdateDimensions, because the text mesh shift is added on top of the anchored position.
		if (CameraGame == null) 
		{
			CameraGame = tk2dCamera.Instance.GetComponent<Camera>();
		}
		
		if (tk2dCamera == null) 
		{
			tk2dCamera = tk2dCamera.Instance;
		}

		UpdateTransform();
		UpdateDimensions();
	}
	
	void UpdateDimensions() 
	{
		if (tk2dCamera == null) 
		{
			return;
		}
		
		if (slicedSprite != null) 
		{
			Vector2 originalDimensions = slicedSprite.dimensions;
			Vector2 newDimensions = Vector2.zero;
			
			// Each size is the screen extent minus the subtract value, and a subtract of -1 keeps
			// the current size on that axis. Example: screen 800x600, subtract (20,-1), percentage
			// (0.5,1) gives width (800-20)*0.5=390 and keeps the old height, both truncated to
			// whole units.
			newDimensions = new Vector2(tk2dCamera.ScreenExtents.width, Mathf.Abs(tk2dCamera.ScreenExtents.height)) - slicedSpriteSubtractDimensions;
			
			if (slicedSpriteSubtractDimensions.x == -1) 
			{
				newDimensions.x = originalDimensions.x;
			}
			
			if (slicedSpriteSubtractDimensions.y == -1) 
			{
				newDimensions.y = originalDimensions.y;
			}
			
			newDimensions.x *= slicedSpritePercentageDimensions.x;
			newDimensions.y *= slicedSpritePercentageDimensions.y;
      
			newDimensions.x = (int)(newDimensions.x);
			newDimensions.y = (int)(newDimensions.y);
			
			slicedSprite.dimensions = newDimensions;
		}
			
		if (boxCollider != null) 
		{
			Vector3 originalDimensions = boxCollider.size;
			Vector3 newDimensions = Vector3.zero;
			
			newDimensions = new Vector3(tk2dCamera.ScreenExtents.width, Mathf.Abs(tk2dCamera.ScreenExtents.height), originalDimensions.z) - (Vector3)boxColliderSubtractDimensions;
			
			if (boxColliderSubtractDimensions.x == -1) 
			{
				newDimensions.x = originalDimensions.x;
			}
			
			if (boxColliderSubtractDimensions.y == -1) 
			{
				newDimensions.y = originalDimensions.y;
			}
			
			boxCollider.size = newDimensions;
			
			originalDimensions = boxCollider.center;
			// The centre is the screen size times the centre fraction minus the size subtract. It
			// is forced to 0 on an axis whose fraction is 0, then the centre subtract is taken
			// off. Example: width 800, fraction 0.5, subtract 20, centre subtract 10 gives 370.
			newDimensions = new Vector3(tk2dCamera.ScreenExtents.width * boxColliderCenterDimensions.x - boxColliderSubtractDimensions.x, Mathf.Abs(tk2dCamera.ScreenExtents.height) * boxColliderCenterDimensions.y - boxColliderSubtractDimensions.y, originalDimensions.z);
			
			if (boxColliderCenterDimensions.x == 0) 
			{
				newDimensions.x = 0;
			}
			
			if (boxColliderCenterDimensions.y == 0) 
			{
				newDimensions.y = 0;
			}
			
			newDimensions.x -= boxColliderCenterSubtractDimensions.x;
			newDimensions.y -= boxColliderCenterSubtractDimensions.y;
			
			boxCollider.center = newDimensions;
		}
		
		if (tk2dUIMask != null) 
		{
			Vector2 originalDimensions = tk2dUIMask.size;
			Vector2 newDimensions = Vector2.zero;
			
			newDimensions = new Vector2(tk2dCamera.ScreenExtents.width, Mathf.Abs(tk2dCamera.ScreenExtents.height)) - tk2dUIMaskSubtractDimensions;
			
			if (tk2dUIMaskSubtractDimensions.x == -1) 
			{
				newDimensions.x = originalDimensions.x;
			}
			
			if (tk2dUIMaskSubtractDimensions.y == -1) 
			{
				newDimensions.y = originalDimensions.y;
			}
			
			tk2dUIMask.size = newDimensions;
			tk2dUIMask.Build();
		}
		
		if (tk2dUIScrollableArea != null) 
		{
			float dimension = 0f;
			// A horizontal scroll area takes its visible length from the screen width, and any
			// other axis setting uses the height. The scrollbar below tests the other way round
			// and uses the height only for the Y axis.
			if (tk2dUIScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis) 
			{
				dimension = tk2dCamera.ScreenExtents.width - tk2dUIScrollableAreaVisibleAreaLengthSubtract;
			}
			else
			{
				dimension = Mathf.Abs(tk2dCamera.ScreenExtents.height) - tk2dUIScrollableAreaVisibleAreaLengthSubtract;
			}
			tk2dUIScrollableArea.VisibleAreaLength = dimension;
		}
		
		if (tk2dUIScrollbar != null) 
		{
			float dimension = 0f;
			if (tk2dUIScrollbar.scrollAxes == tk2dUIScrollbar.Axes.YAxis) 
			{
				dimension = Mathf.Abs(tk2dCamera.ScreenExtents.height) - tk2dUIScrollbarScrollBarLengthSubtract;
			}
			else 
			{
				dimension = Mathf.Abs(tk2dCamera.ScreenExtents.width) - tk2dUIScrollbarScrollBarLengthSubtract;
			}
			tk2dUIScrollbar.scrollBarLength = dimension;
		}
		
		if (tk2dTextMesh != null) 
		{
			// Bounds are measured on the current text before the wrap width below is applied. They
			// drive both the position shift and the scale.
			Vector2 estimatedMeshBoundsSizeBeforeWordWrap = tk2dTextMesh.GetEstimatedMeshBoundsForString(tk2dTextMesh.text).size;
			
			// Restores the anchored position first, so the text shift is added to the anchor
			// rather than to an earlier shift. The shift then goes into appliedOffset, so the next
			// UpdateTransform on an unanchored axis removes it again.
			UpdateTransform();
			Vector3 originalTransformPosition = trans.localPosition;
			
			originalTransformPosition.x += (int)(estimatedMeshBoundsSizeBeforeWordWrap.x * tk2dTextMeshPercentageDimensions.x);
			originalTransformPosition.y += (int)(estimatedMeshBoundsSizeBeforeWordWrap.y * tk2dTextMeshPercentageDimensions.y);
			appliedOffset += originalTransformPosition - trans.localPosition;
			
			trans.localPosition = originalTransformPosition;
			
			if (tk2dTextMeshUseWordWrap) 
			{
				// The wrap width is the screen width minus the subtract, capped at
				// tk2dTextMeshMaxWordWrap: 800-40=760 capped at 500 gives 500.
				float maxWordWrap = tk2dCamera.ScreenExtents.width - tk2dTextMeshWordWrapSubtract;
				if (maxWordWrap > tk2dTextMeshMaxWordWrap) 
				{
					maxWordWrap = tk2dTextMeshMaxWordWrap;
				}
			
				tk2dTextMesh.wordWrapWidth = (int)maxWordWrap;
				tk2dTextMesh.Commit();
			}
			
			// Scaling is skipped when the maximum is 0 or -1. Text wider than the maximum is
			// scaled uniformly by max/width, e.g. 300/400=0.75; otherwise the scale goes back to
			// 1.
			if (tk2dTextMeshUseScale && tk2dTextMeshMaxWordSize != -1 && tk2dTextMeshMaxWordSize != 0) 
			{
				if (estimatedMeshBoundsSizeBeforeWordWrap.x > tk2dTextMeshMaxWordSize) 
				{
					float scaleFactor = tk2dTextMeshMaxWordSize / estimatedMeshBoundsSizeBeforeWordWrap.x;
					trans.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
				}
				else 
				{
					trans.localScale = Vector3.one;
				}
			}
		}
	}
	
	void UpdateTransform()
	{
		if (tk2dCamera != null && trans != null)
		{
			float width = tk2dCamera.ScreenExtents.width;
			float height = tk2dCamera.ScreenExtents.height;
			
			// This Rect's yMin and yMax are y and y+height. For an 800x600 extent that gives yTop
			// 300, yBottom -300, xLeft -400, xRight 400, and both middles 0.
			var boundsInWorldCoords = new Rect(-width / 2, height / 2, width, -height);

			float yTop = boundsInWorldCoords.yMin;
			float yBottom = boundsInWorldCoords.yMax;
			float yMiddle = (yBottom + yTop) * 0.5f;
			float xLeft = boundsInWorldCoords.xMin;
			float xRight = boundsInWorldCoords.xMax;
			float xMiddle = (xLeft + xRight) * 0.5f;
			
			Vector3 originalPosition = trans.localPosition;
			Vector3 newPosition = Vector3.zero;
			float xPosition = 0f;
			float yPosition = 0f;
			
			switch (anchorHorizontal) 
			{
				case AnchorHorizontal.Left: 
					xPosition = xLeft;
					break;
				case AnchorHorizontal.Center: 
					xPosition = xMiddle;
					break;
				case AnchorHorizontal.Right: 
					xPosition = xRight;
					break;
				case AnchorHorizontal.None:
					// An unanchored axis keeps its current position minus the offset added last
					// time, so offsets do not stack across calls.
					xPosition = originalPosition.x - appliedOffset.x;
					break;
			}
			
			switch (anchorVertical) 
			{
				case AnchorVertical.Upper: 
					yPosition = yTop;
					break;
				case AnchorVertical.Middle: 
					yPosition = yMiddle;
					break;
				case AnchorVertical.Lower: 
					yPosition = yBottom;
					break;
				case AnchorVertical.None:
					// Same removal of the last offset as the horizontal case.
					yPosition = originalPosition.y - appliedOffset.y;
					break;
			}
			
			newPosition = new Vector3(xPosition, yPosition, originalPosition.z);
		
			Vector3 correctedPosition = Vector3.zero;
			
			// Percentage offsets are fractions of the screen extent truncated to whole units: 0.1
			// of width 800 gives 80.
			appliedOffset = new Vector3(anchorOffsetUsePercentageX ? (int)(anchorOffset.x * width) : anchorOffset.x, anchorOffsetUsePercentageY ? (int)(anchorOffset.y * height) : anchorOffset.y, 0);
			correctedPosition = newPosition + appliedOffset; 
			
			if (trans.localPosition != correctedPosition) 
			{
				trans.localPosition = correctedPosition;
			}
		}
	}
}

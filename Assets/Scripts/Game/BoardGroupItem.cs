/*
 * A list row that stands for boards FromBoard through ToBoard and asks the board list to open that
 * group through SelectedGroup. The down, release and click handlers share the press position and
 * time, so that drags used to scroll the list do not select the row.
 */
using UnityEngine;

public class BoardGroupItem : NorvitiaMonoBehaviour
{
	public const float MOVE_LENGTH = 10.0f;

	public tk2dSlicedSprite SpriteBackground;
	public tk2dTextMesh LabelDescription;
	public tk2dTextMesh LabelProgress;
	public tk2dUIItem uiItem;

    [HideInInspector]
	public int FromBoard = -1;
	[HideInInspector]
	public int ToBoard = -1;

	private Vector3 downPosition = Vector3.zero;
	private float downTime;
	bool didClickThisFrame;

	private void OnEnable()
	{
		uiItem.OnDownUIItem += OnDown;
		uiItem.OnReleaseUIItem += OnRelease;
		uiItem.OnClickUIItem += OnClick;
	}

	private void OnDisable()
	{
		uiItem.OnDownUIItem -= OnDown;
		uiItem.OnReleaseUIItem -= OnRelease;
		uiItem.OnClickUIItem -= OnClick;
	}

	private void OnDown(tk2dUIItem theUIItem)
	{
		didClickThisFrame = false;
		downPosition = Globals.GetMousePosition();
		downTime = Time.time;
	}
	
	private void OnRelease(tk2dUIItem theUIItem)
	{
		// A release within half a second of the press counts as a click if the UI item's own click
		// has not fired, so quick taps are still handled; didClickThisFrame stops a tap being
		// handled twice.
		if (didClickThisFrame == false && Time.time - downTime < 0.5f)
		{
			OnClick(theUIItem);
		}
	}
	
	private void OnClick(tk2dUIItem theUIItem)
	{
		Vector3 amount = Globals.GetMousePosition() - downPosition;
		// The threshold is scaled from camera units to pixels: with 1080 pixels over 540 units,
		// movement must stay under 20 pixels on each axis.
		float amountMultiplier = (float)SceneMain.Instance.CameraGame.pixelHeight / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;
		if (Mathf.Abs(amount.x) < MOVE_LENGTH * amountMultiplier && Mathf.Abs(amount.y) < MOVE_LENGTH * amountMultiplier)
		{
			SceneMain.Instance.TheBoardList.SelectedGroup(this);
		}
		didClickThisFrame = true;
	}
}

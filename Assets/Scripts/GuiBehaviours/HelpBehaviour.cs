/*
 * Help panel for the main panel slot. Each time it opens it fills the stars label from localized
 * text and sets the scrollbar's wheel step from the content length.
 */
using UnityEngine;

public class HelpBehaviour : NorvitiaPanel 
{
	public tk2dTextMesh LabelStars;
	public tk2dUIScrollableArea ScrollableArea = null;
	public tk2dUIScrollbar Scrollbar = null;
		
	public override Transform GetPanelTransform() 
	{
		return SceneMain.Instance.TransformPanelRightHelp;
	}
	
	public override PANEL_TYPE GetPanelType() 
	{
		return PANEL_TYPE.MAIN;
	}
	
	public override void OnShow() 
	{
		tk2dUIScrollableArea.ActiveSwipeList = null;
		
		LabelStars.text = Globals.textManager.GetText("HELP STARS", string.Empty);
		LabelStars.maxChars = LabelStars.text.Length;
		LabelStars.Commit();
		
		// The step is 25 units as a fraction of the content length: content of 500 gives 0.05.
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 25f / ScrollableArea.ContentLength;
	}
}

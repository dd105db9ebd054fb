/*
 * Text input whose setter normalizes new text before it is displayed. In key mode spaces are
 * removed, letters are uppercased and the text is cut to maxCharacterLength; in name mode the text
 * is only cut to that length. The cursor is then moved if the field is selected.
 */
using UnityEngine;

public class Keytk2dUITextInput : tk2dUITextInput 
{
	public bool isKey = false;
	public bool isName = false;
	public override string Text 
	{
		get 
		{
			return text;
		}
		set 
		{
			// Assigning the current value does nothing, so there is no reformat and no cursor
			// move.
			if (text != value) 
			{
				text = value;
				if (isKey) 
				{
					text = text.Replace(" ", string.Empty);
					text = text.ToUpper();
					if (text.Length > maxCharacterLength) 
					{
						text = text.Substring(0, maxCharacterLength);
					}
				}
				else if (isName) 
				{
					if (text.Length > maxCharacterLength) 
					{
						text = text.Substring(0, maxCharacterLength);
					}
				}
				FormatTextForDisplay(text);
				if (isSelected)  
				{
                    SetCursorPosition();
				}
			}
		}
	}
	
	public override void SetCursorPosition() 
	{
        float cursorXPosMultiplier = 1f;
		float xPosOffset = 0.002f;
		// The cursor is offset from the label by its full rendered width (extents times 2). The
		// offset goes right for left anchors and left for right anchors, and covers half the width
		// for other anchors.
		if (inputLabel.anchor == TextAnchor.LowerLeft || inputLabel.anchor == TextAnchor.MiddleLeft || inputLabel.anchor == TextAnchor.UpperLeft) 
		{
			cursorXPosMultiplier = 2f;
		} 
		else if (inputLabel.anchor == TextAnchor.LowerRight || inputLabel.anchor == TextAnchor.MiddleRight || inputLabel.anchor == TextAnchor.UpperRight) 
		{
			cursorXPosMultiplier = -2f;
			xPosOffset = 0.012f;
		}
        cursor.transform.localPosition = new Vector3(inputLabel.transform.localPosition.x + (inputLabel.GetComponent<Renderer>().bounds.extents.x + xPosOffset) * cursorXPosMultiplier, cursor.transform.localPosition.y, cursor.transform.localPosition.z);
	}
}

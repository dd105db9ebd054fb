// Stand-in for 2D Toolkit's tk2dUITextInput.
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
    public tk2dTextMesh inputLabel;
    public GameObject cursor;
    public int maxCharacterLength = 30;

    protected string text = "";
    protected bool isSelected;

    public virtual string Text
    {
        get { return text; }
        set
        {
            text = value;
            FormatTextForDisplay(text);
        }
    }

    public virtual void SetCursorPosition()
    {
    }

    protected void FormatTextForDisplay(string modifiedText)
    {
        if (inputLabel != null)
        {
            inputLabel.text = modifiedText;
            inputLabel.Commit();
        }
    }
}

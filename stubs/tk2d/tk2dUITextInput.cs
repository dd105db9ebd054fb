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

    private TouchScreenKeyboard keyboard;

    // A click on the input's tk2dUIItem (same object) selects it and opens the on-screen keyboard; what is typed
    // there becomes the input's text until the keyboard is done.
    void OnEnable()
    {
        tk2dUIItem item = GetComponent<tk2dUIItem>();
        if (item != null)
        {
            item.OnClickUIItem += Select;
        }
    }

    void OnDisable()
    {
        tk2dUIItem item = GetComponent<tk2dUIItem>();
        if (item != null)
        {
            item.OnClickUIItem -= Select;
        }
        isSelected = false;
        keyboard = null;
    }

    void Select(tk2dUIItem item)
    {
        isSelected = true;
        keyboard = TouchScreenKeyboard.Open(Text, TouchScreenKeyboardType.Default, false, false, false, false, string.Empty);
    }

    void Update()
    {
        if (keyboard != null)
        {
            Text = keyboard.text;
            if (keyboard.done)
            {
                isSelected = false;
                keyboard = null;
            }
        }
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

/*
 * Localized label. Awake registers it in a global list and finds a sibling text mesh.
 * SetLocalizedText looks up TextID, lets an onLocalize handler edit tempText, then writes tempText
 * to the mesh if there is one.
 */
using UnityEngine;

public delegate void OnLocalize( TextBehavior theTextBehavior );

public class TextBehavior : MonoBehaviour
{

	[HideInInspector]
	public string tempText = string.Empty;
	public string TextID;

	public OnLocalize onLocalize;

	tk2dTextMesh textMesh;
	void Awake()
	{
		Globals.ListLocalizeText.Add(this);
		textMesh = this.GetComponent<tk2dTextMesh>();
	}

	void Start()
	{
		SetLocalizedText();
	}

	public void SetLocalizedText()
	{
		tempText = Globals.textManager.GetText(TextID);

		if ( onLocalize != null )
		{
			onLocalize(this);
		}

		if ( textMesh != null )
		{
			textMesh.text = tempText;
			textMesh.maxChars = textMesh.text.Length;
			textMesh.Commit();
		}
	}
}

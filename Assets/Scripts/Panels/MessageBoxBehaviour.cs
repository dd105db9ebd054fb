/*
 * A single shared message box panel. Show stores one callback and fills the labels, and the type
 * picks which controls appear. Confirm, Cancel and Back each hide the panel before handing the
 * result to that callback.
 */
using UnityEngine;

public class MessageBoxBehaviour : MonoBehaviour
{
	public enum MSGBOX_TYPE { OK, YES_NO, KEY };
	public enum MSGBOX_RESULT { CONFIRM, CANCEL };

	public delegate void OnMessageBoxResult(MSGBOX_RESULT result);

	public tk2dTextMesh LabelMessage;
	public tk2dTextMesh LabelButtonConfirm;
	public tk2dTextMesh LabelButtonCancel;
	public GameObject GoButtonCancel;
	public Keytk2dUITextInput TextInput;

	[HideInInspector]
	public bool IsActive = false;

	OnMessageBoxResult callbackResult = null;

	public void Show(MSGBOX_TYPE type, string message, string button1, string button2 = "", string button3 = "", OnMessageBoxResult callback = null)
	{
		// Only one callback is held, so showing a new box before an answer replaces the earlier
		// callback.
		callbackResult = callback;

		SetLabel(LabelMessage, message);
		SetLabel(LabelButtonConfirm, button1);
		SetLabel(LabelButtonCancel, button2);

		// An OK box shows only the confirm button.
		GoButtonCancel.SetActive(type != MSGBOX_TYPE.OK);

		TextInput.gameObject.SetActive(type == MSGBOX_TYPE.KEY);
		if (type == MSGBOX_TYPE.KEY)
		{
			TextInput.Text = string.Empty;
		}

		SceneMain.Instance.TransformPanelMessageBox.SetWithCurrentZ(Vector3.zero);
		SceneMain.Instance.TransformPanelMessageBox.gameObject.SetActive(true);
		IsActive = true;
	}

	void SetLabel(tk2dTextMesh label, string text)
	{
		label.text = text;
		// maxChars is set to fit each text exactly.
		label.maxChars = text.Length;
		label.Commit();
	}

	void Hide()
	{
		SceneMain.Instance.TransformPanelMessageBox.gameObject.SetActive(false);
		SceneMain.Instance.TransformPanelMessageBox.SetWithCurrentZ(SceneMain.POSITION_COMPLETELY_HIDDEN);
		IsActive = false;
	}

	void Answer(MSGBOX_RESULT result)
	{
		// The field is cleared before the call, so a callback that calls Show keeps its newly
		// stored callback.
		OnMessageBoxResult callback = callbackResult;
		callbackResult = null;
		Hide();

		// the callback may show the next message box
		if (callback != null)
		{
			callback(result);
		}
	}

	public void ButtonConfirm()
	{
		Answer(MSGBOX_RESULT.CONFIRM);
	}

	public void ButtonCancel()
	{
		Answer(MSGBOX_RESULT.CANCEL);
	}

	public void ButtonBack()
	{
		Answer(MSGBOX_RESULT.CANCEL);
	}
}

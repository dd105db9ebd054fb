/*
 * Slides the progress panel in from its hidden top position to the screen centre over 1 s, and
 * back out on Hide. The panel is deactivated only once the hide tween finishes.
 */
using UnityEngine;

public class PopupProgressBehaviour : NorvitiaMonoBehaviour
{
    #region VARIABLES

    public tk2dTextMesh LabelMessage;
    public tk2dUIScrollbar Scrollbar;

    #endregion

    #region PUBLIC

    public void Show()
    {
        // Keeps the panel's own z so only x and y animate.
        Vector3 midScreenPos = new Vector3(0, 0, SceneMain.Instance.TransformPanelPopupProgress.localPosition.z);

        //set pos
        trans.SetWithCurrentZ(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE);

        SceneMain.Instance.TransformPanelPopupProgress.gameObject.SetActive(true);
        Go.to(SceneMain.Instance.TransformPanelPopupProgress, 1f, new GoTweenConfig().localPosition(midScreenPos, false).setEaseType(GoEaseType.SineOut));
    }

    public void Hide()
    {
        Vector3 topScreenPos = SceneMain.POSITION_TOP_SMALL_PANEL_HIDE;
        topScreenPos.z = SceneMain.Instance.TransformPanelPopupProgress.localPosition.z;

        Go.to(SceneMain.Instance.TransformPanelPopupProgress, 1f, new GoTweenConfig().localPosition(topScreenPos, false).setEaseType(GoEaseType.SineOut).onComplete(OnCompleteHide));
    }

    private void OnCompleteHide(AbstractGoTween tween)
    {
        SceneMain.Instance.TransformPanelPopupProgress.gameObject.SetActive(false);
    }

    #endregion
}

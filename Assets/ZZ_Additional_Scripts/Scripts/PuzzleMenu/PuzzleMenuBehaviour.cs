/*
 * Side panel of puzzle actions: shuffle, hint, restart and close. Showing it reveals the undo list
 * during play and the undo tutorial once. Hiding it clears the highlighted button, hides the undo
 * list and springs that list back to its start height. Button handlers forward to SceneMain and
 * mostly close the panel afterwards.
 */
using UnityEngine;

public class PuzzleMenuBehaviour : NorvitiaPanel
{
    /// <summary>
    /// Red tint for the button of a panel that is showing; COLOR_NOTACTIVE is plain white.
    /// </summary>
    public static Color COLOR_ACTIVE = new Color(186f / 255f, 28f / 255f, 42f / 255f, 255f / 255f);
    public static Color COLOR_NOTACTIVE = new Color(255f / 255f, 255f / 255f, 255f / 255f, 255f / 255f);

    public tk2dBaseSprite LastActiveButton;

    public GoTween TweenHint;
    public GoTween TweenRestart;

    public override Transform GetPanelTransform()
    {
        return SceneMain.Instance.TransformPanelLeftPuzzleMenu;
    }

    public override PANEL_TYPE GetPanelType()
    {
        return PANEL_TYPE.EXTRA_BAR;
    }

    public override void OnHideFinished()
    {
        base.OnHideFinished();

        SceneMain.Instance.TheTutorial.HideUndoMessage();
    }

    public override void OnShow()
    {
        if (SceneMain.Instance.TheBoard.BoardState == Board.BOARD_STATE.PLAYING)
        {
            SceneMain.Instance.ShowUndoList();
        }

        if (!Globals.options.TutorialUndoShown)
        {
            SceneMain.Instance.TheTutorial.ShowUndoMessage();
        }
    }

    public override void OnHide()
    {
        DeactivateActiveButton();

        // Guards against the board already being gone when the panel hides.
        if (SceneMain.Instance.TheBoard != null)
        {
            if (SceneMain.Instance.TheBoard.BoardState == Board.BOARD_STATE.PLAYING)
            {
                SceneMain.Instance.HideUndoList();
            }

            SceneMain.Instance.TheBoard.SpringUndoListTo(SceneMain.Instance.TheBoard.UndoListPositionStartY);
        }
    }

    public void DeactivateActiveButton()
    {
        CheckActiveButton(null, null);
    }

    /// <summary>
    /// Always resets the previous button to white first. A new button is recorded only when both
    /// arguments are non-null, so passing nulls just clears the highlight.
    /// </summary>
    private void CheckActiveButton(tk2dBaseSprite spriteButton, NorvitiaPanel thePanel)
    {
        if (LastActiveButton != null)
        {
            LastActiveButton.color = COLOR_NOTACTIVE;
        }

        LastActiveButton = null;

        if (spriteButton != null && thePanel != null)
        {
            spriteButton.color = thePanel.PanelState == PANEL_STATE.SHOWING ? COLOR_ACTIVE : COLOR_NOTACTIVE;

            LastActiveButton = spriteButton;
        }
    }

    public void ButtonShuffle()
    {
        if (SceneMain.Instance.TheBoard.BoardState == Board.BOARD_STATE.PLAYING)
        {
            SceneMain.Instance.TheBoard.Show();

            // The menu closes only when Shuffle reports success; a failed shuffle leaves it open.
            if (SceneMain.Instance.TheBoard.Shuffle(false))
            {
                SceneMain.Instance.ThePuzzleMenuBehaviour.Activate(-1f);
            }
        }
    }

    public void ButtonClose()
    {
        SceneMain.Instance.ThePuzzleMenuBehaviour.Activate(-1f);
        // Drops the reference without recolouring the sprite.
        LastActiveButton = null;
    }

    public void ButtonHint()
    {
        SceneMain.Instance.ButtonHint();

        Activate(-1f);
    }

    public void ButtonRestart()
    {
        SceneMain.Instance.ButtonRestartBoard();
    }
    
}

/*
 * Runs the side menu bar, which opens the boards, options, goals and upgrade panels and highlights
 * the button of the panel it opened. Start removes the anchors of hidden buttons from ListButtons
 * before RepositionButtons stacks the remaining ones, so no gap is left. LastActiveButton
 * remembers the tinted button, so the next press can reset it to white. Hiding the menu clears
 * that highlight and springs the board's undo list back to its start position.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMenuBehaviour : NorvitiaPanel
{
    /// <summary>
    /// Buttons whose panel is showing get COLOR_ACTIVE, and all other buttons return to plain
    /// white.
    /// </summary>
    public static Color COLOR_ACTIVE = new Color( 0.7294118f, 0.10980392f, 0.16470589f, 1f );            public static Color COLOR_NOTACTIVE = new Color( 1f, 1f, 1f, 1f );

    public GameObject GoButtonExit, GoButtonUpgrade;
    public tk2dBaseSprite SpriteButtonBoards, SpriteButtonOptions, SpriteButtonGoals, SpriteButtonUpgrade;
    public tk2dBaseSprite LastActiveButton;
    public List<GuiAnchor> ListButtons = new List<GuiAnchor>();

    public override Transform GetPanelTransform()
    {
        return SceneMain.Instance.TransformPanelLeftGameMenu;
    }

    public override PANEL_TYPE GetPanelType()
    {
        return NorvitiaPanel.PANEL_TYPE.BAR;
    }

    void Start()
    {
        SetUpgradeButton();
        SetExitButton();
        RepositionButtons();
    }

    public void RepositionButtons()
    {
        // The first button sits at -74 and each following one 52 lower, at -126, then -178, and so
        // on. Null entries are skipped and take no slot.
        float y = -74f; foreach ( GuiAnchor ga in ListButtons )
        {
            if ( ga != null )
            {
                ga.anchorOffset.y = y; ga.Setup(); y -= 52f;
            }
        }
    }

    public override void OnHideFinished()
    {
        base.OnHideFinished();
    }

    public override void OnShow()
    {
    }

    public override void OnHide()
    {
        DeactivateActiveButton();
// The undo list is hidden only while a board is being played. It is sprung back to its start
// position whenever a board exists.
if ( SceneMain.Instance.TheBoard != null && SceneMain.Instance.TheBoard.BoardState == Board.BOARD_STATE.PLAYING ) { SceneMain.Instance.HideUndoList(); } 
if ( SceneMain.Instance.TheBoard != null) { 
SceneMain.Instance.TheBoard.SpringUndoListTo( SceneMain.Instance.TheBoard.UndoListPositionStartY ); } 

    }

    public void SetExitButton()
    {
        // The exit button appears only in standalone PC builds. Its anchor leaves the layout list
        // so that RepositionButtons closes the gap.
        GoButtonExit.SetActive( Globals.IsStandalonePcBuild() );
        if ( !GoButtonExit.activeSelf )
        { ListButtons.Remove( GoButtonExit.GetComponent<GuiAnchor>() ); }
    }

    public void SetUpgradeButton()
    {
        GoButtonUpgrade.SetActive( true );
        if ( !GoButtonUpgrade.activeSelf )
        { ListButtons.Remove( GoButtonUpgrade.GetComponent<GuiAnchor>() ); }
    }

    public void DeactivateActiveButton()
    {
        CheckActiveButton( null, null );
    }

    private void CheckActiveButton( tk2dBaseSprite spriteButton, NorvitiaPanel thePanel )
    {
        if ( LastActiveButton != null )
        { LastActiveButton.color = COLOR_NOTACTIVE; }
        LastActiveButton = null;
        // The tint is read after the panel's Activate call. If the panel is not showing, the
        // button stays white but is still recorded as LastActiveButton.
        if ( spriteButton != null && thePanel != null )
        {
            spriteButton.color = (thePanel.PanelState == PANEL_STATE.SHOWING) ? COLOR_ACTIVE : COLOR_NOTACTIVE;
            LastActiveButton = spriteButton;
        }
    }

    public void ButtonExit()
    {

        Application.Quit();

    }

    public void ButtonShuffle()
    {
        // Shuffling happens only during play, and the menu closes only if Shuffle reports success.
        if ( SceneMain.Instance.TheBoard.BoardState == Board.BOARD_STATE.PLAYING )
        {
            SceneMain.Instance.TheBoard.Show();
            if ( SceneMain.Instance.TheBoard.Shuffle() )
            {
                SceneMain.Instance.TheGameMenuBehaviour.Activate( -1f );
            }
        }
    }

    public void ButtonBoards()
    {
        SceneMain.Instance.TheBoardGroupList.Activate( 0.01f );
        CheckActiveButton( SpriteButtonBoards, SceneMain.Instance.TheBoardGroupList );
    }

    public void ButtonOptions()
    {
        SceneMain.Instance.TheOptionsBehaviour.Activate( 0.01f );
        CheckActiveButton( SpriteButtonOptions, SceneMain.Instance.TheOptionsBehaviour );
    }

    public void ButtonClose()
    {
        // While the board list is open, Close goes back through the board group list instead of
        // closing the menu. Otherwise the menu closes and the boards button is recorded as last
        // active without being recoloured.
        if ( SceneMain.Instance.TheBoardList.PanelState == PANEL_STATE.SHOWING )
        {
            SceneMain.Instance.TheBoardGroupList.Activate( -1f );
        }
        else
        {
            SceneMain.Instance.TheGameMenuBehaviour.Activate( -1f );
            LastActiveButton = SpriteButtonBoards;
        }
    }

    private void ButtonGoals()
    {
        SceneMain.Instance.TheGoalList.Activate( 0.01f );
        CheckActiveButton( SpriteButtonGoals, SceneMain.Instance.TheGoalList );
    }

    public void ButtonUpgrade()
    {
        // Both flags are cleared before Activate, so the upgrade panel opens with them false.
        SceneMain.Instance.TheUpgradeBehaviour.isExiting = false;
        SceneMain.Instance.TheUpgradeBehaviour.isNag = false;
        SceneMain.Instance.TheUpgradeBehaviour.Activate( 0.01f );
        CheckActiveButton( SpriteButtonUpgrade, SceneMain.Instance.TheUpgradeBehaviour );
    }
}

/*
 * Runs a layered tile-matching board: it builds the board from a text layout, deals tile types so
 * the board can be cleared, handles taps, drags and pinches, and keeps a scrollable undo list of
 * matched pairs. Each change to the board goes through UpdateBoard, which lays out the undo list,
 * recomputes which tiles are locked and counts the remaining matches. BoardTiles, BoardList,
 * MatchableList and UndoList are shared state that almost every method reads or rewrites. A new
 * board runs LoadBoard, then GenerateBoard, then StartBoard. A saved game is rebuilt by Load and
 * shown by ShowLoadedBoard, and a tap is turned into selections, matches or undos in
 * CheckTileHitColliders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Tiles sit in a grid indexed [layer, row, column]. One tile spans two columns and overlaps the
/// rows next to it, so every neighbour test in CanTileBeMoved looks two columns sideways and one
/// row up and down.
/// </summary>
public class Board : NorvitiaMonoBehaviour
{
    /// <summary>
    /// NONE means no board is in play. PLAYING drives Update and the timer. COMPLETED blocks tap,
    /// drag and pinch input.
    /// </summary>
    public enum BOARD_STATE
    {
        NONE,
        PLAYING,
        COMPLETED
    }

    /// <summary>
    /// Numbering starts at 1 because the value is stored as an int under "s.s.boardlist", and Load
    /// falls back to ALL when the key is missing.
    /// </summary>
    public enum LIST_TYPE
    {
        ALL = 1,
        FINISHED,
        UNFINISHED
    }

    public const int AD_BOARDS = 5;
    /// <summary>
    /// NUM_LAYERS, NUM_ROWS and NUM_COLUMNS size the BoardTiles array. Board files and saved
    /// coordinates must stay inside these ranges, or indexing throws.
    /// </summary>
    public const int NUM_LAYERS = 9;
    public const int NUM_ROWS = 16;
    public const int NUM_COLUMNS = 36;

    /// <summary>
    /// Board text assets are split on this exact sequence. A file that uses bare line feeds would
    /// not split into lines, and every row read would fail.
    /// </summary>
    public const string NEWLINE = "\r\n";
    /// <summary>
    /// Z offsets for matched pairs flying into the undo list and for the match particle. Each one
    /// is added to or set on the position so these objects draw apart from the board tiles.
    /// </summary>
    public const float MATCH_FLY_Z = -1f;
    public const float MATCH_PARTICLE_Z = -3.75f;
    /// <summary>
    /// UNDO_SPACE_WIDTH is both how far each tile swings outward at the start of a match flight and
    /// the width of the undo-list collider. UNDO_TILE_OFFSET is the x offset of each tile within an
    /// undo-list row.
    /// </summary>
    public const float UNDO_SPACE_WIDTH = 80f;
    public const float UNDO_TILE_OFFSET = 16f;
    public const float UNDO_FLY_Z = -4.6f;

    /// <summary>
    /// Durations in seconds. Phase 1 is the spline flight to the meeting point, and phase 2 is the
    /// slide into the undo-list row. QUICK is the whole fade when quick matching is on.
    /// </summary>
    public const float MATCH_TIME_PHASE1 = 0.7f;
    public const float MATCH_TIME_PHASE2 = 0.6f;
    public const float MATCH_TIME_QUICK = 0.4f;
    /// <summary>
    /// Smallest size of the undo-list background sprite. It grows by however far the list has been
    /// scrolled past its start position.
    /// </summary>
    public const float UNDO_BACKGROUND_WIDTH = 72f;
    public const float UNDO_BACKGROUND_HEIGHT = 54f;

    /// <summary>
    /// The pinch zoom is clamped between these two. StartBoard overwrites MaxZoomOut with the scale
    /// that fits the whole board, so the player can never zoom out past a full view.
    /// </summary>
    private float MaxZoomOut = 1.0f;
    private float MaxZoomIn = 2f;
    public Transform TransformTiles;
    public Transform TransformUndoList;
    public Transform TransformBackground;
    public BoxCollider ColliderUndoList;

    public Transform PrefabTile;
    public Transform PrefabParticleMatch;

    /// <summary>
    /// Grid of live tiles. A cell is null when empty. Matched tiles stay in their cell until a
    /// shuffle or ClearBoard removes them.
    /// </summary>
    public Tile[,,] BoardTiles = new Tile[NUM_LAYERS, NUM_ROWS, NUM_COLUMNS];
    /// <summary>
    /// BoardList holds every spawned tile on the board, matched ones included. MatchableList is
    /// rebuilt by each CheckTileLocks call. SpawnedList is what ClearSpawnedItems returns to the
    /// pool.
    /// </summary>
    public List<Tile> BoardList = new List<Tile>();
    public List<Tile> MatchableList = new List<Tile>();
    public List<Tile> SpawnedList = new List<Tile>();

    /// <summary>
    /// BoardTime counts seconds of play while StartedTime is set. LastSetTime is the whole second
    /// last written to the timer text. StarTime is the time limit for the third star, and -1 means
    /// StartBoard must compute it.
    /// </summary>
    public float BoardTime;
    public bool StartedTime;
    public int LastSetTime;
    public bool HasUsedHint;
    public bool HasUsedShuffle;
    public int StarTime;
    public int NumShufflesUsed;
    public int NumHintsUsed;

    /// <summary>
    /// Pairs still playing their match tween. While this list or ListAnimationTileUndo is not
    /// empty, Shuffle and CreateBoard refuse to run.
    /// </summary>
    public List<TilePairAnimation> ListAnimationTileMatch = new List<TilePairAnimation>();

    /// <summary>
    /// The board and background scales that fit the screen, stored in the save. After a shuffle,
    /// StartBoard puts them back in place of a fresh fit.
    /// </summary>
    private float OriginalBoardScale = 0;

    private float OriginalBackgroundScale = 0;

    /// <summary>
    /// Set by Shuffle so that the next StartBoard restores the saved scales, if there are any,
    /// instead of recomputing the fit.
    /// </summary>
    private bool ResetScale;

    public BOARD_STATE BoardState;

    /// <summary>
    /// NumTilesLeft counts unmatched tiles. It drops by 2 per match and rises by 2 per undone
    /// entry. NumTilesInBoard counts tiles spawned on the board.
    /// </summary>
    public int NumTilesLeft;

    public int NumTilesInBoard;

    public int NumMatches;

    /// <summary>
    /// Bounds of all tile positions, in TransformTiles-local units. StartBoard uses them to centre
    /// and scale the board.
    /// </summary>
    public Rect BoardSize = new Rect(0, 0, 0, 0);

    public tk2dSpriteCollectionData SpriteCollectionDataMain;

    /// <summary>
    /// Set for the whole time from the start of GenerateBoard until FinishedGenerating runs after
    /// the drop-in animation. A non-forced Shuffle is refused while it is set.
    /// </summary>
    public bool isGenerating = false;

    /// <summary>
    /// Flips on each tile selection so the two hit sounds alternate.
    /// </summary>
    public bool hitSound;

    /// <summary>
    /// Guards the fallback in GenerateBoard. After one failed generation the board is recreated
    /// from its file once. A second failure is logged rather than retried.
    /// </summary>
    private bool failedGenerating = false;

    /// <summary>
    /// Scroll range of the undo list's local y. The start shows the newest pair, and the end is
    /// recomputed by UpdateUndoList from the entry count.
    /// </summary>
    public float UndoListPositionStartY;

    public float UndoListPositionEndY;

    public bool IsDraggingUndoList;

    /// <summary>
    /// Matched pairs in the order they were made, oldest first. UndoTo and Shuffle walk it from the
    /// end.
    /// </summary>
    public List<UndoMatch> UndoList = new List<UndoMatch>();

    public List<TilePairAnimation> ListAnimationTileUndo = new List<TilePairAnimation>();

    /// <summary>
    /// The running bounce tween for the undo list. It is destroyed before any drag or new spring so
    /// two tweens never move the list at once.
    /// </summary>
    public GoTween TweenUndoSpring;

    /// <summary>
    /// Carries the last drag speed into UpdatePlaying, which keeps scrolling the list and decays
    /// the speed toward zero.
    /// </summary>
    public float UndoListVelocity;

    public tk2dSlicedSprite SpriteUndoBackground;

    public Tile SelectedTile;

    /// <summary>
    /// True only while a pinch is in progress. Taps and drags are ignored during that time.
    /// </summary>
    public bool IsZooming;

    /// <summary>
    /// Tap detection state kept between frames by UpdatePlaying. DidOtherGesture is set by an
    /// undo-list drag so that releasing the finger does not also count as a tap.
    /// </summary>
    public float LastTapTime;

    public bool DidTap;

    public bool DidOtherGesture;

    /// <summary>
    /// The puzzle-menu button is shown only when a board is being played.
    /// </summary>
    public void Show()
    {
        trans.gameObject.SetActive(true);
        SceneMain.Instance.GoUndoList.SetActive(true);
        SceneMain.Instance.GoButtonMenu.SetActive(true);
        SceneMain.Instance.GoButtonPuzzleMenu.SetActive(BoardState == BOARD_STATE.PLAYING);
    }

    /// <summary>
    /// Does nothing unless some main panel is open.
    /// </summary>
    public void Hide()
    {
        if (SceneMain.Instance.CurrentMainPanel != null)
        {
            trans.gameObject.SetActive(false);
            SceneMain.Instance.GoUndoList.SetActive(false);
            SceneMain.Instance.GoButtonMenu.SetActive(false);
            SceneMain.Instance.GoButtonPuzzleMenu.SetActive(false);
        }
    }

    /// <summary>
    /// Rebuilds a game in progress from the save, and does nothing when checkIcloud is set. The
    /// tutorial board is never restored.
    /// </summary>
    public void Load(bool checkIcloud)
    {
        try {
            if (checkIcloud)
            {
                return;
            }
            bool state = Globals.savegame.save.GetBool("s.s.state", false, false);
            if (state)
            {
                string boardFile = Globals.savegame.save.GetString("s.s.board", string.Empty, false, true);
                if (boardFile == "standard/tutorial")
                {
                    return;
                }
                // The state is set to PLAYING before the rebuild, so the catch below can reset it
                // to NONE if any entry fails to parse.
                BoardState = BOARD_STATE.PLAYING;
                ClearBoard();
                StartedTime = false;
                BoardTime = Globals.savegame.save.GetFloat("s.s.time", 0, false, false);
                LastSetTime = (int)BoardTime;
                SetTimeText();
                HasUsedHint = Globals.savegame.save.GetBool("s.s.usedhint", false, false);
                HasUsedShuffle = Globals.savegame.save.GetBool("s.s.usedshuffle", false, false);
                StarTime = Globals.savegame.save.GetInt("s.s.startime", -1, false, true, false);
                NumShufflesUsed = Globals.savegame.save.GetInt("s.s.numshufflesused", 0, false, true, false);
                NumHintsUsed = Globals.savegame.save.GetInt("s.s.numhintsused", 0, false, true, false);
                OriginalBoardScale = Globals.savegame.save.GetFloat("s.s.boardscale", OriginalBoardScale, false, false);
                OriginalBackgroundScale = Globals.savegame.save.GetFloat("s.s.backgroundscale", OriginalBackgroundScale, false, false);
                // The board list is reopened on the saved filter and current board. This makes
                // CurrentBoardData point at the restored board again, which Save and FinishedBoard
                // depend on.
                int boardListType = Globals.savegame.save.GetInt("s.s.boardlist", (int)LIST_TYPE.ALL, false, false, false);
                SceneMain.Instance.TheBoardList.ListType = (LIST_TYPE)boardListType;
                SceneMain.Instance.TheBoardList.ShowList(SceneMain.Instance.TheBoardList.ListType);
                SceneMain.Instance.TheBoardList.SetCurrentBoard(boardFile);
                PathologicalGames.SpawnPool pool = PathologicalGames.PoolManager.Pools["PoolMain"];
                string tilesData = Globals.savegame.save.GetString("s.s.tiles", string.Empty, false, true);
                // Each tile entry is "layer-row-column-type-state" and entries are joined by '|'.
                // For example, "0-7-17-5-1" spawns a type-5 tile at [0,7,17] with state 1 cast to
                // TILE_STATE.
                string[] tilesList = tilesData.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < tilesList.Length; i++)
                {
                    string[] tileData = tilesList[i].Split(new string[] { "-" }, StringSplitOptions.None);
                    int l = int.Parse(tileData[0]);
                    int r = int.Parse(tileData[1]);
                    int c = int.Parse(tileData[2]);
                    int tileType = int.Parse(tileData[3]);
                    int tileState = int.Parse(tileData[4]);
                    Transform theTile = pool.Spawn(PrefabTile);
                    theTile.parent = TransformTiles;
                    theTile.name = string.Format("Tile {0:D2}-{1:D2}-{2:D2}", l, r, c);
                    BoardTiles[l, r, c] = theTile.GetComponent<Tile>();
                    BoardTiles[l, r, c].Setup(l, r, c);
                    // Matched tiles are spawned as well, so the board count and the grid match the
                    // saved layout. The undo entries below then take their pairs back out of
                    // NumTilesLeft.
                    NumTilesInBoard++;
                    BoardTiles[l, r, c].TileType = tileType;
                    BoardTiles[l, r, c].OriginalTileType = tileType;
                    BoardTiles[l, r, c].SetupSprite(false);
                    BoardTiles[l, r, c].SetState((Tile.TILE_STATE)tileState);
                    this.BoardList.Add(BoardTiles[l, r, c]);
                    SpawnedList.Add(BoardTiles[l, r, c]);
                }
                NumTilesLeft = NumTilesInBoard;
                string undosData = Globals.savegame.save.GetString("s.s.undos", string.Empty, false, true);
                string[] undosList = undosData.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                for (int u = 0; u < undosList.Length; u++)
                {
                    // Each undo entry holds the original coordinates of both tiles, six ints in
                    // all. Both tiles must already be in BoardTiles from the loop above.
                    // TimeMatched = -1 marks the entry as restored rather than made during this
                    // session.
                    string[] theData = undosList[u].Split(new string[] { "-" }, StringSplitOptions.None);
                    int aL = int.Parse(theData[0]);
                    int aR = int.Parse(theData[1]);
                    int aC = int.Parse(theData[2]);
                    int bL = int.Parse(theData[3]);
                    int bR = int.Parse(theData[4]);
                    int bC = int.Parse(theData[5]);
                    UndoMatch theUndoMatch = new UndoMatch();
                    theUndoMatch.TileA = BoardTiles[aL, aR, aC];
                    theUndoMatch.TileB = BoardTiles[bL, bR, bC];
                    theUndoMatch.TileA.UndoMatch = theUndoMatch;
                    theUndoMatch.TileB.UndoMatch = theUndoMatch;
                    theUndoMatch.TimeMatched = -1f;
                    UndoList.Add(theUndoMatch);
                    NumTilesLeft -= 2;
                }
                // UpdateBoard places the restored pairs in the undo list and recomputes the locks.
                // The tiles are then parked far above the view at y 5000. They stay there until
                // StartBoard, run by ShowLoadedBoard, resets TransformTiles' position.
                UpdateBoard();
                TransformTiles.SetY(5000f);
                if (SceneMain.Instance.hasRunLateStartStartup)
                {
                    ShowLoadedBoard();
                }
            }

        } catch (Exception) {
            // saved tiles or undos that don't fit: no board in play, rather than a half-built one
            ClearBoard();
            BoardState = BOARD_STATE.NONE;
        }
    }

    /// <summary>
    /// StartBoard overwrites the two scale fields with the fit it computes, because ResetScale is
    /// normally false. The saved values are read back afterwards so the next Save keeps them.
    /// </summary>
    public void ShowLoadedBoard()
    {
        StartBoard(false);
        OriginalBoardScale = Globals.savegame.save.GetFloat("s.s.boardscale", OriginalBoardScale, false, false);
        OriginalBackgroundScale = Globals.savegame.save.GetFloat("s.s.backgroundscale", OriginalBackgroundScale, false, false);
    }

    /// <summary>
    /// Writes the in-play board under the "s.s." keys in the format Load parses. Only the state
    /// flag is written when no board is playing.
    /// </summary>
    public void Save()
    {
        Globals.savegame.save.SetBool("s.s.state", BoardState == BOARD_STATE.PLAYING, false);
        if (BoardState == BOARD_STATE.PLAYING)
        {
            if (SceneMain.Instance.TheBoardList.CurrentBoardData != null)
            {
                Globals.savegame.save.SetString("s.s.board", SceneMain.Instance.TheBoardList.CurrentBoardData.BoardFile, false);
            }
            Globals.savegame.save.SetFloat("s.s.time", BoardTime, false);
            Globals.savegame.save.SetBool("s.s.usedhint", HasUsedHint, false);
            Globals.savegame.save.SetBool("s.s.usedshuffle", HasUsedShuffle, false);
            Globals.savegame.save.SetInt("s.s.startime", StarTime, false);
            Globals.savegame.save.SetInt("s.s.numshufflesused", NumShufflesUsed, false);
            Globals.savegame.save.SetInt("s.s.numhintsused", NumHintsUsed, false);
            Globals.savegame.save.SetFloat("s.s.boardscale", OriginalBoardScale, false);
            Globals.savegame.save.SetFloat("s.s.backgroundscale", OriginalBackgroundScale, false);
            // The selection is cleared before the tiles are serialised. Otherwise SELECTED would
            // be saved as a tile state and restored on the next load.
            if (SelectedTile != null)
            {
                SelectedTile.SetState(Tile.TILE_STATE.OPEN);
                SelectedTile = null;
            }
            if (this.BoardList != null)
            {
                StringBuilder tileData = new StringBuilder();
                for (int i = 0; i < this.BoardList.Count; i++)
                {
                    Tile theTile = this.BoardList[i];
                    if (theTile != null)
                    {
                        // Original coordinates are saved, not current ones, and Load indexes
                        // BoardTiles with them. The separator is skipped only after the last list
                        // index, so a null last tile would leave a trailing '|'. Load drops that
                        // with RemoveEmptyEntries.
                        tileData.AppendFormat("{0}-{1}-{2}-{3}-{4}", new object[] { theTile.OriginalLayer, theTile.OriginalRow, theTile.OriginalColumn, theTile.TileType, (int)theTile.State });
                        if (i != this.BoardList.Count - 1)
                        {
                            tileData.Append("|");
                        }
                    }
                }
                Globals.savegame.save.SetString("s.s.tiles", tileData.ToString(), false);
            }
            if (UndoList != null)
            {
                StringBuilder undosData = new StringBuilder();
                for (int i = 0; i < UndoList.Count; i++)
                {
                    UndoMatch theUndo = UndoList[i];
                    if (theUndo != null)
                    {
                        // Only coordinates are saved. Load finds each pair again in BoardTiles, so
                        // both tiles of every entry must also be in BoardList.
                        undosData.AppendFormat("{0}-{1}-{2}-{3}-{4}-{5}", new object[] { theUndo.TileA.OriginalLayer, theUndo.TileA.OriginalRow, theUndo.TileA.OriginalColumn, theUndo.TileB.OriginalLayer, theUndo.TileB.OriginalRow, theUndo.TileB.OriginalColumn });
                        if (i != UndoList.Count - 1)
                        {
                            undosData.Append("|");
                        }
                    }
                }
                Globals.savegame.save.SetString("s.s.undos", undosData.ToString(), false);
            }
        }
    }

    /// <summary>
    /// Called from UpdatePlaying on a short release. The screen point is converted to world space,
    /// and tiles are hit-tested only while no undo tween is running, because those tiles are still
    /// flying back to the board.
    /// </summary>
    public void Tap(Vector2 pos)
    {
        LastTapTime = Time.time;
        DidTap = false;
        if (SceneMain.Instance.TheTutorial.TutorialTouchMessage)
        {
            return;
        }
        if (BoardState == BOARD_STATE.COMPLETED)
        {
            return;
        }
        if (SceneMain.Instance.CurrentMainPanel != null)
        {
            return;
        }
        if (IsZooming == false)
        {
            Vector3 screenPos = new Vector3(pos.x, pos.y, 0);
            Vector3 worldPos = SceneMain.Instance.CameraGame.ScreenToWorldPoint(screenPos);
            if (ListAnimationTileUndo.Count == 0)
            {
                CheckTileHitColliders(worldPos);
            }
        }
    }

    /// <summary>
    /// kx_constant turns screen pixels into camera units. For example, extents 768 high on a
    /// 1536-pixel screen give 0.5, so a 10-pixel drag moves 5 units.
    /// </summary>
    public void OnDrag(DragGesture gesture)
    {
        Rect screenExtents = SceneMain.Instance.tk2dCameraGame.ScreenExtents;
        float kx_constant = screenExtents.height / SceneMain.Instance.CameraGame.pixelHeight;
        if (SceneMain.Instance.TheTutorial.TutorialTouchMessage)
        {
            return;
        }
        if (BoardState == BOARD_STATE.COMPLETED)
        {
            return;
        }
        if (SceneMain.Instance.CurrentMainPanel != null)
        {
            return;
        }
        if (IsZooming == false)
        {
            Vector3 screenPos = new Vector3(gesture.Position.x, gesture.Position.y, 0);
            Vector3 worldPos = SceneMain.Instance.CameraGame.ScreenToWorldPoint(screenPos);
            // A drag that starts on the undo-list collider scrolls the list, but only while the
            // puzzle menu is showing. Any other drag pans the board, unless an undo-list drag is
            // already under way.
            Collider hitObject = CheckDragHitColliders(worldPos);
            if (hitObject == ColliderUndoList)
            {
                if (SceneMain.Instance.ThePuzzleMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING)
                {
                    CleanSpringUndoList();
                    UndoListVelocity = 0;
                    float newPos = TransformUndoList.localPosition.y + gesture.DeltaMove.y * kx_constant;
                    newPos = Mathf.Clamp(newPos, UndoListPositionStartY, UndoListPositionEndY);
                    TransformUndoList.localPosition = new Vector3(TransformUndoList.localPosition.x, newPos, TransformUndoList.localPosition.z);
                    IsDraggingUndoList = true;
                    DidOtherGesture = true;
                    // The background grows with the scroll. For example, with the list 30 units
                    // past its start the sprite is 54 + 30 = 84 high, and it never goes below 54.
                    float theBGHeight = UNDO_BACKGROUND_HEIGHT + (newPos - UndoListPositionStartY);
                    SpriteUndoBackground.dimensions = new Vector2(UNDO_BACKGROUND_WIDTH, theBGHeight < UNDO_BACKGROUND_HEIGHT ? UNDO_BACKGROUND_HEIGHT : theBGHeight);
                    SceneMain.Instance.HidePanelNoMoreMatches(false);
                }
            }
            else if (IsDraggingUndoList == false)
            {
                Vector3 newPos = trans.localPosition;
                newPos += new Vector3(gesture.DeltaMove.x * kx_constant, gesture.DeltaMove.y * kx_constant, 0);
                trans.localPosition = newPos;

                ClampBoardPosition(newPos);
            }
        }
        // At the end of a drag, the last frame's movement becomes the coast speed that
        // UpdatePlaying applies. This happens only if the list was being dragged.
        if (gesture.State == GestureRecognitionState.Ended)
        {
            if (IsDraggingUndoList)
            {
                UndoListVelocity = gesture.DeltaMove.y * kx_constant;
            }
            IsDraggingUndoList = false;
        }
    }

    /// <summary>
    /// The Started frame is skipped, and the scale changes by the pinch delta times 0.01 on PC or
    /// 0.0025 elsewhere. For example, a delta of 20 on mobile adds 0.05, and the result is clamped
    /// between MaxZoomOut and MaxZoomIn.
    /// </summary>
    public void OnPinch(PinchGesture gesture)
    {
        if (SceneMain.Instance.TheTutorial.TutorialTouchMessage)
        {
            return;
        }
        if (BoardState == BOARD_STATE.COMPLETED)
        {
            return;
        }
        if (gesture.State == GestureRecognitionState.Started)
        {
            return;
        }
        if (SceneMain.Instance.CurrentMainPanel != null)
        {
            return;
        }
        float kx_currentScale = trans.localScale.x + gesture.Delta * (Globals.IsPcBuild() ? 0.01f : 0.0025f);
        kx_currentScale = Mathf.Clamp(kx_currentScale, MaxZoomOut, MaxZoomIn);
        trans.localScale = new Vector3(kx_currentScale, kx_currentScale, kx_currentScale);
        ClampBoardPosition(trans.localPosition);
        // Panning is re-clamped after every scale change, because the allowed range shrinks as the
        // board zooms out.
        IsZooming = (gesture.State == GestureRecognitionState.InProgress);
    }

    /// <summary>
    /// The board may move only as far as its extra size beyond the fitted zoom. For example, with
    /// extents 1024 wide, scale 1.5, MaxZoomOut 1 and background scale 1, x is kept in [-256, 256].
    /// At the fitted zoom the range is zero, so the board snaps to the origin. The clamped values
    /// are truncated to whole units.
    /// </summary>
    private void ClampBoardPosition(Vector3 newPos)
    {
        float kx_diffScale = trans.localScale.x - MaxZoomOut;
        float kx_width = SceneMain.Instance.tk2dCameraGame.ScreenExtents.width * kx_diffScale * TransformBackground.localScale.x;
        float kx_height = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height * kx_diffScale * TransformBackground.localScale.y;
        Rect kx_rect = new Rect(-(kx_width / 2), -(kx_height / 2), kx_width, kx_height);
        newPos = new Vector3((int)Mathf.Clamp(newPos.x, kx_rect.xMin, kx_rect.xMax), (int)Mathf.Clamp(newPos.y, kx_rect.yMin, kx_rect.yMax), newPos.z);
        trans.localPosition = newPos;
    }

    /// <summary>
    /// Returns the nearest collider straight along +z from the touch point, or null when nothing is
    /// hit.
    /// </summary>
    private Collider CheckDragHitColliders(Vector3 position)
    {
        RaycastHit hit;
        if (Physics.Raycast(position, Vector3.forward, out hit))
        {
            return hit.collider;
        }
        return null;
    }

    /// <summary>
    /// Turns a tap into a selection, a match, an undo, or a shake of a locked tile. Any exception
    /// is swallowed, so a failed tap leaves the state as it was at the moment it threw.
    /// </summary>
    private void CheckTileHitColliders(Vector3 position)
    {
        try {
            RaycastHit hit;
            // A tap that lands on a GUI-layer collider other than the two menu buttons belongs to
            // the UI, so the board ignores it.
            if (Physics.Raycast(position, Vector3.forward, out hit, Mathf.Infinity, 1 << Globals.UNITY_LAYER_GUI))
            {
                if (hit.collider != null && hit.collider.name != SceneMain.Instance.GoButtonMenu.name && hit.collider.name != SceneMain.Instance.GoButtonPuzzleMenu.name)
                {
                    return;
                }
            }
            RaycastHit[] hits = Physics.RaycastAll(position, Vector3.forward);
            if (hits != null && hits.Length > 0)
            {
                Tile theTileOpen = null;
                Tile theTileLocked = null;
                bool hasPressedTile = false;
                bool hitTile = false;
                bool hitTileLocked = false;
                bool hitTileOpen = false;
                List<RaycastHit> hitList = new List<RaycastHit>(hits);
                // Colliders that are not tiles sort first. Tiles then sort by descending score,
                // where the score is the layer, plus 1 unless the tile is locked, plus 1 over the
                // distance to its centre. For example, an open tile on layer 2 at distance 10
                // scores 3.1, and a locked one on layer 2 at distance 5 scores 2.2, so the open
                // tile is tried first.
                hitList.Sort((x, y) =>
                {
                    Tile xTile = x.transform.GetComponent<Tile>();
                    Tile yTile = y.transform.GetComponent<Tile>();
                    if (xTile == null) return yTile == null ? 0 : -1;
                    if (yTile == null) return 1;
                    float xd = 0;
                    float yd = 0;
                    switch (xTile.State)
                    {
                    case Tile.TILE_STATE.LOCKED:
                        xd = xTile.Layer + (1f / Vector2.Distance(position, x.collider.bounds.center));
                        break;
                    case Tile.TILE_STATE.MATCHED:
                        xd = xTile.Layer + 1 + (1f / Vector2.Distance(position, x.collider.bounds.center));
                        break;
                    default:
                        xd = xTile.Layer + 1 + (1f / Vector2.Distance(position, x.collider.bounds.center));
                        break;
                    }
                    switch (yTile.State)
                    {
                    case Tile.TILE_STATE.LOCKED:
                        yd = yTile.Layer + (1f / Vector2.Distance(position, y.collider.bounds.center));
                        break;
                    case Tile.TILE_STATE.MATCHED:
                        yd = yTile.Layer + 1 + (1f / Vector2.Distance(position, y.collider.bounds.center));
                        break;
                    default:
                        yd = yTile.Layer + 1 + (1f / Vector2.Distance(position, y.collider.bounds.center));
                        break;
                    }
                    return yd.CompareTo(xd);
                });

                // Hits are visited best first. Tiles still playing their match tween are skipped,
                // and the loop stops at the first action: undoing a matched tile, a first
                // selection, or a match. An open tile of a different type is kept only as a
                // candidate selection.
                for (int i = 0; i < hitList.Count; i++)
                {
                    RaycastHit aRay = hitList[i];
                    if (aRay.collider != null)
                    {
                        if (aRay.collider.tag == Globals.UNITY_TAG_TILE)
                        {
                            Tile tile = aRay.collider.gameObject.GetComponent<Tile>();
                            if (tile != null && tile.MatchAnimation == null)
                            {
                                hitTile = true;
                                if (tile.State == Tile.TILE_STATE.LOCKED)
                                {
                                    if (theTileLocked == null)
                                    {
                                        theTileLocked = tile;
                                    }
                                    hitTileLocked = true;
                                }
                                else
                                {
                                    hitTileOpen = true;
                                    // A tile that is already matched is in the undo list, so
                                    // tapping it undoes back to and including its pair, provided
                                    // the puzzle menu is showing. Running match tweens are stopped
                                    // first.
                                    if (tile.State == Tile.TILE_STATE.MATCHED)
                                    {
                                        if (SceneMain.Instance.ThePuzzleMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING)
                                        {
                                            StopAllTileMatchAnimations();
                                            UndoTo(tile.UndoMatch);
                                        }
                                        break;
                                    }
                                    
                                    if (SelectedTile == null)
                                    {
                                        SelectedTile = tile;
                                        SelectedTile.SetState(Tile.TILE_STATE.SELECTED);
                                        PlayTileHitSound();
                                        break;
                                    }
                                    else
                                    {
                                        if (SelectedTile != tile)
                                        {
                                            // Two different tiles of the same type make a match.
                                            // UpdateBoard recomputes locks and remaining matches
                                            // straight away, and the board may autosave.
                                            if (SelectedTile.TileType == tile.TileType)
                                            {
                                                CreateMatch(SelectedTile, tile);
                                                SelectedTile = null;
                                                UpdateBoard();
                                                AutoSaveBoard();
                                                hasPressedTile = true;
                                                break;
                                            }
                                            else
                                            {
                                                if (theTileOpen == null)
                                                {
                                                    theTileOpen = tile;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // When only locked tiles were hit, the first one shakes together with every tile
                // recorded as locking it, which shows why it cannot be taken.
                if (hitTileLocked && !hitTileOpen && theTileLocked != null)
                {
                    for (int i = 0; i < theTileLocked.ListBeingLockedBy.Count; i++)
                    {
                        Tile lockedTile = theTileLocked.ListBeingLockedBy[i];
                        if (lockedTile != null)
                        {
                            lockedTile.CreateTweenShake();
                        }
                    }
                    theTileLocked.CreateTweenShake();
                }
                
                // Any tile hit springs a scrolled undo list back to its start. The positions are
                // compared as ints, so a difference of less than one unit does not trigger it.
                if (hitTile)
                {
                    if ((int)TransformUndoList.localPosition.y != (int)UndoListPositionStartY)
                    {
                        SpringUndoListTo(UndoListPositionStartY);
                    }
                }
                // No match was made but an open tile of a different type was hit, so the selection
                // moves to that tile. This branch is reached only when a tile was already
                // selected.
                if (hasPressedTile == false && theTileOpen != null)
                {
                    SelectedTile.SetState(Tile.TILE_STATE.OPEN);
                    SelectedTile = null;
                    SelectedTile = theTileOpen;
                    SelectedTile.SetState(Tile.TILE_STATE.SELECTED);
                    PlayTileHitSound();
                }

            }

            // After any tap, the current bar panels are activated again. With no bar panel and no
            // board, the game menu opens, unless it is already showing or the no-more-matches
            // panel is up.
            if (SceneMain.Instance.CurrentExtraBarPanel != null && !SceneMain.Instance.TransformPanelNoMoreMatches.gameObject.activeSelf)
            {
                SceneMain.Instance.CurrentExtraBarPanel.Activate();
            }

            if (SceneMain.Instance.CurrentBarPanel != null)
            {
                SceneMain.Instance.CurrentBarPanel.Activate();
            }
            else if (BoardState == BOARD_STATE.NONE && SceneMain.Instance.TheGameMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING && !SceneMain.Instance.TransformPanelNoMoreMatches.gameObject.activeSelf)
            {
                SceneMain.Instance.TheGameMenuBehaviour.Activate();
            }
        } catch (Exception) {

        }
    }

    /// <summary>
    /// Autosaves after every 40th tile removed, at 40, 80, 120 and so on. Because undos raise
    /// NumTilesLeft again, the same count can trigger more than one save.
    /// </summary>
    public void AutoSaveBoard()
    {
        int tilesCompleted = NumTilesInBoard - NumTilesLeft;
        if (tilesCompleted >= 40)
        {
            if (tilesCompleted % 40 == 0)
            {
                Globals.savegame.Save(false, true);
                PlayerPrefs.Save();
            }
        }
    }

    /// <summary>
    /// Calls SetState with each tile's current state, which reapplies it without changing it.
    /// </summary>
    public void UpdateTilesetStates()
    {
        for (int i = 0; i < this.BoardList.Count; i++)
        {
            Tile theTile = this.BoardList[i];
            if (theTile != null)
            {
                theTile.SetState(theTile.State);
            }
        }
    }

    /// <summary>
    /// Maps each tile's generated type onto the current tileset by taking it modulo NumTiles, with
    /// 0 replaced by 1. For example, with 36 tiles, type 36 becomes 0 and so shows as 1. Positions
    /// are then recalculated for the tileset's sizes.
    /// </summary>
    public void SetTileset()
    {
        for (int i = 0; i < this.BoardList.Count; i++)
        {
            Tile theTile = this.BoardList[i];
            if (theTile != null)
            {
                theTile.TileType = theTile.OriginalTileType % SceneMain.Instance.TheTileset.NumTiles;
                if (theTile.TileType == 0)
                {
                    theTile.TileType = 1;
                }
                theTile.SetupSprite(false);
                theTile.CalculateOriginalPosition();
            }
        }
    }

    private void PlayTileHitSound()
    {
        SceneMain.Instance.PlaySoundClip(hitSound ? SceneMain.Instance.TheSoundCore.SoundTileHit1 : SceneMain.Instance.TheSoundCore.SoundTileHit2);
        hitSound = !hitSound;
    }

    /// <summary>
    /// Waits 0.65 s, just under the 0.7 s flight phase, and then plays a pooled match particle at
    /// the pair's midpoint, in front of the board.
    /// </summary>
    private IEnumerator CreateParticleMatch(Vector3 pos)
    {
        yield return new WaitForSeconds(0.65f);
        Vector3 spawnPos = pos;
        spawnPos.z = MATCH_PARTICLE_Z;
        PathologicalGames.SpawnPool pool = PathologicalGames.PoolManager.Pools["PoolMain"];
        ParticleSystem particle = pool.Spawn(PrefabParticleMatch.gameObject.GetComponent<ParticleSystem>(), spawnPos, Quaternion.identity);
        particle.Stop(true);
        particle.Clear(true);
        particle.Play(true);
    }

    /// <summary>
    /// Starts the match animation, marks both tiles MATCHED and appends a flying UndoMatch. The
    /// first match also starts the board timer.
    /// </summary>
    public void CreateMatch(Tile a, Tile b)
    {
        StartedTime = true;
        NumTilesLeft -= 2;
        // Quick mode only fades both sprites to invisible over 0.4 s, parented under the undo
        // list. TweenCompletedTileMatch later restores their colour once the list has placed them.
        if (Globals.options.QuickMatch)
        {
            TilePairAnimation tilePair = new TilePairAnimation();
            tilePair.TileA = a;
            tilePair.TileB = b;
            tilePair.TileA.trans.parent = TransformUndoList;
            tilePair.TileB.trans.parent = TransformUndoList;
            tilePair.TileA.trans.SetZ(TransformUndoList.position.z + MATCH_FLY_Z);
            tilePair.TileB.trans.SetZ(TransformUndoList.position.z + MATCH_FLY_Z);
            tilePair.TweenTileA = new TweenSequence(tilePair.TileA.SpriteTile, TweenCompletedTileMatch);
            tilePair.TweenTileB = new TweenSequence(tilePair.TileB.SpriteTile, TweenCompletedTileMatch);
            tilePair.TweenTileA.Add(MATCH_TIME_QUICK, new GoTweenConfig().colorProp("color", Globals.COLOR_INVISIBLE).setEaseType(GoEaseType.Lerp));
            tilePair.TweenTileB.Add(MATCH_TIME_QUICK, new GoTweenConfig().colorProp("color", Globals.COLOR_INVISIBLE).setEaseType(GoEaseType.Lerp));
            tilePair.TweenTileA.Play();
            tilePair.TweenTileB.Play();
            ListAnimationTileMatch.Add(tilePair);
            a.MatchAnimation = tilePair;
            b.MatchAnimation = tilePair;
        }
        else
        {
            TilePairAnimation tilePair = new TilePairAnimation();
            tilePair.TileA = a;
            tilePair.TileB = b;
            tilePair.TileA.trans.parent = TransformUndoList;
            tilePair.TileB.trans.parent = TransformUndoList;
            tilePair.TileA.trans.SetZ(TransformUndoList.position.z + MATCH_FLY_Z);
            tilePair.TileB.trans.SetZ(TransformUndoList.position.z + MATCH_FLY_Z);
            tilePair.TweenTileA = new TweenSequence(tilePair.TileA.trans, TweenCompletedTileMatch);
            tilePair.TweenTileB = new TweenSequence(tilePair.TileB.trans, TweenCompletedTileMatch);
            float matchOffset = SceneMain.Instance.TheTileset.MatchOffset;

            Vector3 startPosA = tilePair.TileA.trans.position;
            Vector3 startPosB = tilePair.TileB.trans.position;

            Vector3 toPosA = Vector3.zero;
            Vector3 toPosB = Vector3.zero;

            Vector3 posA = Vector3.zero;
            Vector3 posB = Vector3.zero;

            float offA = 0;
            float offB = 0;

            float zA = 0;
            float zB = 0;
            // The left tile swings further left and the right one further right by
            // UNDO_SPACE_WIDTH, then both meet at the midpoint offset by ±MatchOffset. For
            // example, with A at x 100 and B at x 300, A goes to 20 and then 200 - MatchOffset,
            // while B goes to 380 and then 200 + MatchOffset. The right-hand tile gets the extra
            // 0.01 z so the two never share a depth.
            if (startPosA.x < startPosB.x)
            {
                toPosA.x = (startPosA.x - UNDO_SPACE_WIDTH);
                toPosB.x = (startPosB.x + UNDO_SPACE_WIDTH);

                offA = -matchOffset;
                offB = matchOffset;

                zA = 0;
                zB = 0.01f;
            }
            else
            {
                toPosA.x = (startPosA.x + UNDO_SPACE_WIDTH);
                toPosB.x = (startPosB.x - UNDO_SPACE_WIDTH);

                offA = matchOffset;
                offB = -matchOffset;

                zA = 0.01f;
                zB = 0;

            }

			// The midpoint is taken with Vector2, so its z is 0. All z values are set explicitly
			// below.
			posA = Vector2.Lerp(startPosA, startPosB, 0.5f);
			posB = posA;

            posA.x += offA;
            posB.x += offB;

            toPosA.y = posA.y;
            toPosB.y = posB.y;

            startPosA.z = TransformUndoList.position.z + MATCH_FLY_Z + zA;
            startPosB.z = TransformUndoList.position.z + MATCH_FLY_Z + zB;
            toPosA.z = TransformUndoList.position.z + MATCH_FLY_Z + zA;
            toPosB.z = TransformUndoList.position.z + MATCH_FLY_Z + zB;
            posA.z = TransformUndoList.position.z + MATCH_FLY_Z + zA;
            posB.z = TransformUndoList.position.z + MATCH_FLY_Z + zB;

            Vector3 scaleToPos = new Vector3(SceneMain.Instance.TheTileset.UndoScale, SceneMain.Instance.TheTileset.UndoScale, SceneMain.Instance.TheTileset.UndoScale);

            // Each spline runs from the start, to the outward point at the meeting height, to the
            // meeting point, while the tile shrinks to the tileset's UndoScale over 0.7 s.
            GoSpline splineA = new GoSpline(new Vector3[] { startPosA, toPosA, posA });
            GoSpline splineB = new GoSpline(new Vector3[] { startPosB, toPosB, posB });
            tilePair.TweenTileA.Add(MATCH_TIME_PHASE1, new GoTweenConfig().positionPath(splineA).scale(scaleToPos).setEaseType(GoEaseType.Lerp));
            tilePair.TweenTileB.Add(MATCH_TIME_PHASE1, new GoTweenConfig().positionPath(splineB).scale(scaleToPos).setEaseType(GoEaseType.Lerp));
            // A zero-length custom step sets the position exactly to the meeting point before the
            // second phase begins.
            TweenItem jumpTweenA = new TweenItem(0, null);
            jumpTweenA.tweenItemType = TweenItem.TWEENITEM_TYPE.POSITION;
            jumpTweenA.positionTarget = posA;
            tilePair.TweenTileA.AddCustom(jumpTweenA);
            TweenItem jumpTweenB = new TweenItem(0, null);
            jumpTweenB.positionTarget = posB;
            jumpTweenB.tweenItemType = TweenItem.TWEENITEM_TYPE.POSITION;
            tilePair.TweenTileB.AddCustom(jumpTweenB);

            StartCoroutine(CreateParticleMatch(Vector2.Lerp(startPosA, startPosB, 0.5f)));

            if (startPosA.x < startPosB.x)
            {
                offA = -UNDO_TILE_OFFSET;
                offB = UNDO_TILE_OFFSET;
            }
            else
            {
                offA = UNDO_TILE_OFFSET;
                offB = -UNDO_TILE_OFFSET;
            }
            // In phase 2 each tile slides in local space to its side of the undo-list row at ±16,
            // easing out over 0.6 s.
            tilePair.TweenTileA.Add(MATCH_TIME_PHASE2, new GoTweenConfig().localPosition(new Vector3(offA, 0, MATCH_FLY_Z + zA)).setEaseType(GoEaseType.QuadOut));
            tilePair.TweenTileB.Add(MATCH_TIME_PHASE2, new GoTweenConfig().localPosition(new Vector3(offB, 0, MATCH_FLY_Z + zB)).setEaseType(GoEaseType.QuadOut));

            tilePair.TweenTileA.Play();
            tilePair.TweenTileB.Play();
            ListAnimationTileMatch.Add(tilePair);
            a.MatchAnimation = tilePair;
            b.MatchAnimation = tilePair;
        }
        a.SetState(Tile.TILE_STATE.MATCHED);
        b.SetState(Tile.TILE_STATE.MATCHED);

        // The entry is added while its tiles are still flying. UpdateUndoList keeps a slot for it
        // but moves the tiles into place only after TweenCompletedTileMatch clears IsFlying.
        UndoMatch theMatch = new UndoMatch();
        theMatch.TileA = a;
        theMatch.TileB = b;
        theMatch.TileA.UndoMatch = theMatch;
        theMatch.TileB.UndoMatch = theMatch;
        theMatch.IsFlying = true;
        theMatch.TimeMatched = Time.time;
        UndoList.Add(theMatch);
        UpdateUndoList();

        // Progress goals see every match except on the tutorial board.
        if (SceneMain.Instance.TheBoardList.CurrentBoardData != SceneMain.Instance.TheBoardGroupList.TutorialBoardData)
        {
            Globals.goalManager.SetMatchedTile(UndoList);
        }
        if (SceneMain.Instance.CurrentBarPanel == null && !Globals.options.QuickMatch)
        {
            SceneMain.Instance.ShowUndoList();
        }
        SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundTileMatch);
        if (!Globals.options.QuickMatch)
        {
            // The second match sound is timed 0.1 s before the flight phase ends.
            Invoke("PlaySoundTileMatch2", MATCH_TIME_PHASE1 - 0.1f);
        }
        if (SceneMain.Instance.TheTutorial.TutorialMatchMessage)
        {
            SceneMain.Instance.TheTutorial.Match();
        }
        if (SceneMain.Instance.TheTutorial.TutorialLastMessage)
        {
            SceneMain.Instance.TheTutorial.LastMatch();
        }
    }

    public void PlaySoundTileMatch2()
    {
        SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundTileMatch2);
    }

    /// <summary>
    /// Cuts every running match tween short. Each pair's MatchAnimation link is cleared, and a new
    /// UndoMatch with TimeMatched -1 is appended to UndoList and set on both tiles, replacing the
    /// entry CreateMatch gave them.
    /// </summary>
    public void StopAllTileMatchAnimations()
    {
        for (int i = 0; i < ListAnimationTileMatch.Count; i++)
        {
            TilePairAnimation ani = this.ListAnimationTileMatch[i];
            if (ani != null)
            {
                ani.TileA.MatchAnimation = null;
                ani.TileB.MatchAnimation = null;

                UndoMatch theMatch = new UndoMatch();
                theMatch.TileA = ani.TileA;
                theMatch.TileB = ani.TileB;
                theMatch.TileA.UndoMatch = theMatch;
                theMatch.TileB.UndoMatch = theMatch;
                theMatch.TimeMatched = -1f;
                UndoList.Add(theMatch);
            }
        }
        ListAnimationTileMatch.Clear();
    }

    /// <summary>
    /// Runs each time any undo tween finishes, and acts only on pairs whose two tweens are both
    /// complete. It reopens them, moves them back under TransformTiles at their original position
    /// and scale, and unlinks them from the undo list.
    /// </summary>
    public void TweenCompletedTileUndo()
    {
        List<TilePairAnimation> needsRemove = new List<TilePairAnimation>();
        for (int i = 0; i < ListAnimationTileUndo.Count; i++)
        {
            TilePairAnimation ani = this.ListAnimationTileUndo[i];
            if (ani != null && ani.TweenTileA.isComplete && ani.TweenTileB.isComplete)
            {
                needsRemove.Add(ani);
                ani.TileA.SetState(Tile.TILE_STATE.OPEN);
                ani.TileB.SetState(Tile.TILE_STATE.OPEN);
                ani.TileA.trans.parent = TransformTiles;
                ani.TileB.trans.parent = TransformTiles;
                ani.TileA.trans.localPosition = ani.TileA.OriginalPosition;
                ani.TileB.trans.localPosition = ani.TileB.OriginalPosition;
                ani.TileA.trans.localScale = Vector3.one;
                ani.TileB.trans.localScale = Vector3.one;
                ani.TileA.UndoMatch = null;
                ani.TileB.UndoMatch = null;
            }
        }
        // The finished pairs are removed after the scan, because removing them inside the loop
        // would shift the indexes being walked.
        for (int i = 0; i < needsRemove.Count; i++)
        {
            ListAnimationTileUndo.Remove(needsRemove[i]);
        }
        // Locks are recomputed only once the last pair has landed, so tiles still in flight do not
        // count as back on the board.
        if (ListAnimationTileUndo.Count == 0)
        {
            UpdateBoard();
        }
    }

    /// <summary>
    /// Runs each time any match tween finishes. Pairs whose tweens are both done lose their
    /// animation link and stop flying, so UpdateUndoList can snap them into their row. In quick
    /// mode their faded sprites are made white again.
    /// </summary>
    public void TweenCompletedTileMatch()
    {
        List<TilePairAnimation> needsRemove = new List<TilePairAnimation>();
        for (int i = 0; i < this.ListAnimationTileMatch.Count; i++)
        {
            TilePairAnimation ani = this.ListAnimationTileMatch[i];
            if (ani != null && ani.TweenTileA.isComplete && ani.TweenTileB.isComplete)
            {
                ani.TileA.MatchAnimation = null;
                ani.TileB.MatchAnimation = null;
                needsRemove.Add(ani);
                if (Globals.options.QuickMatch)
                {
                    ani.TileA.SpriteTile.color = Color.white;
                    ani.TileB.SpriteTile.color = Color.white;
                }
                ani.TileA.UndoMatch.IsFlying = false;
            }
        }
        for (int i = 0; i < needsRemove.Count; i++)
        {
            ListAnimationTileMatch.Remove(needsRemove[i]);
        }
        UpdateUndoList();
        // The undo list is hidden again only after normal-mode flights, with no flight left, no
        // extra bar panel open and the no-more-matches panel hidden.
        if (Globals.options.QuickMatch == false && SceneMain.Instance.CurrentExtraBarPanel == null && ListAnimationTileMatch.Count == 0 && !SceneMain.Instance.TransformPanelNoMoreMatches.gameObject.activeSelf)
        {
            SceneMain.Instance.HideUndoList();
        }
    }

    /// <summary>
    /// The order matters: CheckTileLocks rebuilds MatchableList and the lock lists, and
    /// CheckMatchesLeft then counts pairs from that list.
    /// </summary>
    public void UpdateBoard()
    {
        UpdateUndoList();
        List<Tile> openTiles = CheckTileLocks(this.BoardList);
        CheckMatchesLeft(openTiles);
        SetMatchesLeftText();
    }

    public void CleanSpringUndoList()
    {
        if (this.TweenUndoSpring != null)
        {
            this.TweenUndoSpring.destroy();
            this.TweenUndoSpring = null;
        }
    }

    /// <summary>
    /// Replaces any running spring with a 1 s bounce to the given y. The x and z stay as they are
    /// at the call.
    /// </summary>
    public void SpringUndoListTo(float toPositionY)
    {
        CleanSpringUndoList();
        TweenUndoSpring = Go.to(TransformUndoList, 1f, new GoTweenConfig().localPosition(new Vector3(TransformUndoList.localPosition.x, toPositionY, TransformUndoList.localPosition.z)).setEaseType(GoEaseType.BounceOut));
    }

    /// <summary>
    /// Undoes pairs from the newest back, up to and including toUndoMatch, and adds 2 tiles back
    /// per pair. For example, with entries [m1, m2, m3], UndoTo(m2) undoes m3 and m2 and leaves
    /// [m1]. If the target is not in the list, every entry is undone.
    /// </summary>
    public void UndoTo(UndoMatch toUndoMatch, bool removeTutorial = true)
    {
        List<UndoMatch> removeList = new List<UndoMatch>();
        UnselectSelectedTile();
        for (int i = UndoList.Count - 1; i >= 0; i--)
        {
            UndoMatch undo = UndoList[i];
            removeList.Add(undo);
            NumTilesLeft += 2;
            // A tile whose current cell differs from its original one is put back in its original
            // cell, and its position is recalculated before it flies there.
            if (undo.TileA.Layer != undo.TileA.OriginalLayer || undo.TileA.Row != undo.TileA.OriginalRow || undo.TileA.Column != undo.TileA.OriginalColumn)
            {
                undo.TileA.Layer = undo.TileA.OriginalLayer;
                undo.TileA.Row = undo.TileA.OriginalRow;
                undo.TileA.Column = undo.TileA.OriginalColumn;
                undo.TileA.CalculateOriginalPosition();
                BoardTiles[undo.TileA.Layer, undo.TileA.Row, undo.TileA.Column] = undo.TileA;
            }
            if (undo.TileB.Layer != undo.TileB.OriginalLayer || undo.TileB.Row != undo.TileB.OriginalRow || undo.TileB.Column != undo.TileB.OriginalColumn)
            {
                undo.TileB.Layer = undo.TileB.OriginalLayer;
                undo.TileB.Row = undo.TileB.OriginalRow;
                undo.TileB.Column = undo.TileB.OriginalColumn;
                undo.TileB.CalculateOriginalPosition();
                BoardTiles[undo.TileB.Layer, undo.TileB.Row, undo.TileB.Column] = undo.TileB;
            }

            TilePairAnimation tilePair = new TilePairAnimation();
            tilePair.TileA = undo.TileA;
            tilePair.TileB = undo.TileB;
            tilePair.TileA.trans.parent = TransformTiles;
            tilePair.TileB.trans.parent = TransformTiles;
            // Returning tiles fly at UNDO_FLY_Z, in front of the board. TweenCompletedTileUndo
            // sets their resting depth and state once both tweens of the pair end.
            tilePair.TileA.trans.SetZ(UNDO_FLY_Z);
            tilePair.TileB.trans.SetZ(UNDO_FLY_Z);
            tilePair.TweenTileA = new TweenSequence(tilePair.TileA.trans, TweenCompletedTileUndo);
            tilePair.TweenTileB = new TweenSequence(tilePair.TileB.trans, TweenCompletedTileUndo);
            tilePair.TweenTileA.Add(1f, new GoTweenConfig().localPosition(new Vector3(tilePair.TileA.OriginalPosition.x, tilePair.TileA.OriginalPosition.y, UNDO_FLY_Z)).scale(1f).setEaseType(GoEaseType.QuadOut));
            tilePair.TweenTileB.Add(1f, new GoTweenConfig().localPosition(new Vector3(tilePair.TileB.OriginalPosition.x, tilePair.TileB.OriginalPosition.y, UNDO_FLY_Z)).scale(1f).setEaseType(GoEaseType.QuadOut));
            tilePair.TweenTileA.Play();
            tilePair.TweenTileB.Play();
            ListAnimationTileUndo.Add(tilePair);

            if (undo == toUndoMatch)
            {
                break;
            }
        }
        for (int i = 0; i < removeList.Count; i++)
        {
            UndoList.Remove(removeList[i]);
        }
        UpdateUndoList();
        if (removeTutorial && SceneMain.Instance.TheTutorial.TutorialUndoMessage)
        {
            SceneMain.Instance.TheTutorial.Undoed();
        }
    }

    /// <summary>
    /// Sizes the undo-list collider and the scroll range, then places every landed pair. The newest
    /// sits at y 0 and each older entry is one UndoListHeight lower. For example, with 3 entries
    /// and a height of 40 the rows are at 0, -40 and -80, the collider is 140 high, and EndY is
    /// StartY + 80.
    /// </summary>
    public void UpdateUndoList()
    {
        float positionY = 0;
        ColliderUndoList.size = new Vector3(UNDO_SPACE_WIDTH, (UndoList.Count * SceneMain.Instance.TheTileset.UndoListHeight) + (UndoList.Count == 0 ? 0 : 20), 1);
        ColliderUndoList.center = new Vector3(0, (UndoList.Count == 0 ? 0 : -((SceneMain.Instance.TheTileset.UndoListHeight / 2) * (UndoList.Count - 1))), -2);
        UndoListPositionEndY = UndoList.Count == 1 ? UndoListPositionStartY : UndoListPositionStartY + (SceneMain.Instance.TheTileset.UndoListHeight * (UndoList.Count - 1));
        Vector3 v = new Vector3(SceneMain.Instance.TheTileset.UndoScale, SceneMain.Instance.TheTileset.UndoScale, SceneMain.Instance.TheTileset.UndoScale);
        for (int i = UndoList.Count - 1; i >= 0; i--)
        {
            UndoMatch undo = UndoList[i];
            // Flying pairs still take up a row, so the rows below them do not jump when the flight
            // lands.
            if (undo.IsFlying == false)
            {
                undo.TileA.trans.parent = TransformUndoList;
                undo.TileA.trans.localPosition = new Vector3(-UNDO_TILE_OFFSET, positionY, 0);
                undo.TileA.trans.localScale = v;
                undo.TileB.trans.parent = TransformUndoList;
                undo.TileB.trans.localPosition = new Vector3(UNDO_TILE_OFFSET, positionY, 0);
                undo.TileB.trans.localScale = v;
            }

            positionY -= SceneMain.Instance.TheTileset.UndoListHeight;
        }
    }

    /// <summary>
    /// NumMatches counts tile types with at least two matchable tiles, not pairs, so four open
    /// tiles of one type count as 1. With none left, the board is either finished, reset as
    /// unsolvable, or shown the no-more-matches panel.
    /// </summary>
    public void CheckMatchesLeft(List<Tile> openTiles)
    {
        int[] numTileTypes = new int[SceneMain.Instance.TheTileset.NumTiles + 1];
        bool hasMatchLeft = false;
        for (int i = 0; i < MatchableList.Count; i++)
        {
            numTileTypes[MatchableList[i].TileType]++;
        }
        NumMatches = 0;
        for (int i = 0; i < SceneMain.Instance.TheTileset.NumTiles + 1; i++)
        {
            if (numTileTypes[i] >= 2)
            {
                hasMatchLeft = true;
                NumMatches++;
            }
        }
        if (hasMatchLeft == false)
        {
            List<Tile> tilesLeft = new List<Tile>();
            int[] tileOneNum = null;
            int[] tileTwoNum = null;
            bool hasFinishedBoard = true;
            bool isUnsolvableBoard = true;
            for (int i = 0; i < this.BoardList.Count; i++)
            {
                Tile theTile = this.BoardList[i];
                if (theTile != null && theTile.State != Tile.TILE_STATE.MATCHED)
                {
                    hasFinishedBoard = false;
                    tilesLeft.Add(theTile);
                    // Remaining tiles are grouped by row and column only, ignoring layer. The
                    // first two tiles found name two spots, and any later tile at another spot
                    // means the board is not a pair of stacks.
                    if (tileOneNum == null)
                    {
                        tileOneNum = new int[] { theTile.OriginalRow, theTile.OriginalColumn, 0 };
                    }
                    else if (tileTwoNum == null)
                    {
                        tileTwoNum = new int[] { theTile.OriginalRow, theTile.OriginalColumn, 0 };
                    }
                    else
                    {
                        if (tileOneNum[0] == theTile.OriginalRow && tileOneNum[1] == theTile.OriginalColumn)
                        {
                            tileOneNum[2]++;
                        }
                        else if (tileTwoNum[0] == theTile.OriginalRow && tileTwoNum[1] == theTile.OriginalColumn)
                        {
                            tileTwoNum[2]++;
                        }
                        else
                        {
                            isUnsolvableBoard = false;
                        }
                    }
                }
            }

            NumTilesLeft = tilesLeft.Count;
            // Two tiles left with no match, or exactly two stacks of unequal height, is treated as
            // unsolvable. For example, with the first two tiles at (7,10) and (7,14), stacks of 4
            // and 2 give extra counts of 3 and 1, which differ. The tiles are then laid out in one
            // row and redealt.
            if (tilesLeft.Count == 2 || (tileOneNum != null && tileTwoNum != null && isUnsolvableBoard && (tileOneNum[2] != tileTwoNum[2])))
            {
                ResetUnsolvableTiles(tilesLeft);
                Shuffle(true);
                SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("message unsolvable"), "slider-thumb");
            }
            else
            {
                if (hasFinishedBoard)
                {
                    FinishedBoard();
                }
                else
                {
                    SceneMain.Instance.ShowPanelNoMoreMatches();
                }
            }
        }
        else
        {
            SceneMain.Instance.HidePanelNoMoreMatches();
        }
    }

    /// <summary>
    /// Puts every given tile on layer 0, row 7, in columns two apart starting at 17 minus half the
    /// count. For example, 4 tiles go to columns 15, 17, 19 and 21. The original coordinates are
    /// rewritten as well, so undo and save treat these as the tiles' home cells.
    /// </summary>
    private bool ResetUnsolvableTiles(List<Tile> tilesLeft)
    {
        try
        {
            for (int i = 0; i < tilesLeft.Count; i++)
            {
                Tile tile = tilesLeft[i];
                BoardTiles[tile.Layer, tile.Row, tile.Column] = null;

                tile.Layer = 0;
                tile.Row = 7;
                // The last column is 17 - n/2 + 2(n-1). For 14 tiles that is 36, outside the grid,
                // so the throw is caught and false is returned. Tiles moved before the throw keep
                // their new cells.
                tile.Column = 17 - (tilesLeft.Count/2) + i*2;
                tile.OriginalLayer = tile.Layer;
                tile.OriginalRow = tile.Row;
                tile.OriginalColumn = tile.Column;
                tile.CalculateOriginalPosition();

                BoardTiles[tile.Layer, tile.Row, tile.Column] = tile;
            }
        }
        catch (Exception)
        {
            Globals.Log("ResetUnsolvableTiles failed.");
            return false;
        }
        return true;
    }

    /// <summary>
    /// Allows 2.4 seconds per tile, rounded up to the next multiple of ten, and a further ten is
    /// added when the value is already a multiple. For example, 144 tiles give 345.6, then 345,
    /// then 350. 100 tiles give 240, then 250.
    /// </summary>
    public int CalculateStarTime()
    {
        int time = (int)(NumTilesInBoard * 2.4f);
        return ((time / 10) + 1) * 10;
    }

    /// <summary>
    /// Records the completion and best whole-second time on the current board data, awards up to
    /// three stars, marks the board COMPLETED, reports the result and saves.
    /// </summary>
    public void FinishedBoard()
    {
        bool noBoardChosen = SceneMain.Instance.TheBoardList.CurrentBoardData == null;
        if (noBoardChosen == false)
        {
            SceneMain.Instance.TheBoardList.CurrentBoardData.Completed = true;

            if ((int)BoardTime < SceneMain.Instance.TheBoardList.CurrentBoardData.CompletedTime || SceneMain.Instance.TheBoardList.CurrentBoardData.CompletedTime == -1)
            {
                SceneMain.Instance.TheBoardList.CurrentBoardData.CompletedTime = (int)(BoardTime);
            }
        }
        // The first star is always given. The second needs no hint and no shuffle. The third needs
        // no hint and a whole-second time under StarTime.
        bool[] aStarTypes = new bool[] { true, !HasUsedHint && !HasUsedShuffle, !HasUsedHint && (int)BoardTime < StarTime };
        if (SceneMain.Instance.CurrentBarPanel != null)
        {
            SceneMain.Instance.CurrentBarPanel.Hide(0.5f);
        }
        SceneMain.Instance.GoButtonPuzzleMenu.SetActive(false);
        if (aStarTypes[0])
        {
            SceneMain.Instance.TheStarsBehaviour.AddStars(1);
        }
        if (aStarTypes[1])
        {
            SceneMain.Instance.TheStarsBehaviour.AddStars(1);
        }
        if (aStarTypes[2])
        {
            SceneMain.Instance.TheStarsBehaviour.AddStars(1);
        }
        SceneMain.Instance.TheStarsBehaviour.Show();
        // Each saved star stays earned once it has been won. This run's stars are ORed with the
        // board's earlier ones, and without a chosen board only this run's stars count.
        bool[] aCompletedStars = new bool[] { !noBoardChosen && SceneMain.Instance.TheBoardList.CurrentBoardData.CompletedStars[0] || aStarTypes[0], !noBoardChosen && SceneMain.Instance.TheBoardList.CurrentBoardData.CompletedStars[1] || aStarTypes[1], !noBoardChosen && SceneMain.Instance.TheBoardList.CurrentBoardData.CompletedStars[2] || aStarTypes[2] };
        BoardState = BOARD_STATE.COMPLETED;
        SceneMain.Instance.ShowPanelFinished(aStarTypes);
        bool canRateUs = true;
        if (SceneMain.Instance.TheFinishedBehaviour.showFinishedLevelAd)
        {
            canRateUs = false;
        }
        if (!noBoardChosen)
        {
            SceneMain.Instance.TheBoardList.CurrentBoardData.CompletedStars = aCompletedStars;
        }

        if (SceneMain.Instance.TheBoardList.CurrentBoardData != SceneMain.Instance.TheBoardGroupList.TutorialBoardData)
        {
            Globals.goalManager.SetCompletedBoard(SceneMain.Instance.TheBoardList.CurrentBoardData);
        }
        SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundBoardFinished);
        if (SceneMain.Instance.TheTutorial != null)
        {
            SceneMain.Instance.TheTutorial.CloseTutorial();
        }
        if (NorvitiaNetwork.Instance != null)
        {
            NorvitiaNetwork.Instance.AskRate(canRateUs);
        }
        KxGameSocial.Instance.ReportScore();
        if (!noBoardChosen)
        {
            // The time is sent in 15-second buckets. For example, 100 s gives (100/15)*15 + 15 =
            // 105.
            SceneMain.Instance.AnalyticsLogEventWithParameters("Completed Board", new Dictionary<string, object>() { { "Board", SceneMain.Instance.TheBoardList.CurrentBoardData.BoardNumber }, { "Time", ((int)BoardTime / 15) * 15 + 15 }, { "Shuffles", NumShufflesUsed }, { "Hints", NumHintsUsed } });
        }
        Globals.savegame.Save(true, true);
    }

    /// <summary>
    /// Resets every occupied grid cell, returns all spawned tiles to the pool and empties the undo
    /// list. ListAnimationTileMatch, ListAnimationTileUndo and SelectedTile are left as they are.
    /// </summary>
    public void ClearBoard()
    {
        NumTilesInBoard = 0;
        this.BoardList.Clear();
        for (int layer = 0; layer < NUM_LAYERS; layer++)
        {
            for (int r = 0; r < NUM_ROWS; r++)
            {
                for (int c = 0; c < NUM_COLUMNS; c++)
                {
                    if (BoardTiles[layer, r, c] != null)
                    {
                        BoardTiles[layer, r, c].Reset();
                        BoardTiles[layer, r, c] = null;
                    }
                }
            }
        }
        ClearSpawnedItems();
        UndoList.Clear();
    }

    /// <summary>
    /// Only tiles the pool still counts as spawned are despawned, so a tile already despawned by
    /// Shuffle is skipped.
    /// </summary>
    public void ClearSpawnedItems()
    {
        PathologicalGames.SpawnPool pool = PathologicalGames.PoolManager.Pools["PoolMain"];
        for (int i = 0; i < SpawnedList.Count; i++)
        {
            if (SpawnedList[i] != null && pool.IsSpawned(SpawnedList[i].trans))
            {
                pool.Despawn(SpawnedList[i].trans);
            }
        }
        SpawnedList.Clear();
    }

    /// <summary>
    /// Takes every matched pair off the board for good, then redeals types to the tiles left. A
    /// player shuffle is refused during generation and during any match or undo tween, while a
    /// forced one from the unsolvable checks skips these guards.
    /// </summary>
    public bool Shuffle(bool force = false)
    {
        if (this.BoardList == null || this.BoardList.Count == 0)
        {
            return false;
        }
        if (force == false)
        {
            if (isGenerating)
            {
                return false;
            }
            if (ListAnimationTileUndo.Count != 0)
            {
                return false;
            }
            if (ListAnimationTileMatch.Count != 0)
            {
                return false;
            }
        }
        UnselectSelectedTile();
        PathologicalGames.SpawnPool pool = PathologicalGames.PoolManager.Pools["PoolMain"];

        for (int i = UndoList.Count - 1; i >= 0; i--)
        {
            UndoMatch undo = UndoList[i];
            if (undo != null && undo.TileA != null && undo.TileB != null)
            {
                // A layer, row or column of -1 marks a tile with no cell, so its grid slot is not
                // cleared.
                if (undo.TileA.Layer != -1 && undo.TileA.Row != -1 && undo.TileA.Column != -1)
                {
                    BoardTiles[undo.TileA.Layer, undo.TileA.Row, undo.TileA.Column] = null;
                }

                if (undo.TileB.Layer != -1 && undo.TileB.Row != -1 && undo.TileB.Column != -1)
                {
                    BoardTiles[undo.TileB.Layer, undo.TileB.Row, undo.TileB.Column] = null;
                }

                pool.Despawn(undo.TileA.trans);
                pool.Despawn(undo.TileB.trans);
                this.BoardList.Remove(undo.TileA);
                this.BoardList.Remove(undo.TileB);

                undo.TileA.Reset();
                undo.TileB.Reset();
                undo.TileA = null;
                undo.TileB = null;
            }
            // Every undo entry takes two tiles off the board count, since the pair leaves the
            // board entirely.
            NumTilesInBoard -= 2;
        }
        UndoList.Clear();
        UpdateUndoList();
        for (int i = 0; i < this.BoardList.Count; i++)
        {
            Tile theTile = this.BoardList[i];
            if (theTile != null)
            {
                theTile.ResetForShuffle();
            }
        }
        // ResetScale makes StartBoard keep the player's fitted scale. StopAllCoroutines ends any
        // earlier generation or pending particle before the new generation starts.
        ResetScale = true;
        StopAllCoroutines();
        StartCoroutine(GenerateBoard());
        if (force == false)
        {
            HasUsedShuffle = true;
        }
        // The shuffle count goes up on every shuffle, forced ones included. Only a player shuffle
        // sets HasUsedShuffle, which costs the second and third stars.
        NumShufflesUsed++;
        return true;
    }

    public void UnselectSelectedTile()
    {
        if (SelectedTile != null)
        {
            SelectedTile.SetState(Tile.TILE_STATE.OPEN);
            SelectedTile = null;
        }
    }

    /// <summary>
    /// Counts the locked tiles that would become movable if this pair were taken. The two states
    /// are set to MATCHED directly, without SetState, so that CanTileBeMovedCheck stops treating
    /// them as blockers, and are then restored. A tile that both of the pair lock is counted twice.
    /// </summary>
    public int CalculateHowManyTilesWillBeUnlocked(Tile[] match)
    {
        int unlocked = 0;
        Tile.TILE_STATE oldA = match[0].State;
        Tile.TILE_STATE oldB = match[1].State;
        match[0].State = Tile.TILE_STATE.MATCHED;
        match[1].State = Tile.TILE_STATE.MATCHED;
        for (int i = 0; i < match[0].ListTilesLocked.Count; i++)
        {
            if (match[0].ListTilesLocked[i].State == Tile.TILE_STATE.LOCKED && CanTileBeMoved(match[0].ListTilesLocked[i], false, false))
            {
                unlocked++;
            }
        }
        for (int i = 0; i < match[1].ListTilesLocked.Count; i++)
        {
            if (match[1].ListTilesLocked[i].State == Tile.TILE_STATE.LOCKED && CanTileBeMoved(match[1].ListTilesLocked[i], false, false))
            {
                unlocked++;
            }
        }
        match[0].State = oldA;
        match[1].State = oldB;
        return unlocked;
    }

    /// <summary>
    /// Returns true when the list already holds this pair in either order, so each unordered pair
    /// is stored only once.
    /// </summary>
    public bool HintCheck(List<Tile[]> listMatches, Tile tileA, Tile tileB)
    {
        for (int i = 0; i < listMatches.Count; i++)
        {
            Tile[] theMatch = listMatches[i];
            if ((theMatch[0] == tileA && theMatch[1] == tileB) || (theMatch[1] == tileA && theMatch[0] == tileB))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds every unique same-type pair of matchable tiles, then highlights the pair that would
    /// unlock the most tiles. When counts tie, the earliest pair found wins. Each hint counts
    /// against the stars.
    /// </summary>
    public void Hint()
    {
        if (NumMatches <= 0)
        {
            SceneMain.Instance.ShowPanelNoMoreMatches();
            return;
        }
        List<Tile[]> listMatches = new List<Tile[]>();
        for (int i = 0; i < MatchableList.Count; i++)
        {
            Tile a = MatchableList[i];
            for (int j = 0; j < MatchableList.Count; j++)
            {
                Tile b = MatchableList[j];
                if (a == b)
                {
                    continue;
                }
                if (a.TileType == b.TileType)
                {
                    if (HintCheck(listMatches, a, b) == false)
                    {
                        listMatches.Add(new Tile[] { a, b });
                    }
                }
            }
        }
        Tile[] match = null;
        int unlocked = 0;
        for (int i = 0; i < listMatches.Count; i++)
        {
            Tile[] curMatch = listMatches[i];
            int curUnlocked = 0;
            if (match == null)
            {
                match = curMatch;
                unlocked = CalculateHowManyTilesWillBeUnlocked(match);
            }
            curUnlocked = CalculateHowManyTilesWillBeUnlocked(curMatch);
            if (curUnlocked > unlocked)
            {
                match = curMatch;
                unlocked = curUnlocked;
            }
        }
        if (match != null)
        {
            match[0].SpriteTile.color = new Color(0.0f, 1.0f, 1.0f, 1.0f);
            match[1].SpriteTile.color = new Color(0.0f, 1.0f, 1.0f, 1.0f);
            match[0].CreateTweenHint();
            match[1].CreateTweenHint();
            HasUsedHint = true;
            NumHintsUsed++;
            SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundHint);
        }
    }

    /// <summary>
    /// Reads Resources/boards/&lt;fileName&gt;. The first line is skipped, and each later line
    /// starting with "Layer" is followed by 16 row lines where a '1' in the first 36 characters
    /// spawns a tile. Layers are numbered in the order their headers appear.
    /// </summary>
    public void LoadBoard(string fileName)
    {
        ClearBoard();

        Globals.Log("Loading board: " + fileName);

        string[] lines = null;
        string theLine = string.Empty;
        int index = 0;
        int layer = 0;
        PathologicalGames.SpawnPool pool = PathologicalGames.PoolManager.Pools["PoolMain"];
        TextAsset txt = (TextAsset)Resources.Load("boards/" + fileName);
        lines = txt.text.Split(new string[] { NEWLINE }, StringSplitOptions.None);

        index++;
        // The loop stops before the last split element, so that element is never read as a layer
        // header.
        for (; index < lines.GetUpperBound(0); index++)
        {
            theLine = lines[index];

            if (theLine.StartsWith("Layer"))
            {
                for (int r = 0; r < NUM_ROWS; r++)
                {
                    index++;
                    theLine = lines[index];

                    for (int c = 0; c < NUM_COLUMNS; c++)
                    {
                        if (theLine[c] == '1')
                        {
                            Transform theTile = pool.Spawn(PrefabTile);
                            theTile.parent = TransformTiles;
                            theTile.name = string.Format("Tile {0:D2}-{1:D2}-{2:D2}", layer, r, c);
                            BoardTiles[layer, r, c] = theTile.GetComponent<Tile>();
                            BoardTiles[layer, r, c].Setup(layer, r, c);
                            NumTilesInBoard++;
                            this.BoardList.Add(BoardTiles[layer, r, c]);
                            SpawnedList.Add(BoardTiles[layer, r, c]);
                        }
                        else
                        {
                            BoardTiles[layer, r, c] = null;
                        }
                    }
                }

                layer++;
            }
        }
        NumTilesLeft = NumTilesInBoard;
    }

    /// <summary>
    /// Starts a new board unless a match or undo tween is running. GenerateBoard has no yield
    /// before its end, so StartCoroutine runs the whole generation, including StartBoard, before
    /// the lines below. CleanGame then resets the timer and counters.
    /// </summary>
    public void CreateBoard(string board, bool screenshot = false)
    {
        if (ListAnimationTileUndo.Count != 0)
        {
            return;
        }
        if (ListAnimationTileMatch.Count != 0)
        {
            return;
        }

        LoadBoard(board);
        // -1 makes StartBoard compute a fresh star time for this board.
        StarTime = -1;
        StopAllCoroutines();
        StartCoroutine(GenerateBoard(screenshot));
        SceneMain.Instance.HidePanelFinished();
        CleanGame();
        BoardState = BOARD_STATE.PLAYING;
        SceneMain.Instance.TheTutorial.CloseTutorial();
        SceneMain.Instance.TheFinishedBehaviour.showFinishedLevelAd = false;
    }

    /// <summary>
    /// Resets the timer, hint and shuffle state for a fresh or restarted board, and shows 00:00.
    /// </summary>
    public void CleanGame()
    {
        StartedTime = false;
        BoardTime = 0;
        LastSetTime = 0;
        HasUsedHint = false;
        HasUsedShuffle = false;
        NumShufflesUsed = 0;
        NumHintsUsed = 0;
        SceneMain.Instance.TextTime.text = "00:00";
        SceneMain.Instance.TextTime.Commit();
        SceneMain.Instance.TextTimeShadow.text = "00:00";
        SceneMain.Instance.TextTimeShadow.Commit();
        SceneMain.Instance.GoButtonMenu.SetActive(true);
        SceneMain.Instance.GoButtonPuzzleMenu.SetActive(true);
    }

    /// <summary>
    /// Deals tile types in reverse: it picks two currently open tiles, gives them one type and
    /// marks them MATCHED, so more tiles open below and beside them. Removing pairs in the reverse
    /// order always clears the board.
    /// </summary>
    private IEnumerator GenerateBoard(bool screenshot = false)
    {
        Globals.Log("Starting Generation...");
        isGenerating = true;
        // Each type can be dealt a limited number of times. For example, 144 tiles with 36 types
        // give 36 × (144/72 + 1) = 108 slots, and slot % 36 + 1 means each type supplies at most 3
        // pairs.
        bool[] tilesUsed = new bool[SceneMain.Instance.TheTileset.NumTiles * ((NumTilesInBoard / (SceneMain.Instance.TheTileset.NumTiles * 2)) + 1)];
        List<Tile> GenerateList = new List<Tile>(this.BoardList);
        int failedGeneration = 0;
        int count = 0;
        for (int i = 0; i < NumTilesInBoard; i += 2)
        {
            int tileType = -1;
            while (tileType == -1)
            {
                count++;
                // The count covers every draw, including retries after a restart. Past 1000 draws
                // the tiles are laid out in a row and force-shuffled. If that fails, the board is
                // recreated from its file once, and a second failure is logged.
                if (count > 1000)
                {
                    if (ResetUnsolvableTiles(this.BoardList)) {
                        Shuffle(true);
                        SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.textManager.GetText("message unsolvable"), "slider-thumb");
                    } else {
                        if (failedGenerating == false && SceneMain.Instance.TheBoardList.CurrentBoardData != null) {
                            failedGenerating = true;
                            CreateBoard(SceneMain.Instance.TheBoardList.CurrentBoardData.BoardFile);
                        } else {
                            if (failedGenerating && SceneMain.Instance.TheBoardList.CurrentBoardData != null) {
                                NorvitiaExceptionHandler.Instance.CrashLog("Error ResetUnsolvableTiles: '" + SceneMain.Instance.TheBoardList.CurrentBoardData.BoardFile + "', " + Globals.options.Tileset);
                            }
                        }
                    }
                    yield break;
                }
                int slot = kTools.Random(0, tilesUsed.Length - 1);
                if (tilesUsed[slot] == false)
                {
                    tilesUsed[slot] = true;
                    tileType = (slot % SceneMain.Instance.TheTileset.NumTiles) + 1;
                }
            }

            List<Tile> openTiles = CheckTileLocks(GenerateList);
            // Fewer than two open tiles means the deal is stuck. Types, states and slots are all
            // reset, and i = -1 becomes 0 after the increment, so the deal restarts from the first
            // pair.
            if (openTiles.Count < 2)
            {
                failedGeneration++;
                GenerateList = new List<Tile>(this.BoardList);
                tilesUsed = new bool[SceneMain.Instance.TheTileset.NumTiles * ((NumTilesInBoard / (SceneMain.Instance.TheTileset.NumTiles * 2)) + 1)];
                ResetTileStates(Tile.TILE_STATE.NONE);
                ResetTileTypes(-1);
                
                i = -1;
            }
            else
            {
                Tile tileOne = null;
                Tile tileTwo = null;
                tileOne = openTiles[kTools.Random(0, openTiles.Count - 1)];
                openTiles.Remove(tileOne);
                tileTwo = openTiles[kTools.Random(0, openTiles.Count - 1)];
                openTiles.Remove(tileTwo);
                tileOne.TileType = tileType;
                tileTwo.TileType = tileType;
                tileOne.OriginalTileType = tileType;
                tileTwo.OriginalTileType = tileType;
                tileOne.State = Tile.TILE_STATE.MATCHED;
                tileTwo.State = Tile.TILE_STATE.MATCHED;
                tileOne.SetupSprite(screenshot);
                tileTwo.SetupSprite(screenshot);
                GenerateList.Remove(tileOne);
                GenerateList.Remove(tileTwo);
            }
        }
        // Once all pairs are dealt, every tile is reopened. UpdateBoard then computes the real
        // locks before the board is shown.
        ResetTileStates(Tile.TILE_STATE.OPEN);
        UpdateBoard();
        StartBoard(screenshot);
        failedGenerating = false;
        Globals.Log("Finished Generation!" + (failedGeneration > 0 ? " Failed " + failedGeneration + " times" : string.Empty));
        yield return null;
    }

    /// <summary>
    /// Undoing back to the first entry takes back every match, so the same layout returns without
    /// redealing. The tutorial hook is skipped.
    /// </summary>
    public void RestartBoard()
    {
        if (UndoList.Count >= 1)
        {
            UndoTo(UndoList[0], false);
        }
        CleanGame();
    }

    /// <summary>
    /// Finds the bounds of all tiles, drops the unmatched ones in from BOARD_OFFSET_OPEN below with
    /// delays staggered by i/N seconds, then scales and centres the board to fit the screen.
    /// </summary>
    public void StartBoard(bool screenshot = false)
    {
        if (this.BoardList == null || this.BoardList.Count == 0)
        {
            return;
        }
        if (this.BoardList[0] != null)
        {
            BoardSize.yMax = this.BoardList[0].OriginalPosition.y;
            BoardSize.yMin = this.BoardList[0].OriginalPosition.y;
            BoardSize.xMax = this.BoardList[0].OriginalPosition.x;
            BoardSize.xMin = this.BoardList[0].OriginalPosition.x;
        }
        float duration = screenshot ? 0.1f : 0.8f;
        for (int i = 0; i < this.BoardList.Count; i++)
        {
            if (this.BoardList[i] == null)
            {
                continue;
            }
            if (this.BoardList[i].OriginalPosition.y < BoardSize.yMin)
            {
                BoardSize.yMin = this.BoardList[i].OriginalPosition.y;
            }
            if (this.BoardList[i].OriginalPosition.y > BoardSize.yMax)
            {
                BoardSize.yMax = this.BoardList[i].OriginalPosition.y;
            }
            if (this.BoardList[i].OriginalPosition.x < BoardSize.xMin)
            {
                BoardSize.xMin = this.BoardList[i].OriginalPosition.x;
            }
            if (this.BoardList[i].OriginalPosition.x > BoardSize.xMax)
            {
                BoardSize.xMax = this.BoardList[i].OriginalPosition.x;
            }

            if (this.BoardList[i].State == Tile.TILE_STATE.MATCHED)
            {
                continue;
            }
            this.BoardList[i].trans.localPosition = this.BoardList[i].OriginalPosition - new Vector3(0f, SceneMain.Instance.BOARD_OFFSET_OPEN);
            Go.to(this.BoardList[i].trans, duration, new GoTweenConfig().localPosition(this.BoardList[i].OriginalPosition).setEaseType(GoEaseType.Lerp).setDelay(screenshot ? 0 : i * (1.0f / this.BoardList.Count)));
        }

        float screenHeight = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;
        float offsetHeight = 0;
        // The board plus a two-tile margin is fitted into the camera extents, with 0.02 less for
        // safety. For example, a 1024-wide screen with a board 800 wide and tiles 40 wide gives
        // 1024/880 - 0.02 ≈ 1.14. This is capped at 1, or at the board list's BoardScale on 4x.
        float widthScale = SceneMain.Instance.tk2dCameraGame.ScreenExtents.width / (BoardSize.width + (SceneMain.Instance.TheTileset.TileWidth * 2.0f)) - 0.02f;
        float heightScale = screenHeight / (BoardSize.height + (SceneMain.Instance.TheTileset.TileHeight * 2.0f)) - 0.02f;
        float newScale = 1.0f;
        float maxBoardScaler = 1f;
        if (Globals.Is4x)
        {
            maxBoardScaler = SceneMain.Instance.TheBoardList.BoardScale;
        }
        if (heightScale > maxBoardScaler)
        {
            heightScale = maxBoardScaler;
        }
        if (widthScale > maxBoardScaler)
        {
            widthScale = maxBoardScaler;
        }
        newScale = widthScale < heightScale ? widthScale : heightScale;
        trans.localScale = new Vector3(newScale, newScale, newScale);
        // These offsets are -(xMin+xMax)/2 and -(yMin+yMax)/2, which put the board's centre on the
        // origin, truncated to whole units.
        TransformTiles.localPosition = new Vector3((int)(-((BoardSize.width + BoardSize.x * 2.0f) / 2.0f)), (int)((BoardSize.height / 2.0f) - (BoardSize.height + BoardSize.y) + (offsetHeight * newScale)), 0.0f);
        trans.localPosition = Vector3.zero;
        // The background is scaled by the inverse, so it keeps its on-screen size however the
        // board is scaled.
        float newBackgroundScale = 1.0f / newScale;
        TransformBackground.localScale = new Vector3(newBackgroundScale, newBackgroundScale, newBackgroundScale);
        MaxZoomOut = newScale;
        if (StarTime == -1)
        {
            StarTime = CalculateStarTime();
        }
        if (ResetScale && OriginalBoardScale != 0 && OriginalBackgroundScale != 0)
        {
            ResetScale = false;
            trans.localScale = new Vector3(OriginalBoardScale, OriginalBoardScale, OriginalBoardScale);
            TransformBackground.localScale = new Vector3(OriginalBackgroundScale, OriginalBackgroundScale, OriginalBackgroundScale);
            MaxZoomOut = OriginalBoardScale;
        }
        else
        {
            OriginalBoardScale = newScale;
            OriginalBackgroundScale = newBackgroundScale;
        }
        // The delay is the tween duration plus N × (1/N), that is one second for the stagger. For
        // example, 0.8 + 1 gives 1.8 s, and a screenshot build waits 0.1 s.
        Invoke("FinishedGenerating", duration + (screenshot ? 0 : this.BoardList.Count * (1.0f / this.BoardList.Count)));
    }

    /// <summary>
    /// Ends the generation lock. Once a player has completed at least four boards and never changed
    /// the background or tileset, it asks a single time whether to change it.
    /// </summary>
    private void FinishedGenerating()
    {
        isGenerating = false;

        if (Globals.options.HasChangedBackgroundTileset == false && Globals.options.ShownReminderChangeBackground == false && Globals.goalManager.NumCompletedBoards >= 4)
        {
            Globals.options.ShownReminderChangeBackground = true;
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.textManager.GetText("MESSAGE REMINDER BACKGROUND"), Globals.textManager.GetText("Yes"), Globals.textManager.GetText("No"), string.Empty, MessageBoxBackgroundChangeReply);
        }
    }

    public void MessageBoxBackgroundChangeReply(MessageBoxBehaviour.MSGBOX_RESULT result)
    {
        if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
        {
            if (SceneMain.Instance.TheGameMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
            {
                SceneMain.Instance.TheGameMenuBehaviour.Activate();
            }
            SceneMain.Instance.TheGameMenuBehaviour.ButtonOptions();
        }
    }

    /// <summary>
    /// These helpers touch every tile in BoardList directly, with no null check.
    /// </summary>
    private void ResetTileStates(Tile.TILE_STATE theState)
    {
        for (int i = 0; i < this.BoardList.Count; i++)
        {
            this.BoardList[i].SetState(theState);
        }
    }

    private void ResetTileTypes(int theType)
    {
        for (int i = 0; i < this.BoardList.Count; i++)
        {
            this.BoardList[i].TileType = theType;
            this.BoardList[i].OriginalTileType = theType;
        }
    }

    /// <summary>
    /// The lock lists are only ever appended to by CanTileBeMovedCheck, so they must be cleared
    /// before each recomputation, or old blockers would pile up.
    /// </summary>
    private void ResetListTilesLocked()
    {
        for (int i = 0; i < this.BoardList.Count; i++)
        {
            this.BoardList[i].ListTilesLocked.Clear();
            this.BoardList[i].ListBeingLockedBy.Clear();
        }
    }

    /// <summary>
    /// Locks any tile that cannot be moved, and reopens one that was LOCKED but now can be. It
    /// returns every tile that is not locked, matched ones included, and rebuilds MatchableList.
    /// The lock lists are cleared for the whole BoardList even when checkList is a subset.
    /// </summary>
    private List<Tile> CheckTileLocks(List<Tile> checkList)
    {
        List<Tile> returnList = new List<Tile>();
        MatchableList.Clear();
        ResetListTilesLocked();
        for (int i = 0; i < checkList.Count; i++)
        {
            Tile tile = checkList[i];

            if (CanTileBeMoved(tile, false, true) == false)
            {
                tile.SetState(Tile.TILE_STATE.LOCKED);
            }
            else
            {
                if (tile.State == Tile.TILE_STATE.LOCKED)
                {
                    tile.SetState(Tile.TILE_STATE.OPEN);
                }
            }
            if (tile.State != Tile.TILE_STATE.LOCKED)
            {
                returnList.Add(tile);
            }
            if (tile.IsMatchable())
            {
                MatchableList.Add(tile);
            }
        }
        return returnList;
    }

    public bool IsTileTypeSet(Tile theTile)
    {
        return theTile != null && theTile.State != Tile.TILE_STATE.MATCHED;
    }

    /// <summary>
    /// A tile is blocked sideways only when both sides are occupied, and from above when anything
    /// on the next layer overlaps it. customCheck skips the sideways test.
    /// </summary>
    public bool CanTileBeMoved(Tile tile, bool customCheck, bool addToLockedList)
    {
        int layer = tile.Layer;
        int row = tile.Row;
        int column = tile.Column;
        bool checkedPositive = false;
        bool returnValue = true;

		if (customCheck == false)
        {
            if (column > 1)
            {
				// The right side is tested only when the left is occupied. Because || stops at the
				// first occupied cell, each group of three records at most one blocker. A tile in
				// column 0 or 1, or in column 33 or above, can never be blocked sideways.
				if ((CanTileBeMovedCheck(addToLockedList, tile, layer, row - 1, column - 2))
					|| (CanTileBeMovedCheck(addToLockedList, tile, layer, row, column - 2))
					|| (CanTileBeMovedCheck(addToLockedList, tile, layer, row + 1, column - 2)))
                {
                    checkedPositive = true;
                }
            }
            if (checkedPositive)
            {
                checkedPositive = false;
                if (column < NUM_COLUMNS - 3)
                {
					if ((CanTileBeMovedCheck(addToLockedList, tile, layer, row - 1, column + 2))
						|| (CanTileBeMovedCheck(addToLockedList, tile, layer, row, column + 2))
						|| (CanTileBeMovedCheck(addToLockedList, tile, layer, row + 1, column + 2)))
                    {
                        returnValue = false;
                    }
                }
            }
        }

        // Tiles on the next layer up, at columns c-1 to c+1 and rows r-1 to r+1, cover this tile.
        // The top layer has nothing above it.
        if (layer < NUM_LAYERS - 1)
        {
            if (column > 0)
            {
				if ((CanTileBeMovedCheck(addToLockedList, tile, layer + 1, row - 1, column - 1))
					|| (CanTileBeMovedCheck(addToLockedList, tile, layer + 1, row, column - 1))
					|| (CanTileBeMovedCheck(addToLockedList, tile, layer + 1, row + 1, column - 1)))
                {
                    returnValue = false;
                }
            }
            if (column < NUM_COLUMNS - 2)
            {
				if ((CanTileBeMovedCheck(addToLockedList, tile, layer + 1, row - 1, column + 1))
					|| (CanTileBeMovedCheck(addToLockedList, tile, layer + 1, row, column + 1))
					|| (CanTileBeMovedCheck(addToLockedList, tile, layer + 1, row + 1, column + 1)))
                {
                    returnValue = false;
                }
            }
			if ((CanTileBeMovedCheck(addToLockedList, tile, layer + 1, row - 1, column))
				|| (CanTileBeMovedCheck(addToLockedList, tile, layer + 1, row, column))
				|| (CanTileBeMovedCheck(addToLockedList, tile, layer + 1, row + 1, column)))
            {
                returnValue = false;
            }
        }
        return returnValue;
    }

	/// <summary>
	/// A cell counts as occupied when it holds a tile that is not matched. Row -1 is treated as
	/// empty. With doAdd, the occupier records sourceTile as a tile it locks, and sourceTile
	/// records the occupier as a blocker.
	/// </summary>
	public bool CanTileBeMovedCheck(bool doAdd, Tile sourceTile, int theLayer, int theRow, int theColumn)
	{
		if ((theRow >= 0) && IsTileTypeSet(BoardTiles[theLayer, theRow, theColumn]))
		{
			if (doAdd)
			{
				BoardTiles[theLayer, theRow, theColumn].ListTilesLocked.Add(sourceTile);
				sourceTile.ListBeingLockedBy.Add(BoardTiles[theLayer, theRow, theColumn]);
			}
			return true;
		}
		return false;
	}

    /// <summary>
    /// The shadow text copies the main text so the two always show the same value.
    /// </summary>
    public void SetMatchesLeftText()
    {
        SceneMain.Instance.TextMatchesLeft.text = NumMatches.ToString();
        SceneMain.Instance.TextMatchesLeft.Commit();
        SceneMain.Instance.TextMatchesLeftShadow.text = SceneMain.Instance.TextMatchesLeft.text;
        SceneMain.Instance.TextMatchesLeftShadow.Commit();
    }

    /// <summary>
    /// Shows the time as minutes and seconds. For example, 125 s shows "02:05", and past 99 minutes
    /// the minutes simply take more digits.
    /// </summary>
    public void SetTimeText()
    {
        SceneMain.Instance.TextTime.text = string.Format("{0:00}:{1:00}", LastSetTime / 60, LastSetTime % 60);
        SceneMain.Instance.TextTime.Commit();
        SceneMain.Instance.TextTimeShadow.text = SceneMain.Instance.TextTime.text;
        SceneMain.Instance.TextTimeShadow.Commit();
    }

    public void Update()
    {
        switch (BoardState)
        {
            case BOARD_STATE.PLAYING:
                UpdatePlaying();
                break;
        }
    }

    /// <summary>
    /// Runs the tap detection, the play timer and the undo-list coasting each frame while a board
    /// is being played.
    /// </summary>
    public void UpdatePlaying()
    {
        // LastTapTime is refreshed on every frame the button is down. The 0.5 s check therefore
        // measures the time since the last held frame, not how long the press lasted. A release
        // right after an undo-list drag does not count as a tap.
        if (Input.GetMouseButton(0))
        {
            LastTapTime = Time.time;
            DidTap = true;
        }
        else if (DidTap)
        {
            if (DidTap && Time.time - LastTapTime < 0.5f && !DidOtherGesture)
            {
                Tap(Input.mousePosition);
            }
            DidTap = false;
            DidOtherGesture = false;
        }
        // The timer counts only after the first match, and pauses while a main panel is open. The
        // text is rewritten once per whole second.
        if (StartedTime && !IsShowingRightPanel())
        {
            BoardTime += Time.deltaTime;
            if ((int)BoardTime != LastSetTime)
            {
                LastSetTime = (int)BoardTime;
                SetTimeText();
            }
        }
        if (UndoListVelocity != 0)
        {
            // The list coasts by speed × frame time × 50 and then loses a share of the speed each
            // frame. For example, at speed 4 and 0.016 s it moves 3.2 units and slows to 3.68.
            // Below 0.1 the list stops and its y is rounded to a whole unit.
            float newPos = TransformUndoList.localPosition.y + UndoListVelocity * tk2dUITime.deltaTime * 50f;
            newPos = Mathf.Clamp(newPos, UndoListPositionStartY, UndoListPositionEndY);
            TransformUndoList.localPosition = new Vector3(TransformUndoList.localPosition.x, newPos, TransformUndoList.localPosition.z);
            if (UndoListVelocity > 0.1f || UndoListVelocity < -0.1f)
            {
                UndoListVelocity = Mathf.Lerp(UndoListVelocity, 0, tk2dUITime.deltaTime * 5f);
            }
            else
            {
                UndoListVelocity = 0;
                newPos = ((newPos % 1.0f) >= 0.5f) ? (int)newPos + 1 : (int)newPos;
                TransformUndoList.localPosition = new Vector3(TransformUndoList.localPosition.x, newPos, TransformUndoList.localPosition.z);
            }
            float theBGHeight = UNDO_BACKGROUND_HEIGHT + (newPos - UndoListPositionStartY);
            SpriteUndoBackground.dimensions = new Vector2(UNDO_BACKGROUND_WIDTH, theBGHeight < UNDO_BACKGROUND_HEIGHT ? UNDO_BACKGROUND_HEIGHT : theBGHeight);
        }
    }

    /// <summary>
    /// True whenever any main panel is open. The board timer pauses while it is.
    /// </summary>
    public bool IsShowingRightPanel()
    {
        return SceneMain.Instance.CurrentMainPanel != null;
    }
}

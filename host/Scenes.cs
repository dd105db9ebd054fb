// Unity's part as data: the SceneLoad and SceneMain scenes and their prefabs, built the way the scene files would hold them.
using System;
using System.Collections.Generic;
using System.Reflection;
using PathologicalGames;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// This caps how deep ValueFor builds components. Each component it creates is filled at depth
    /// + 1, and at depth 4 a missing component reference stays null, so component types that refer
    /// to each other cannot recurse forever.
    /// </summary>
    const int MaxDepth = 4;
    /// <summary>
    /// This is the z every panel gets from PlacePanel unless PanelStart says otherwise; the
    /// interstitial sits at PanelZ - 2, that is -8.
    /// </summary>
    const float PanelZ = -6f;

    /// <summary>
    /// Each name becomes both a child object's name and its TilesetItem.Tileset. Entry i sits at x
    /// = -360 + i * 80, so the ten entries span -360 to 360.
    /// </summary>
    public static readonly string[] Tilesets = { "classic1", "classic2", "classic3", "classic4", "classic5", "flags", "alphabet", "colors", "images", "food" };
    /// <summary>
    /// Backgrounds are numbered 1 to 10 and named ScBackground-01 to ScBackground-10.
    /// </summary>
    public const int NumBackgrounds = 10;
    /// <summary>
    /// A background whose number is at least this is premium, so 8, 9 and 10 are.
    /// </summary>
    public const int FirstPremiumBackground = 8;

    // The panel object each of SceneMain's behaviours sits on (what its GetPanelTransform returns, or the panel it shows).
    static readonly Dictionary<Type, string> PanelOf = new Dictionary<Type, string>
    {
        { typeof(BoardList), "TransformPanelRightBoards" },
        { typeof(BoardGroupList), "TransformPanelRightBoardsGroups" },
        { typeof(OptionsBehaviour), "TransformPanelRightOptions" },
        { typeof(GoalList), "TransformPanelRightGoals" },
        { typeof(UpgradeBehaviour), "TransformPanelRightUpgrade" },
        { typeof(CreditsBehaviour), "TransformPanelRightCredits" },
        { typeof(StartupBehaviour), "TransformPanelRightStartup" },
        { typeof(HelpBehaviour), "TransformPanelRightHelp" },
        { typeof(ShareListBehaviour), "TransformPanelRightShare" },
        { typeof(GameMenuBehaviour), "TransformPanelLeftGameMenu" },
        { typeof(PuzzleMenuBehaviour), "TransformPanelLeftPuzzleMenu" },
        { typeof(MessageBoxBehaviour), "TransformPanelMessageBox" },
        { typeof(PopupMessageBehaviour), "TransformPanelPopupMessage" },
        { typeof(PopupProgressBehaviour), "TransformPanelPopupProgress" },
        { typeof(StarsBehaviour), "TransformPanelStars" },
        { typeof(FinishedBehaviour), "TransformPanelFinished" },
        { typeof(NorvitiaAdInterstitial), "TransformPanelNorvitiaAdInterstitial" },
    };

    // Panels start parked inactive at NorvitiaPanel.HIDDEN_Y, except these (position, active).
    static readonly Dictionary<string, KeyValuePair<Vector3, bool>> PanelStart = new Dictionary<string, KeyValuePair<Vector3, bool>>
    {
        { "TransformPanelRightStartup", new KeyValuePair<Vector3, bool>(new Vector3(0, 0, PanelZ), false) },
        { "TransformPanelFps", new KeyValuePair<Vector3, bool>(new Vector3(0, 0, PanelZ), true) },
        { "TransformPanelFinishedWindow", new KeyValuePair<Vector3, bool>(Vector3.zero, true) },
        { "TransformPanelNorvitiaAdInterstitial", new KeyValuePair<Vector3, bool>(new Vector3(0, NorvitiaPanel.HIDDEN_Y, PanelZ - 2), true) },
        { "TransformPanelNorvitiaAdBanner", new KeyValuePair<Vector3, bool>(new Vector3(0, -350, PanelZ), false) },
    };

    // Objects that sit inside another field's object (a trailing * matches a prefix; the first match counts).
    static readonly Dictionary<string, string> ParentOf = new Dictionary<string, string>
    {
        { "SceneMain.TextTimeShadow", "TextTime" },
        { "SceneMain.TextMatchesLeftShadow", "TextMatchesLeft" },
        { "SceneMain.TransformPanelFinishedWindow", "TransformPanelFinished" },
        { "SceneMain.TextBehaviourUpsellBanner", "TransformPanelUpsell" },
        { "Tutorial.SpriteTutorialBackground", "GoTutorialMessage" },
        { "Tutorial.LabelTutorialMessage*", "GoTutorialMessage" },
        { "Tutorial.SpriteTutorialUndoBackground", "GoTutorialUndoMessage" },
        { "Tutorial.LabelTutorialUndoMessage*", "GoTutorialUndoMessage" },
        { "StartupBehaviour.LabelTutorialShadowMessage", "LabelTutorialMessage" },
        { "MessageBoxBehaviour.LabelButtonCancel", "GoButtonCancel" },
        { "GoalList.LabelButtonLeaderboards", "GoButtonLeaderBoards" },
        { "PopupMessageBehaviour.SpriteIcon", "TransformIcon" },
        { "NorvitiaAdInterstitial.LabelMessage", "TransformWindow" },
        { "UpgradeBehaviour.LabelNorvitiaMessage", "GoNorvitia" },
        { "UpgradeBehaviour.LabelPack1Button", "GoPackButtonBuy1" },
        { "UpgradeBehaviour.LabelPack2Button", "GoPackButtonBuy2" },
        { "UpgradeBehaviour.LabelPack3Button", "GoPackButtonBuy3" },
        { "UpgradeBehaviour.LabelPack*", "GoUpgrade" },
        { "UpgradeBehaviour.GoPackButtonBuy*", "GoUpgrade" },
        { "UpgradeBehaviour.LabelWaiting", "PanelWaiting" },
        { "UpgradeBehaviour.TransformSpriteWaiting", "PanelWaiting" },
        { "UpgradeBehaviour.SpriteWaiting", "TransformSpriteWaiting" },
    };

    // Objects the scene leaves inactive (the game's code shows them).
    static readonly HashSet<string> StartInactive = new HashSet<string>
    {
        "SceneMain.SpriteBlackBackground",
        "Tutorial.GoTutorialMessage",
        "Tutorial.GoTutorialUndoMessage",
        "StartupBehaviour.ButtonTutorialMessage",
        "StartupBehaviour.LabelTutorialMessage",
        "UpgradeBehaviour.GoUpgrade",
        "UpgradeBehaviour.GoNorvitia",
        "UpgradeBehaviour.PanelWaiting",
    };

    // Public references the scene leaves empty: optional layout targets and what the game sets while playing.
    static readonly HashSet<string> LeftEmpty = new HashSet<string>
    {
        "GuiAnchor.slicedSprite", "GuiAnchor.boxCollider", "GuiAnchor.tk2dUIMask",
        "GuiAnchor.tk2dUIScrollableArea", "GuiAnchor.tk2dUIScrollbar", "GuiAnchor.tk2dTextMesh",
        "GameMenuBehaviour.LastActiveButton", "PuzzleMenuBehaviour.LastActiveButton",
    };

    // Spawned or chosen while playing, never held by the scene.
    static readonly HashSet<Type> RuntimeItems = new HashSet<Type>
    {
        typeof(Tile), typeof(BoardItem), typeof(BoardGroupItem), typeof(GoalItem), typeof(TilesetItem), typeof(BackgroundItem), typeof(NorvitiaPanel),
    };

    // Where objects sit inside their parent (x, y, z); the rest sit at their parent's origin.
    static readonly Dictionary<string, Vector3> Positions = new Dictionary<string, Vector3>
    {
        { "SceneMain.TextTime", new Vector3(0, 360, -1) },
        { "SceneMain.TextMatchesLeft", new Vector3(-400, 360, -1) },
        { "SceneMain.TextTimeShadow", new Vector3(1, -1, 0.05f) },
        { "SceneMain.TextMatchesLeftShadow", new Vector3(1, -1, 0.05f) },
        { "SceneMain.GoButtonMenu", new Vector3(-480, 350, -1) },
        { "SceneMain.GoButtonPuzzleMenu", new Vector3(-480, 290, -1) },
        { "SceneMain.SpriteBlackBackground", new Vector3(0, 0, -5) },
        { "SceneMain.SpriteOverlayBlackBackground", new Vector3(0, 0, -9) },
        { "StartupBehaviour.SpriteLogo", new Vector3(0, 200, 0) },
        { "StartupBehaviour.SpriteTitle", new Vector3(0, 120, 0) },
        { "StartupBehaviour.LabelTutorialMessage", new Vector3(0, -200, 0) },
        { "StartupBehaviour.LabelTutorialShadowMessage", new Vector3(1, -1, 0.05f) },
        { "StartupBehaviour.GoButtonPlay", new Vector3(0, -120, 0) },
        { "Tutorial.GoTutorialMessage", new Vector3(0, 300, -3) },
        { "Tutorial.GoTutorialUndoMessage", new Vector3(300, -300, -3) },
        { "Tutorial.LabelTutorialMessageShadow", new Vector3(1, -1, 0.05f) },
        { "Tutorial.LabelTutorialUndoMessageShadow", new Vector3(1, -1, 0.05f) },
        { "BoardItem.SpriteBackground", new Vector3(-250, 0, 1) },
        { "BoardGroupItem.SpriteBackground", new Vector3(-250, 0, 1) },
        { "GoalItem.SpriteBackground", new Vector3(-250, 0, 1) },
        { "BoardItem.SpriteBoard", new Vector3(-150, 0, 0) },
        { "BoardItem.TextBoardNumber", new Vector3(-80, 0, 0) },
        { "BoardItem.SpriteStar", new Vector3(40, 0, 0) },
        { "BoardItem.SpriteClock", new Vector3(100, 0, 0) },
        { "BoardItem.TextBestTime", new Vector3(140, 0, 0) },
        { "BoardGroupItem.LabelDescription", new Vector3(-100, 0, 0) },
        { "BoardGroupItem.LabelProgress", new Vector3(120, 0, 0) },
        { "GoalItem.LabelGoalDescription", new Vector3(-150, 0, 0) },
        { "GoalItem.LabelGoalReward", new Vector3(40, 0, 0) },
        { "GoalItem.LabelGoalProgress", new Vector3(120, 0, 0) },
        { "GoalItem.SpriteObtained", new Vector3(200, 0, 0) },
        { "TilesetItem.SpriteDownload", new Vector3(20, -20, 0) },
        { "BackgroundItem.SpriteDownload", new Vector3(20, -20, 0) },
    };

    /// <summary>
    /// This is build state shared by the scene builders and the filling code. Begin replaces it at
    /// the start of every build, so each scene gets its own camera, collections and tables.
    /// </summary>
    static Camera camera;
    static tk2dCamera tk2dCam;
    static tk2dSpriteCollectionData collectionMain;
    static tk2dFontData fontNormal;
    /// <summary>
    /// This holds one component per type. ValueFor returns it for every field of that type, so all
    /// references share one instance instead of each getting a new child.
    /// </summary>
    static Dictionary<Type, Component> held;
    /// <summary>
    /// Prefabs are keyed by name without the "Prefab" field prefix; PrefabFor and End read this
    /// table.
    /// </summary>
    static Dictionary<string, GameObject> prefabs;
    /// <summary>
    /// These are the inactive top-level objects of the build, activated together by End.
    /// </summary>
    static List<GameObject> roots;
    /// <summary>
    /// This is created on first use by Prefab and is never added to roots, so it stays inactive.
    /// </summary>
    static GameObject prefabHolder;

    public static void Register()
    {
        // Nothing is built here; the builders only run when the engine loads that scene name.
        Engine.RegisterScene("SceneLoad", BuildSceneLoad);
        Engine.RegisterScene("SceneMain", BuildSceneMain);
    }

    static void BuildSceneLoad()
    {
        // Begin must run first, because it resets the tables and creates the camera and main
        // collection that ValueFor hands out.
        Begin();
        // The root starts inactive, so the SceneLoad behaviour is only woken when End activates
        // it, after its fields are set.
        SceneLoad sceneLoad = Root("SceneLoad").AddComponent<SceneLoad>();
        // This is made before Fill, so a field named PrefabSpriteLoad would get this prefab from
        // PrefabFor rather than an empty one.
        Prefab("SpriteLoad", typeof(tk2dSprite));
        // A platform prefab for each of SceneLoad's PrefabPlatform fields.
        foreach (FieldInfo f in typeof(SceneLoad).GetFields())
        {
            if (f.Name.StartsWith("PrefabPlatform"))
            {
                // For example, a field PrefabPlatformGooglePlay gives a prefab
                // "PlatformGooglePlay", which Fill finds by stripping "Prefab" from the field
                // name. Program derives its platform list from these same fields.
                Prefab(f.Name.Substring("Prefab".Length), typeof(NorvitiaNetwork), typeof(NorvitiaAdSystem), typeof(NorvitiaIapSystem));
            }
        }
        // SceneLoad's own references are filled at depth 0.
        Fill(sceneLoad, 0);
        // End fills the prefabs' components and then activates the roots.
        End();
    }

    static void BuildSceneMain()
    {
        // A fresh build reset: SceneMain's objects never share anything with the SceneLoad build.
        Begin();
        GameObject root = Root("SceneMain");
        SceneMain sceneMain = root.AddComponent<SceneMain>();
        // GameHost.SendGesture only sends drag and pinch messages to active objects with a
        // DragRecognizer, so this is what lets gestures reach SceneMain.
        root.AddComponent<DragRecognizer>();
        // Registering SceneMain here makes any other component's SceneMain field point back to
        // this instance.
        held[typeof(SceneMain)] = sceneMain;

        Root("PoolMain").AddComponent<SpawnPool>();
        // The Tile prefab carries a box collider and the "Tile" tag, so spawned clones can be hit
        // and found by tag.
        Prefab("Tile", typeof(Tile), typeof(tk2dSprite), typeof(BoxCollider)).tag = "Tile";
        Prefab("ParticleMatch", typeof(ParticleSystem));
        Prefab("BoardItem", typeof(BoardItem), typeof(tk2dUIItem));
        Prefab("BoardGroupItem", typeof(BoardGroupItem), typeof(tk2dUIItem));
        Prefab("GoalItem", typeof(GoalItem));

        // These are set before Fill, which leaves set references alone. Without them each field
        // would get the shared main collection.
        sceneMain.ScDataBackground = Collection("ScDataBackground");
        sceneMain.ScDataTileset = Collection("ScDataTileset");
        sceneMain.SpriteCollectionBoards = Collection("SpriteCollectionBoards");
        // This font gets its own data object, separate from the fontNormal every other font field
        // receives.
        sceneMain.FontNormal26 = Collections().AddComponent<tk2dFontData>();

        // SceneMain's behaviours: on their panel, on their own object, or (ItemDownloadManager keeps itself on load) a root.
        foreach (FieldInfo f in typeof(SceneMain).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type t = f.FieldType;
            // This skips non-behaviours, types from other assemblies, abstract types, and fields
            // listed in ParentOf; the last are left to Fill so they go under their parent field's
            // object.
            if (!typeof(MonoBehaviour).IsAssignableFrom(t) || t.Assembly != typeof(SceneMain).Assembly || t.IsAbstract || ParentOf.ContainsKey("SceneMain." + f.Name))
            {
                continue;
            }
            GameObject where;
            // A behaviour with a known panel lives on that panel's object. For example, BoardList
            // ends up on the TransformPanelRightBoards child of the root.
            if (PanelOf.TryGetValue(t, out string panel))
            {
                FieldInfo pf = typeof(SceneMain).GetField(panel);
                // The panel field is filled first, so its Transform exists before the behaviour is
                // added to it.
                FillField(sceneMain, pf, 0);
                where = ((Transform)pf.GetValue(sceneMain)).gameObject;
            }
            else
            {
                where = t == typeof(ItemDownloadManager) ? Root(f.Name) : Child(root.transform, f.Name);
            }
            Component c = where.AddComponent(t);
            f.SetValue(sceneMain, c);
            // From now on every field of this type anywhere in the scene resolves to this one
            // component.
            held[t] = c;
        }

        // The board's hand-made children go in before Fill, because Fill only fills references
        // that are still empty.
        BuildBoard(sceneMain);
        Fill(sceneMain, 0);
        // These builders run after SceneMain is filled but before the behaviours are, so what they
        // set by hand is kept, and Fill then fills only what they left empty.
        BuildStartup(sceneMain.TheStartupBehaviour);
        BuildGameMenu(sceneMain.TheGameMenuBehaviour);
        BuildOptions(sceneMain.TheOptionsBehaviour);
        BuildAudio(sceneMain.TheSoundCore, sceneMain.TheMusicPlayer);
        // Each held behaviour is filled at depth 0, creating its labels, sprites and child
        // objects.
        foreach (Component c in held.Values)
        {
            Fill(c, 0);
        }

        // What the generic filling cannot know: the slider colliders, the lists' content, the upsell banner's text.
        OptionsBehaviour options = sceneMain.TheOptionsBehaviour;
        // The colliders are added to the scrollbars' own objects, which only exist once the
        // options behaviour has been filled.
        options.ColliderSliderMusic = options.ScollBarMusic.gameObject.AddComponent<BoxCollider>();
        options.ColliderSliderSound = options.ScollBarSound.gameObject.AddComponent<BoxCollider>();
        // The list items are laid out under each list's parent transform, so that object is what
        // the scrollable area moves.
        sceneMain.TheBoardList.ScrollableArea.contentContainer = sceneMain.TheBoardList.TransformListParent.gameObject;
        sceneMain.TheBoardGroupList.ScrollableArea.contentContainer = sceneMain.TheBoardGroupList.TransformListParent.gameObject;
        sceneMain.TheGoalList.ScrollableArea.contentContainer = sceneMain.TheGoalList.TransformListParent.gameObject;
        sceneMain.TextBehaviourUpsellBanner.TextID = "BOARD UPSELL";
        // The text mesh goes on the banner's own object, so Show lists the banner's text.
        sceneMain.TextBehaviourUpsellBanner.gameObject.AddComponent<tk2dTextMesh>();

        // The message box's key entry (upper case, no spaces; a click selects it), the credits' names, and the
        // object the iCloud plugin sends its messages to.
        Keytk2dUITextInput keyInput = sceneMain.TheMessageBoxBehaviour.TextInput;
        // The input is marked as key entry.
        keyInput.isKey = true;
        // This is the item Click looks for on the input's object.
        keyInput.gameObject.AddComponent<tk2dUIItem>();
        keyInput.inputLabel.gameObject.AddComponent<Renderer>();
        CreditsBehaviour credits = sceneMain.TheCreditsBehaviour;
        // Commit is needed because Show prints CommittedText, not text.
        foreach (tk2dTextMesh label in new[] { credits.LabelCreditsNamesCreated, credits.LabelCreditsNamesArt, credits.LabelCreditsNamesMusic })
        {
            label.text = "Norvitia Games";
            label.Commit();
        }
        // GameHost.Cloud finds this object by exactly this name.
        Root("NorvitiaiCloudEvents").AddComponent<NorvitiaiCloudEvents>();
        // Panels are placed last so that panels made by any step above, including Fill, get their
        // start position and active state.
        foreach (FieldInfo f in typeof(SceneMain).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.FieldType == typeof(Transform) && f.Name.StartsWith("TransformPanel"))
            {
                PlacePanel((Transform)f.GetValue(sceneMain), f.Name);
            }
        }
        End();
    }

    static void BuildBoard(SceneMain sceneMain)
    {
        // The background is the board's child (the board scales it back to the screen); the undo list sits in the
        // bottom right corner, the newest match at the top and older ones below the screen edge.
        Board board = sceneMain.TheBoard;
        // These are created by hand rather than by Fill, because the board's transforms need the
        // names and nesting set here.
        board.TransformTiles = Child(board.transform, "TransformTiles").transform;
        board.TransformBackground = Child(board.transform, "TransformBackground").transform;
        // The cast holds because NewSprite adds exactly the type it is given.
        sceneMain.SpriteBackground = (tk2dSprite)NewSprite(board.TransformBackground, "SpriteBackground", typeof(tk2dSprite));
        sceneMain.SpriteBackground.SetSprite(sceneMain.ScDataBackground, "background");
        sceneMain.SpriteBackground.transform.localPosition = new Vector3(0, 0, 10);
        sceneMain.GoUndoList = Child(sceneMain.transform, "GoUndoList");
        // The undo list starts hidden and is pulled 4 toward the camera.
        sceneMain.GoUndoList.transform.localPosition = SceneMain.UNDO_LIST_HIDDEN + new Vector3(0, 0, -4);
        Transform undoList = Child(sceneMain.GoUndoList.transform, "TransformUndoList").transform;
        // This uses the screen size at build time. At 1024 by 768 it gives (467, -349, 0), and a
        // later resize does not move it.
        undoList.localPosition = new Vector3(Screen.width / 2f - 45, -Screen.height / 2f + 35, 0);
        board.TransformUndoList = undoList;
        // The starting y is recorded so the board knows the list's rest height.
        board.UndoListPositionStartY = undoList.localPosition.y;
        board.ColliderUndoList = undoList.gameObject.AddComponent<BoxCollider>();
        board.SpriteUndoBackground = (tk2dSlicedSprite)NewSprite(undoList, "SpriteUndoBackground", typeof(tk2dSlicedSprite));
        board.SpriteUndoBackground.transform.localPosition = new Vector3(0, 0, 1);
    }

    static void BuildStartup(StartupBehaviour startup)
    {
        // The blinking message is a localized label.
        FillField(startup, typeof(StartupBehaviour).GetField("LabelTutorialShadowMessage"), 0);
        // Both labels get the same text ID, so the shadow always shows the message's localized
        // text.
        foreach (tk2dTextMesh label in new[] { startup.LabelTutorialMessage, startup.LabelTutorialShadowMessage })
        {
            label.gameObject.AddComponent<TextBehavior>().TextID = "tutorial touch";
        }
    }

    static void BuildGameMenu(GameMenuBehaviour menu)
    {
        // The menu's buttons, anchored to the top left; ListButtons holds their anchors in order.
        foreach (string name in new[] { "Boards", "Options", "Goals", "Upgrade", "Exit" })
        {
            // Each button is a child of the menu's object, named, for example, ButtonBoards.
            GameObject button = Child(menu.transform, "Button" + name);
            GuiAnchor anchor = button.AddComponent<GuiAnchor>();
            // The anchors use the same camera pair every other field of the scene receives.
            anchor.CameraGame = camera;
            anchor.tk2dCamera = tk2dCam;
            anchor.anchorHorizontal = GuiAnchor.AnchorHorizontal.Left;
            anchor.anchorVertical = GuiAnchor.AnchorVertical.Upper;
            anchor.anchorOffset = new Vector2(50, 0);
            // ListButtons keeps the array's order: Boards, Options, Goals, Upgrade, Exit.
            menu.ListButtons.Add(anchor);
            // The null check skips names with no matching field, so a button without its own
            // sprite or object field still gets made.
            typeof(GameMenuBehaviour).GetField("SpriteButton" + name)?.SetValue(menu, NewSprite(button.transform, "SpriteButton" + name, typeof(tk2dSprite)));
            typeof(GameMenuBehaviour).GetField("GoButton" + name)?.SetValue(menu, button);
        }
    }

    static void BuildOptions(OptionsBehaviour options)
    {
        // The checkbox rows: item, collider and toggle on one object; ListSortItems lays them out. Each item also
        // sends its message to the options: CheckedFullscreen for the fullscreen box, ClickedCheckbox for the others.
        options.ListSortItems = new List<Transform>();
        // All eight rows carry an item, a collider and, where the field exists, a toggle on the
        // same object.
        foreach (string name in new[] { "SortOnStars", "QuickMatch", "MatchesLeft", "Time", "Shadows", "Notifications", "Fullscreen", "GameCenter" })
        {
            GameObject row = Child(options.transform, "Checkbox" + name);
            tk2dUIItem item = row.AddComponent<tk2dUIItem>();
            string message = name == "Fullscreen" ? "CheckedFullscreen" : "ClickedCheckbox";
            // The message is a per-row local, so each handler sends its own row's message.
            item.OnClickUIItem += clicked => options.gameObject.SendMessage(message);
            // ItemCheckbox and ColliderCheckbox fields must exist for every name here; only Toggle
            // and GoCheckbox fields may be missing.
            typeof(OptionsBehaviour).GetField("ItemCheckbox" + name).SetValue(options, item);
            typeof(OptionsBehaviour).GetField("ColliderCheckbox" + name).SetValue(options, row.AddComponent<BoxCollider>());
            typeof(OptionsBehaviour).GetField("Toggle" + name)?.SetValue(options, row.AddComponent<tk2dUIToggleControl>());
            typeof(OptionsBehaviour).GetField("GoCheckbox" + name)?.SetValue(options, row);
            options.ListSortItems.Add(row.transform);
        }

        // The tileset and background items, one row each; some backgrounds need a pack.
        GameObject tilesets = Child(options.transform, "Tilesets");
        tilesets.transform.localPosition = new Vector3(0, -150, 0);
        options.ListTilesetItems = new List<TilesetItem>();
        for (int i = 0; i < Tilesets.Length; i++)
        {
            GameObject go = Child(tilesets.transform, Tilesets[i]);
            // Tilesets are 80 apart; for example, "flags" at index 5 sits at x = 40.
            go.transform.localPosition = new Vector3(-360 + i * 80, 0, 0);
            go.AddComponent<tk2dUIItem>();
            TilesetItem item = go.AddComponent<TilesetItem>();
            item.Tileset = Tilesets[i];
            // Depth 1 limits how far each item's own references are built.
            Fill(item, 1);
            options.ListTilesetItems.Add(item);
        }
        GameObject backgrounds = Child(options.transform, "Backgrounds");
        backgrounds.transform.localPosition = new Vector3(0, -260, 0);
        options.ListBackgroundItems = new List<BackgroundItem>();
        for (int i = 1; i <= NumBackgrounds; i++)
        {
            // "D2" pads the number, so 1 gives "ScBackground-01".
            string name = "ScBackground-" + i.ToString("D2");
            GameObject go = Child(backgrounds.transform, name);
            // The offset starts at -440 because i starts at 1: background 1 sits at -360 and
            // background 10 at 360.
            go.transform.localPosition = new Vector3(-440 + i * 80, 0, 0);
            go.AddComponent<tk2dUIItem>();
            BackgroundItem item = go.AddComponent<BackgroundItem>();
            item.Background = name;
            item.IsPremium = i >= FirstPremiumBackground;
            Fill(item, 1);
            options.ListBackgroundItems.Add(item);
        }
        // The areas are made after the items so their content already holds every row.
        options.ScrollableAreaTileset = AddArea(tilesets);
        options.ScrollableAreaBackground = AddArea(backgrounds);
    }

    static tk2dUIScrollableArea AddArea(GameObject content)
    {
        // The area is a sibling of the content under the same parent, named, for example,
        // ScrollableAreaTilesets.
        tk2dUIScrollableArea area = Child(content.transform.parent, "ScrollableArea" + content.name).AddComponent<tk2dUIScrollableArea>();
        area.scrollAxes = tk2dUIScrollableArea.Axes.XAxis;
        area.contentContainer = content;
        return area;
    }

    static void BuildAudio(SoundCore sound, MusicPlayer music)
    {
        List<AudioSource> sources = new List<AudioSource>();
        // Eight sources sit on the sound object itself.
        for (int i = 0; i < 8; i++)
        {
            sources.Add(sound.gameObject.AddComponent<AudioSource>());
        }
        sound.AudioSources = sources.ToArray();
        // Three songs of six seconds each; other AudioClip fields get two-second clips from
        // ValueFor.
        music.Songs = new[] { Clip("Song1", 6f), Clip("Song2", 6f), Clip("Song3", 6f) };
    }

    // ---- filling the public references ----

    static void Fill(Component c, int depth)
    {
        // Public instance fields include inherited ones, so a base class's references are filled
        // too.
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            FillField(c, f, depth);
        }
    }

    static void FillField(Component c, FieldInfo f, int depth)
    {
        // The key, for example "UpgradeBehaviour.LabelPack1Button", is what every table in this
        // class is keyed by.
        string key = c.GetType().Name + "." + f.Name;
        // Readonly, hidden and non-serialized fields, and those listed in LeftEmpty, are never
        // touched.
        if (f.IsInitOnly || f.IsDefined(typeof(HideInInspector)) || f.IsDefined(typeof(NonSerializedAttribute)) || LeftEmpty.Contains(key))
        {
            return;
        }
        Type t = f.FieldType;
        object current = f.GetValue(c);
        // Arrays and lists are only created when null: an array gets length 0 in each dimension, a
        // list stays empty, and no elements are ever made.
        if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
        {
            if (current == null)
            {
                f.SetValue(c, t.IsArray ? Array.CreateInstance(t.GetElementType(), new int[t.GetArrayRank()]) : Activator.CreateInstance(t));
            }
            return;
        }
        // Non-Unity fields are left alone. So are references already set; Unity's != null counts a
        // destroyed object as unset.
        if (!typeof(UnityEngine.Object).IsAssignableFrom(t) || (current is UnityEngine.Object o && o != null))
        {
            return;
        }
        // New objects go under the component's own object unless ParentOf names another field.
        Transform parent = c.transform;
        string parentField = ParentFieldOf(key);
        if (parentField != null)
        {
            FieldInfo pf = c.GetType().GetField(parentField);
            // The parent field is filled first, recursively, so its object exists. It may hold a
            // GameObject or a component.
            FillField(c, pf, depth);
            object pv = pf.GetValue(c);
            parent = pv is GameObject pg ? pg.transform : ((Component)pv).transform;
        }
        object value = ValueFor(c, f, t, parent, depth);
        // A null value leaves the field empty.
        if (value == null)
        {
            return;
        }
        f.SetValue(c, value);
        // Only an object newly made under this parent counts. Shared values such as the camera or
        // held components, and components found on the same object, are not repositioned or
        // hidden.
        GameObject made = value is GameObject g ? g : (value is Component vc && vc.transform.parent == parent ? vc.gameObject : null);
        // A prefab is a GameObject but sits under the prefab holder, so this check keeps it from
        // being moved or deactivated.
        if (made != null && made.transform.parent == parent)
        {
            if (Positions.TryGetValue(key, out Vector3 p))
            {
                made.transform.localPosition = p;
            }
            if (StartInactive.Contains(key))
            {
                made.SetActive(false);
            }
        }
    }

    static string ParentFieldOf(string key)
    {
        // The first entry found wins. For example, "UpgradeBehaviour.LabelPack2Button" matches
        // both its exact entry and "UpgradeBehaviour.LabelPack*", and the exact entry comes first,
        // so it goes under GoPackButtonBuy2.
        foreach (KeyValuePair<string, string> kv in ParentOf)
        {
            // A starred key matches by prefix, so "Tutorial.LabelTutorialMessage*" also covers
            // "Tutorial.LabelTutorialMessageShadow".
            if (kv.Key == key || (kv.Key.EndsWith("*") && key.StartsWith(kv.Key.TrimEnd('*'))))
            {
                return kv.Value;
            }
        }
        return null;
    }

    static object ValueFor(Component c, FieldInfo f, Type t, Transform parent, int depth)
    {
        string name = f.Name;
        if (t == typeof(GameObject) || t == typeof(Transform))
        {
            // A field such as PrefabTile gets the prefab "Tile", or an empty new prefab if none
            // was registered; any other object field gets a fresh child named after the field.
            GameObject go = name.StartsWith("Prefab") ? PrefabFor(name.Substring("Prefab".Length)) : Child(parent, name);
            return t == typeof(GameObject) ? (object)go : go.transform;
        }
        // The camera and main font and collection are shared by every field of their type.
        if (t == typeof(Camera))
        {
            return camera;
        }
        if (t == typeof(tk2dCamera))
        {
            return tk2dCam;
        }
        if (t == typeof(Material))
        {
            return NewMaterial(name);
        }
        if (t == typeof(AudioClip))
        {
            return Clip(name, 2f);
        }
        if (t == typeof(tk2dSpriteCollectionData))
        {
            return collectionMain;
        }
        if (t == typeof(tk2dFontData))
        {
            return fontNormal;
        }
        if (held.TryGetValue(t, out Component one))
        {
            return one;
        }
        // Runtime items, Unity objects that are not components, and anything past the depth cap
        // stay empty.
        if (RuntimeItems.Contains(t) || !typeof(Component).IsAssignableFrom(t) || depth >= MaxDepth)
        {
            return null;
        }
        // Abstract field types are swapped for a concrete one that can be added to an object.
        if (t == typeof(tk2dBaseSprite))
        {
            t = typeof(tk2dSprite);
        }
        else if (t == typeof(Collider))
        {
            t = typeof(BoxCollider);
        }
        // A matching component already on the same object is reused instead of adding a second
        // one, but never the component itself or its Transform.
        foreach (Component existing in ComponentsOn(c.gameObject))
        {
            if (existing != c && t.IsInstanceOfType(existing) && !(existing is Transform))
            {
                return existing;
            }
        }
        // Sprites go through NewSprite so they get the main collection.
        if (typeof(tk2dBaseSprite).IsAssignableFrom(t))
        {
            return NewSprite(parent, name, t);
        }
        GameObject child = Child(parent, name);
        Component made = child.AddComponent(t);
        // Anchors made here default to the centre; the menu buttons set their own corner.
        if (made is GuiAnchor anchor)
        {
            anchor.anchorHorizontal = GuiAnchor.AnchorHorizontal.Center;
            anchor.anchorVertical = GuiAnchor.AnchorVertical.Middle;
        }
        // The new component's references are filled one level deeper.
        Fill(made, depth + 1);
        return made;
    }

    // ---- objects ----

    static void Begin()
    {
        // Each build starts with empty tables; the prefab holder is made again on first use.
        held = new Dictionary<Type, Component>();
        prefabs = new Dictionary<string, GameObject>();
        roots = new List<GameObject>();
        prefabHolder = null;
        GameObject cam = Root("CameraGame");
        // The camera sits 10 back from the origin.
        cam.transform.position = new Vector3(0, 0, -10);
        camera = cam.AddComponent<Camera>();
        tk2dCam = cam.AddComponent<tk2dCamera>();
        collectionMain = Collection("SpriteCollectionMain");
        fontNormal = Collections().AddComponent<tk2dFontData>();
    }

    // Everything was built under inactive roots; activating them now wakes the scene with every field set.
    static void End()
    {
        // A copy is iterated because Fill can add prefabs through PrefabFor, and changing the
        // table while enumerating it would throw.
        foreach (GameObject prefab in new List<GameObject>(prefabs.Values))
        {
            foreach (Component c in ComponentsOn(prefab))
            {
                Fill(c, 1);
            }
        }
        // Roots wake in the order they were made, so CameraGame, made in Begin, comes first.
        foreach (GameObject root in roots)
        {
            root.SetActive(true);
        }
    }

    static GameObject Root(string name)
    {
        GameObject go = new GameObject(name);
        // Every root starts inactive, so nothing wakes while the scene is half built.
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    static GameObject Child(Transform parent, string name)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the local transform, so a new child sits at its parent's origin.
        go.transform.SetParent(parent, false);
        return go;
    }

    // A prefab: an object kept under an inactive holder, so it is not part of the running scene; its clones are.
    static GameObject Prefab(string name, params Type[] components)
    {
        if (prefabHolder == null)
        {
            prefabHolder = new GameObject("Prefabs");
            prefabHolder.SetActive(false);
        }
        GameObject go = Child(prefabHolder.transform, name);
        foreach (Type t in components)
        {
            go.AddComponent(t);
        }
        // A second prefab with the same name replaces the first in the table.
        prefabs[name] = go;
        return go;
    }

    static GameObject PrefabFor(string name)
    {
        return prefabs.TryGetValue(name, out GameObject go) ? go : Prefab(name);
    }

    static GameObject Collections()
    {
        // Each build has one SpriteCollections root, made on first use and shared by all
        // collections and fonts.
        foreach (GameObject root in roots)
        {
            if (root.name == "SpriteCollections")
            {
                return root;
            }
        }
        return Root("SpriteCollections");
    }

    static tk2dSpriteCollectionData Collection(string name)
    {
        tk2dSpriteCollectionData data = Child(Collections().transform, name).AddComponent<tk2dSpriteCollectionData>();
        // Each collection gets its own material named after it.
        data.materialInsts = new[] { NewMaterial(name) };
        return data;
    }

    static Material NewMaterial(string name)
    {
        Material m = new Material();
        m.name = name;
        // The texture is 1024 by 1024 RGB, with no mipmaps.
        m.mainTexture = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
        return m;
    }

    static tk2dBaseSprite NewSprite(Transform parent, string name, Type t)
    {
        tk2dBaseSprite sprite = (tk2dBaseSprite)Child(parent, name).AddComponent(t);
        // Every sprite starts on the main collection, whatever its field.
        sprite.Collection = collectionMain;
        return sprite;
    }

    static AudioClip Clip(string name, float seconds)
    {
        AudioClip clip = new AudioClip();
        clip.name = name;
        clip.length = seconds;
        return clip;
    }

    static List<Component> ComponentsOn(GameObject go)
    {
        List<Component> list = new List<Component>();
        // Inactive children are included, then only the object's own components are kept.
        foreach (Component c in go.GetComponentsInChildren<Component>(true))
        {
            if (c.gameObject == go)
            {
                list.Add(c);
            }
        }
        return list;
    }

    static void PlacePanel(Transform panel, string name)
    {
        // Panels without an entry are parked at NorvitiaPanel.HIDDEN_Y at z PanelZ and made
        // inactive.
        if (!PanelStart.TryGetValue(name, out KeyValuePair<Vector3, bool> start))
        {
            start = new KeyValuePair<Vector3, bool>(new Vector3(0, NorvitiaPanel.HIDDEN_Y, PanelZ), false);
        }
        panel.localPosition = start.Key;
        panel.gameObject.SetActive(start.Value);
    }
}

/*
 * Builds in code the object trees the game's handlers expect. Register creates the two effect
 * assets, registers the builders for the two levels, and registers each popup builder as a prefab
 * under the name at the same index in Popups. Each builder adds its handler to a root object,
 * creates children by slash path through Node, and fills the handler's fields, directly when they
 * are public and by name through Set otherwise. Buttons get a sprite, a collider and a tk2dUIItem
 * that sends the named method to a target, usually the root holding the handler. Off creates
 * objects inactive.
 */
using System;
using System.Reflection;
using UnityEngine;
using QQWing;

/// <summary>
/// What the editor would hold: the two scenes and the popup prefabs, each with only the objects
/// its handler looks up by path or keeps in a field, and every button's tk2dUIItem wired to the
/// handler method that is its callback. Art is blank; labels are plain texts.
/// </summary>
static class Stage
{
    /// <summary>
    /// The order must match the builder array in Register. Game.Show also uses these names to find
    /// open popups.
    /// </summary>
    public static readonly string[] Popups = { "ExitPopup", "LockPopup", "ResumePopup", "SelectTheme",
        "SettingPopup", "StatsPopup", "TipPopup", "RatePopup", "ResultPopup" };

    /// <summary>
    /// Built once in Register and given to every play scene that Play builds.
    /// </summary>
    static GameObject scoreEffect, wrongEffect;

    public static void Register()
    {
        // Built before the levels are registered, because Play hands them to the play handler.
        scoreEffect = Engine.Asset(() => Effect("ScoreEffect", ""));
        wrongEffect = Engine.Asset(() => Effect("WrongEffect", "MISS"));
        Engine.RegisterLevel("IntroScene", Intro);
        Engine.RegisterLevel("PuzzlePlayScene", Play);
        // Builder i is registered under Popups[i]: Exit under "ExitPopup", and so on through
        // Result under "ResultPopup".
        Func<GameObject>[] popups = { Exit, Lock, Resume, SelectTheme, Setting, Stats, Tip, Rate, Result };
        for (int i = 0; i < popups.Length; i++)
        {
            Engine.RegisterPrefab(Popups[i], Engine.Asset(popups[i]));
        }
    }

    #region scenes

    static void Intro()
    {
        var root = new GameObject("IntroScene");
        var h = root.AddComponent<IntroSceneHandler>();
        var form = Node(root, "Form");
        var menus = Node(form, "PlayMenus");
        // cam and F are set by field name through reflection. F is a nested value holding the form
        // and its five play-menu buttons.
        Set(h, "cam", Cam(root, false), "F", new IntroSceneHandler.stForm
        {
            self = form,
            playMenus = new IntroSceneHandler.stPlayMenus
            {
                self = menus,
                flashBTN = Menu<IntroSceneHandler.stFlashBTN>(menus, root, "Flash"),
                easyBTN = Menu<IntroSceneHandler.stEasyBTN>(menus, root, "Easy"),
                normalBTN = Menu<IntroSceneHandler.stNormalBTN>(menus, root, "Normal"),
                hardBTN = Menu<IntroSceneHandler.stHardBTN>(menus, root, "Hard"),
                expertBTN = Menu<IntroSceneHandler.stExpertBTN>(menus, root, "Expert"),
            }
        });
        // The three game-menu buttons sit under Form/GameMenus and send to the intro handler on
        // root.
        Buttons(root, "Form/GameMenus/", "ChangeLookBTN:OnClick_Form_GameMenus_ChangeLookBTN SettingBTN:OnClick_Form_GameMenus_SettingBTN StatsBTN:OnClick_Form_GameMenus_StatsBTN");
        h.diary = Node(root, "Diary");
        h.decoLeaf = Node(root, "DecoLeaf");
    }

    // A play-menu button: its icon (lock or pause), its text sprite and, where the form has one, a glow.
    static T Menu<T>(GameObject menus, GameObject root, string name) where T : new()
    {
        // For "Easy" this makes EasyBTN under PlayMenus, which sends
        // OnClick_Form_PlayMenus_EasyBTN to root.
        var b = Btn(menus, name + "BTN", root, "OnClick_Form_PlayMenus_" + name + "BTN");
        var m = new T();
        Set(m, "self", b, "icon", Spr(b, "Icon"), "text", Spr(b, "Text"));
        // A glow sprite is built, inactive, only when the type has a public field named glow.
        if (typeof(T).GetField("glow") != null)
        {
            Set(m, "glow", Off(Spr(b, "Glow", "glow").gameObject, null));
        }
        return m;
    }

    static void Play()
    {
        var root = new GameObject("PuzzlePlayScene");
        var h = root.AddComponent<PuzzlePlaySceneHandler>();
        // Only the play camera also gets a tk2dCamera.
        h.cam = Cam(root, true);
        h.board = Node(root, "Board");
        // Both themes are built under Board; the new theme adds a few parts that the old one
        // lacks.
        h.newTheme = Theme(h.board, "NewTheme", true, root);
        h.oldTheme = Theme(h.board, "OldTheme", false, root);
        h.numbersLine1 = Line(root, "NumbersLine1", false);
        // Only the second number line splits its buttons into Top and Bottom.
        h.numbersLine2 = Line(root, "NumbersLine2", true);
        h.numbersLine3 = Line(root, "NumbersLine3", false);
        h.bottomLine = Node(root, "BottomLine");
        Buttons(root, "", "BackBTN:OnClickBack MenuBTN:OnClickMenu");
        h.scoreEffect = scoreEffect;
        h.wrongEffect = wrongEffect;
        Node(root, "Recycler").AddComponent<Recycler>();
    }

    // A board: cells "NNTileBG" (background, selection, notes) each holding its placed "Tile",
    // and the timer, misses, score panel and hint button the handler finds by path.
    static GameObject Theme(GameObject board, string name, bool isNew, GameObject root)
    {
        var t = Node(board, name);
        for (int i = 0; i < 81; i++)
        {
            // Makes cells "00TileBG" through "80TileBG" under TileBGSet, each sending DragProcess
            // to root. Game.Board reads the two-digit prefix as the cell index.
            var bg = Btn(t, "TileBGSet/" + i.ToString("00") + "TileBG", root, "DragProcess");
            bg.AddComponent<TileBG>();
            Off(Spr(bg, "Selection", "selection").gameObject, null);
            var note = Off(bg, "Note");
            for (int n = 1; n <= 9; n++)
            {
                // Note children are named "1" to "9", which Game.Board reads back; all start
                // inactive, as does the Note node itself.
                Off(note, n.ToString());
            }
            Off(note, "NoteSelection");
            // A null target makes the tile send OnClickTile to itself. The MeshRenderer is what
            // Game's Shown test checks.
            var tile = Btn(bg, "Tile", null, "OnClickTile");
            tile.AddComponent<MeshRenderer>();
            tile.AddComponent<Tile>();
            Off(tile, "EffectLine");
            Off(tile, "EffectGroup");
        }
        Text2d(t, "Time");
        for (int k = 1; k <= 3; k++)
        {
            var miss = Spr(t, "MissCount/Miss" + k).gameObject;
            // In the new theme, each miss slot also gets an inactive inner "Miss" sprite.
            if (isNew)
                Off(Spr(miss, "Miss").gameObject, null);
        }
        // Unlike the miss slots, brokenRun starts active.
        Spr(t, "MissCount/brokenRun", "broken_run");
        Text(t, "ScorePanel/TimeBonus");
        // In the new theme, TimeBonus gets its own nested TimeBonus text, and Score is a
        // tk2dTextMesh; in the old theme, Score is a TextMesh.
        if (isNew)
        {
            Text(t, "ScorePanel/TimeBonus/TimeBonus");
            Text2d(t, "ScorePanel/Score");
        }
        else
        {
            Text(t, "ScorePanel/Score");
        }
        // The time-bonus effect text starts inactive.
        Off(Text2d(t, "ScorePanel/TimeBonus/Effect").gameObject, null);
        var hint = Btn(t, "Hint/ZHintBTN", root, "OnClickHint");
        Text(hint, "Count");
        // The new hint button has a Bg sprite; the old one has an inactive ZHintBTN_FG beside it.
        if (isNew)
            Spr(hint, "Bg");
        else
            Off(t, "Hint/ZHintBTN_FG");
        return t;
    }

    // Number buttons "NumberN" (split: 1-5 under Top, 6-9 under Bottom), each with its digit child
    // "N" as the button, and a note button.
    static GameObject Line(GameObject root, string name, bool split)
    {
        var line = Node(root, name);
        for (int n = 1; n <= 9; n++)
        {
            // With split, number 7 lands at "Bottom/Number7"; without it, at "Number7".
            var nb = Node(line, (split ? (n <= 5 ? "Top/" : "Bottom/") : "") + "Number" + n);
            var nt = nb.AddComponent<NumberTile>();
            nt.Number = n;
            // The digit button is created first so it is child 0, which Game.Tap relies on. It
            // sends OnClickNumber to root.
            nt.numberObj = Btn(nb, n.ToString(), root, "OnClickNumber");
            nt._sprite = nt.numberObj.GetComponent<tk2dSprite>();
            nt.noteObj = Off(Spr(nb, "Note", "note").gameObject, null);
            nt.hint = Off(Spr(nb, "Hint", "hint").gameObject, null);
        }
        // In a split line, the note button goes under Bottom with numbers 6 to 9.
        Btn(line, (split ? "Bottom/" : "") + "ZNoteBTN", root, "OnClickNote");
        return line;
    }

    // A floating text (the score gained, or the miss mark) that animates and destroys itself.
    static GameObject Effect(string name, string text)
    {
        var go = new GameObject(name);
        // A null path puts the TextMesh on the effect object itself.
        Text(go, null, text);
        go.AddComponent<TextEffect>();
        return go;
    }

    #endregion

    #region popups

    static GameObject Exit()
    {
        var root = Popup<ExitPopupHandler>("ExitPopup");
        Text(root, "Message", "Quit the game?");
        return Buttons(root, "", "YesBTN:OnClick_Yes NoBTN:OnClick_No");
    }

    static GameObject Lock()
    {
        var root = Popup<LockPopupHandler>("LockPopup");
        // The lock message starts empty; the handler fills displayMsg.
        root.GetComponent<LockPopupHandler>().displayMsg = Text(root, "Message");
        return Buttons(root, "", "OkBTN:OnClick_Ok");
    }

    static GameObject Resume()
    {
        var root = Popup<ResumePopupHandler>("ResumePopup");
        Text(root, "Message", "A game of another level is paused. Start a new game?");
        return Buttons(root, "", "YesBTN:OnClick_Yes NoBTN:OnClick_No");
    }

    static GameObject SelectTheme()
    {
        var root = Popup<SelectThemePopupHandler>("SelectTheme");
        var h = root.GetComponent<SelectThemePopupHandler>();
        // Each theme button holds a "Selected" sprite, which the handler keeps to mark the current
        // theme.
        h.selectThemeOld = Spr(Btn(root, "ThemeOldBTN", root, "OnClickChangeThemeOld"), "Selected", "selected").gameObject;
        h.selectThemeNew = Spr(Btn(root, "ThemeNewBTN", root, "OnClickChangeThemeNew"), "Selected", "selected").gameObject;
        return Buttons(root, "", "CloseBTN:OnClickClose");
    }

    static GameObject Setting()
    {
        var root = Popup<SettingPopupHandler>("SettingPopup");
        var h = root.GetComponent<SettingPopupHandler>();
        // A toggle is a button that carries its own TextMesh. "InputMode" makes InputModeBTN,
        // which sends OnClickInputMode to root.
        Func<string, TextMesh> toggle = name => Text(Btn(root, name + "BTN", root, "OnClick" + name), null);
        h.autoSelectBlock = toggle("AutoSelectBlock");
        h.autoRemoveNotes = toggle("AutoRemoveNotes");
        h.highlightNotes = toggle("HighlightNotes");
        h.notification = toggle("Notification");
        h.inputMode = toggle("InputMode");
        h.themeBTN = Btn(root, "ThemeBTN", root, "OnClickTheme");
        return Buttons(root, "", "CloseBTN:OnClickClose");
    }

    static GameObject Stats()
    {
        var root = Popup<StatsPopupHandler>("StatsPopup");
        var h = root.GetComponent<StatsPopupHandler>();
        // Each record sits under a node named by the difficulty's ToString, with three value texts
        // under it.
        h.flash = Rec(root, SudokuBoard.DIFFICULTY.FLASH);
        h.easy = Rec(root, SudokuBoard.DIFFICULTY.EASY);
        h.normal = Rec(root, SudokuBoard.DIFFICULTY.NORMAL);
        h.hard = Rec(root, SudokuBoard.DIFFICULTY.HARD);
        h.expert = Rec(root, SudokuBoard.DIFFICULTY.EXPERT);
        return Buttons(root, "", "CloseBTN:OnClickClose");
    }

    static RecordInfo Rec(GameObject root, SudokuBoard.DIFFICULTY difficulty)
    {
        var go = Node(root, difficulty.ToString());
        var r = go.AddComponent<RecordInfo>();
        r.difficulty = difficulty;
        Text(go, "BestScore/Value");
        Text(go, "BestRun/Value");
        Text(go, "BestTime/Value");
        return r;
    }

    static readonly string[] Tips = {
        "Tap a cell, then the number that belongs there. A wrong number counts as a miss.",
        "NOTE: with a cell chosen, tap the note button, then numbers to write or erase notes.",
        "HINT: choose an empty cell and tap the hint button; the right number is marked.",
        "REVERSE input (settings): tap a number, then the cells it fills. With no number chosen, the hint button and then a cell fills that cell.",
    };

    static GameObject Tip()
    {
        var root = Popup<TipPopupHandler>("TipPopup");
        var h = root.GetComponent<TipPopupHandler>();
        var tips = Node(root, "Tips");
        h.tips = tips.AddComponent<ToolTipsControl>();
        h.tips.pages = new GameObject[Tips.Length];
        for (int i = 0; i < Tips.Length; i++)
        {
            // Pages are named "1Page" to "4Page", all start inactive, and are stored in order in
            // ToolTipsControl.pages.
            h.tips.pages[i] = Off(Text(tips, (i + 1) + "Page", Tips[i]).gameObject, null);
        }
        h.nextBTN = Btn(root, "NextBTN", root, "OnClickNext");
        h.prevBTN = Btn(root, "PrevBTN", root, "OnClickPrev");
        return Buttons(root, "", "CloseBTN:OnClickClose");
    }

    static GameObject Rate()
    {
        var root = Popup<RatePopupHandler>("RatePopup");
        Text(root, "Message", "Enjoying the game? Please rate it.");
        return Buttons(root, "", "RateBTN:OnClickRate CloseBTN:OnClickClose");
    }

    static GameObject Result()
    {
        var root = Popup<ResultPopupHandler>("ResultPopup");
        var h = root.GetComponent<ResultPopupHandler>();
        h.difficulty = Text(root, "Difficulty");
        h.mistakes = Text(root, "Mistakes");
        h.scoreText = Text(root, "Score");
        h.timeText = Text(root, "Time");
        h.run = Text(root, "Run");
        h.stamp = Spr(root, "Stamp");
        h.newBestScore = Text(root, "NewBestScore", "NEW BEST").gameObject;
        h.newBestTime = Text(root, "NewBestTime", "NEW BEST").gameObject;
        h.btnMain = Node(root, "Main");
        // Each result button sits inside a container node; the handler keeps both the container
        // and the button.
        h.btnMainIcon = Btn(h.btnMain, "MainBTN", root, "OnClick_Form_Main");
        h.btnRestart = Node(root, "Restart");
        h.btnRestartIcon = Btn(h.btnRestart, "RestartBTN", root, "OnClick_Form_Restart");
        h.btnAdfree = Node(root, "Adfree");
        h.btnAdfreeIcon = Btn(h.btnAdfree, "AdfreeBTN", root, "OnClickRemoveAds");
        h.btnAdfree2 = Btn(root, "RemoveAdsBTN", root, "OnClickRemoveAds");
        return root;
    }

    // The popup's root holds its handler; the first-commit handlers also keep a camera and a curtain.
    static GameObject Popup<T>(string name) where T : MonoBehaviour
    {
        var root = new GameObject(name);
        var h = root.AddComponent<T>();
        // Only handlers with a non-public instance field named cam get a camera and a Curtain
        // sprite; the rest get no camera.
        if (typeof(T).GetField("cam", BindingFlags.NonPublic | BindingFlags.Instance) != null)
        {
            Set(h, "cam", Cam(root, false), "curtain", Spr(root, "Curtain").gameObject);
        }
        return root;
    }

    #endregion

    #region building blocks

    // Finds or makes the object at path ("a/b/c") under parent; a null path is the parent itself.
    static GameObject Node(GameObject parent, string path)
    {
        // Existing segments are reused, so Node(t, "MissCount/Miss1") and then Node(t,
        // "MissCount/brokenRun") share one MissCount. With a null parent, the first segment
        // becomes a new root object.
        if (path == null)
            return parent;
        foreach (var name in path.Split('/'))
        {
            var child = parent == null ? null : parent.transform.Find(name);
            if (child != null)
            {
                parent = child.gameObject;
                continue;
            }
            var go = new GameObject(name);
            if (parent != null)
                go.transform.parent = parent.transform;
            parent = go;
        }
        return parent;
    }

    static GameObject Off(GameObject parent, string path)
    {
        var go = Node(parent, path);
        // Only the last object of the path is deactivated; a null path deactivates parent itself.
        go.SetActive(false);
        return go;
    }

    static tk2dSprite Spr(GameObject parent, string path, string sprite = null)
    {
        var s = Node(parent, path).AddComponent<tk2dSprite>();
        if (sprite != null)
            s.spriteName = sprite;
        return s;
    }

    /// <summary>
    /// White makes the text count as visible under Game.Texts' alpha test. The default "" prints
    /// nothing until a handler sets the text.
    /// </summary>
    static TextMesh Text(GameObject parent, string path, string text = "")
    {
        var t = Node(parent, path).AddComponent<TextMesh>();
        t.text = text;
        t.color = Color.white;
        return t;
    }

    static tk2dTextMesh Text2d(GameObject parent, string path)
    {
        var t = Node(parent, path).AddComponent<tk2dTextMesh>();
        t.text = "";
        t.color = Color.white;
        return t;
    }

    // A button: blank sprite, collider and a tk2dUIItem sending method to target (itself when null).
    static GameObject Btn(GameObject parent, string path, GameObject target, string method)
    {
        var go = Node(parent, path);
        go.AddComponent<tk2dSprite>();
        go.AddComponent<BoxCollider>();
        var item = go.AddComponent<tk2dUIItem>();
        // When target is null, the button sends the message to itself.
        item.sendMessageTarget = target ?? go;
        item.SendMessageOnClickMethodName = method;
        return go;
    }

    // "NameBTN:Method ..." buttons under prefix, all sending to root's handler.
    static GameObject Buttons(GameObject root, string prefix, string list)
    {
        // The list is split on spaces into "Name:Method" pairs. "YesBTN:OnClick_Yes" makes YesBTN
        // under prefix, sending OnClick_Yes to root.
        foreach (var pair in list.Split(' '))
        {
            var p = pair.Split(':');
            Btn(root, prefix + p[0], root, p[1]);
        }
        return root;
    }

    static Camera Cam(GameObject root, bool tk2d)
    {
        var go = Node(root, "Camera");
        var cam = go.AddComponent<Camera>();
        if (tk2d)
            go.AddComponent<tk2dCamera>();
        return cam;
    }

    // Sets fields by name, private ones too (the editor fills serialized private fields).
    static void Set(object target, params object[] pairs)
    {
        // Pairs alternate field name and value. A name with no matching instance field makes
        // GetField return null, and SetValue then throws.
        for (int i = 0; i < pairs.Length; i += 2)
        {
            target.GetType().GetField((string)pairs[i], BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(target, pairs[i + 1]);
        }
    }

    #endregion
}

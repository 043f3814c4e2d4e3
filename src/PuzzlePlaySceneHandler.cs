/*
 * Runs the Sudoku play screen: it binds one of two theme layouts, takes taps on cells, placed
 * tiles, number buttons, the hint and the note button, checks each entry against Sudoku.Solution,
 * and keeps score, misses, time bonus, play time and hints in step. Game state lives in the static
 * Sudoku class, the input mode in PlayerPrefs under "InputMode", and the hint count in
 * PriveLio.Wallet under hintKey. In "Normal" mode a cell is picked first and then a digit; in
 * "Reverse" mode a digit (or the armed hint) is picked first and then cells. Awake resolves both
 * themes; ChangeUI then InitNumberLine must run before anything reads the theme-bound fields or
 * numbers. ReadyToStartProcess starts the timer tick, and OnLeaveScene cancels the pending Invoke
 * calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Holoville.HOTween;
using PriveLio;
using PriveLio.Promotion;

public class PuzzlePlaySceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{

    public Camera cam;
    public GameObject newTheme;
    public GameObject oldTheme;
    public GameObject numbersLine1;
    public GameObject numbersLine2;
    public GameObject numbersLine3;
    public GameObject scoreEffect;
    public GameObject wrongEffect;
    public GameObject bottomLine;
    public GameObject board;
    /// <summary>
    /// Seconds of play time per time-bonus step. UpdateTimer drops the multiplier each time
    /// PlayTime enters a new bucket of this width.
    /// </summary>
    private static readonly int DECREASE_TIME_BONUS_INTERVAL = 34;

    /// <summary>
    /// The three unprefixed dictionaries hold the active set. ChangeUI points them at the new or
    /// old theme's dictionaries. Keys are cell indices taken from the first two characters of each
    /// cell's object name. Loops here read keys 0..Count-1, so the indices must be contiguous from
    /// 0.
    /// </summary>
    private Dictionary<int, TileBG> tileBGSet = new Dictionary<int, TileBG>();
    private Dictionary<int, TileBG> tileNewBGSet = new Dictionary<int, TileBG>();
    private Dictionary<int, TileBG> tileOldBGSet = new Dictionary<int, TileBG>();
    private Dictionary<int, Tile> tileSet = new Dictionary<int, Tile>();
    private Dictionary<int, Tile> tileNewSet = new Dictionary<int, Tile>();
    private Dictionary<int, Tile> tileOldSet = new Dictionary<int, Tile>();
    /// <summary>
    /// Nine number buttons; entry i is the button found as "Number" + (i + 1). InitNumberLine fills
    /// it, so it is null until then.
    /// </summary>
    private NumberTile[] numbers;
    /// <summary>
    /// miss is swapped by ChangeUI to the old or new theme's three miss icons.
    /// </summary>
    private tk2dSprite[] miss = new tk2dSprite[3];
    private tk2dSprite[] oldMiss = new tk2dSprite[3];
    private tk2dSprite[] newMiss = new tk2dSprite[3];

    /// <summary>
    /// In Reverse mode, the digit currently picked (1..9), or 0 when none is picked. ResetNumbers
    /// also reads it to keep that button raised.
    /// </summary>
    private int inputCellNumber;
    /// <summary>
    /// Last digit tapped, either on a number button or a placed tile. RefreshHighlightNotes
    /// re-applies it.
    /// </summary>
    private int clickNumber;

    /// <summary>
    /// Reverse mode only: when true, the hint is armed, and the next tap on a cell with no digit
    /// picked spends a hint to fill that cell.
    /// </summary>
    private bool hintBtnActive;

    private tk2dSprite noteButton;
    private GameObject tileNewBGParent;
    private GameObject tileOldBGParent;

    /// <summary>
    /// Points at newTheme or oldTheme. Comparisons with newTheme choose between alpha dimming and
    /// the old theme's styling.
    /// </summary>
    private GameObject theme;
    private TextMesh oldScore;
    private tk2dTextMesh newScore;
    private TextMesh timeBonus;
    private TextMesh oldTimeBonus;
    private TextMesh newTimeBonus;
    private TextMesh newTimeBonus2;
    private tk2dTextMesh timer;
    private tk2dTextMesh oldTimer;
    private tk2dTextMesh newTimer;

    private GameObject missText;
    private GameObject oldMissText;
    private GameObject newMissText;

    private GameObject hintButton;
    private GameObject hintOldButton;
    private GameObject hintNewButton;
    private TextMesh hintCount;
    private TextMesh hintNewCount;
    private TextMesh hintOldCount;
    private tk2dSprite hintNewCountBG;
    private GameObject hintOldCountFG;

    private GameObject timeBonusEffect;
    private GameObject timeBonusOldEffect;
    private GameObject timeBonusNewEffect;

    private tk2dSprite noteButton1;
    private tk2dSprite noteButton2;
    private tk2dSprite noteButton3;
    private TileBG selectedTileBG;
    private NumberTile markedNumberTile;

    /// <summary>
    /// SELECT places digits and NOTE toggles pencil notes. OnClickNote flips it, and ResetInputMode
    /// returns it to SELECT.
    /// </summary>
    private INPUT_STATE inputState;

    /// <summary>
    /// Gates PlayTime accumulation in Update and the display in UpdateTimer. It is cleared during
    /// the start animation, the settings popup and completion, and set again by FlagNowPlaying,
    /// OnCloseTipPopup or the settings close callback.
    /// </summary>
    private bool _nowPlaying;
    /// <summary>
    /// PlayTime at the previous timer tick, used to detect crossing an interval boundary.
    /// </summary>
    private float lastTimerTime;
    /// <summary>
    /// isTouchButton and touchCnt count overlapping presses, so the flag only clears when every
    /// press has been released.
    /// </summary>
    private bool isTouchButton;
    /// <summary>
    /// Set while a hint is being shown so that a second tap cannot spend another one.
    /// FinishHintAnimation and ResetInputMode clear it.
    /// </summary>
    private bool isTouchHint;
    private int touchCnt;
    private int difficultyNumber;
    /// <summary>
    /// Wallet item key, "hint" followed by the difficulty's integer value. OnEnterScene sets it
    /// before any hint is read or spent.
    /// </summary>
    private String hintKey = "hint0";
    /// <summary>
    /// Throttle flag for SoundSwitch; ButtonSoundOn sets it back after 0.1 s.
    /// </summary>
    private bool buttonSound = true;
    /// <summary>
    /// Last selection, either a digit string from a placed tile or a cell object's name. Tapping
    /// the same thing again compares equal and clears the selection.
    /// </summary>
    private string selectTileName = String.Empty;

    private void Awake()
    {
        // Both themes are resolved up front so that ChangeUI can switch by reference alone. Every
        // path must exist under its theme, because a failed Find returns null and the chained
        // .gameObject or GetComponent call then throws.
        tileNewBGParent = newTheme.transform.Find("TileBGSet").gameObject;
        newTimer = newTheme.transform.Find("Time").GetComponent<tk2dTextMesh>();
        newMiss[0] = newTheme.transform.Find("MissCount/Miss1").GetComponent<tk2dSprite>();
        newMiss[1] = newTheme.transform.Find("MissCount/Miss2").GetComponent<tk2dSprite>();
        newMiss[2] = newTheme.transform.Find("MissCount/Miss3").GetComponent<tk2dSprite>();
        newMissText = newTheme.transform.Find("MissCount/brokenRun").gameObject;
        newTimeBonus = newTheme.transform.Find("ScorePanel/TimeBonus").GetComponent<TextMesh>();
        newTimeBonus2 = newTheme.transform.Find("ScorePanel/TimeBonus/TimeBonus").GetComponent<TextMesh>();
        newScore = newTheme.transform.Find("ScorePanel/Score").GetComponent<tk2dTextMesh>();
        hintNewButton = newTheme.transform.Find("Hint/ZHintBTN").gameObject;
        hintNewCount = newTheme.transform.Find("Hint/ZHintBTN/Count").GetComponent<TextMesh>();
        hintNewCountBG = newTheme.transform.Find("Hint/ZHintBTN/Bg").GetComponent<tk2dSprite>();
        timeBonusNewEffect = newTheme.transform.Find("ScorePanel/TimeBonus/Effect").gameObject;

        tileOldBGParent = oldTheme.transform.Find("TileBGSet").gameObject;
        oldTimer = oldTheme.transform.Find("Time").GetComponent<tk2dTextMesh>();
        oldMiss[0] = oldTheme.transform.Find("MissCount/Miss1").GetComponent<tk2dSprite>();
        oldMiss[1] = oldTheme.transform.Find("MissCount/Miss2").GetComponent<tk2dSprite>();
        oldMiss[2] = oldTheme.transform.Find("MissCount/Miss3").GetComponent<tk2dSprite>();
        oldMissText = oldTheme.transform.Find("MissCount/brokenRun").gameObject;
        oldTimeBonus = oldTheme.transform.Find("ScorePanel/TimeBonus").GetComponent<TextMesh>();
        oldScore = oldTheme.transform.Find("ScorePanel/Score").GetComponent<TextMesh>();
        hintOldButton = oldTheme.transform.Find("Hint/ZHintBTN").gameObject;
        hintOldCount = oldTheme.transform.Find("Hint/ZHintBTN/Count").GetComponent<TextMesh>();
        hintOldCountFG = oldTheme.transform.Find("Hint/ZHintBTN_FG").gameObject;
        timeBonusOldEffect = oldTheme.transform.Find("ScorePanel/TimeBonus/Effect").gameObject;

        // Each of the three number layouts has its own note button; InitNumberLine chooses which
        // one becomes noteButton.
        noteButton1 = numbersLine1.transform.Find("ZNoteBTN").GetComponent<tk2dSprite>();
        noteButton2 = numbersLine2.transform.Find("Bottom/ZNoteBTN").GetComponent<tk2dSprite>();
        noteButton3 = numbersLine3.transform.Find("ZNoteBTN").GetComponent<tk2dSprite>();

        // Needs tileOldBGParent and tileNewBGParent, which are assigned just above.
        InitTileBGSet();

        // Camera aspect is width divided by height. A 9:16 screen (0.5625) moves the new theme
        // down 23 units, while 3:4 (0.75) keeps it at the origin.
        if (cam.aspect <= 0.6)
        {
            newTheme.transform.localPosition = new Vector3(0, -23, -1);
        }
        else
        {
            newTheme.transform.localPosition = new Vector3(0, 0, -1);
        }
    }

    void InitNumberLine()
    {
        // For the old theme only, the board is re-centred in the space left between the bottom
        // line and the ad banner.
        if (BMThemeHelper.ThemeName == "00")
        {
            // Resetting to zero first means that a screen with no spare room leaves the board
            // centred, even if an earlier call had moved it.
            board.transform.localPosition = Vector3.zero;
            tk2dCamera cam2d = cam.GetComponent<tk2dCamera>();
            Vector2 nativeResolution = cam2d.InheritConfig == null ? cam2d.NativeResolution : cam2d.InheritConfig.NativeResolution;
            float screenResolutionHeight = cam2d.ScreenExtents.height;
            float bottomLineYPos = bottomLine.transform.localPosition.y * -1;
            // The banner height in screen pixels is scaled into native units by native/target
            // height. The space below the bottom line is then what remains of the screen height
            // after the bottom line's offset and the banner.
            float fixedBottomLineY = screenResolutionHeight - bottomLineYPos - AdManager.GetBannerHeightInPixel() * (nativeResolution.y / cam2d.TargetResolution.y);
            if (cam.aspect > 0.6)
            {
                // Wide screens reserve 72 units, so 172 units of space gives a board y of -(172 -
                // 72) / 2 = -50, which splits the excess evenly.
                if (fixedBottomLineY > 72)
                {
                    Vector3 boardPos = board.transform.localPosition;
                    boardPos.y = -(fixedBottomLineY - 72) / 2;
                    board.transform.localPosition = boardPos;
                }
            }
            else
            {
                // Tall screens reserve 250 units instead, because the two-row number layout needs
                // more room.
                if (fixedBottomLineY > 250)
                {
                    Vector3 boardPos = board.transform.localPosition;
                    boardPos.y = -(fixedBottomLineY - 250) / 2;
                    board.transform.localPosition = boardPos;
                }
            }
        }
        numbers = new NumberTile[9];
        if (BMThemeHelper.ThemeName != "00")
        {
            for (var i = 1; i <= 9; i++)
            {
                numbers[i - 1] = numbersLine3.transform.Find("Number" + i).GetComponent<NumberTile>();
            }
            numbersLine1.SetActive(false);
            numbersLine2.SetActive(false);
            numbersLine3.SetActive(true);
            noteButton = noteButton3;
        }
        else if (cam.aspect > 0.6)
        {
            for (var i = 1; i <= 9; i++)
            {
                numbers[i - 1] = numbersLine1.transform.Find("Number" + i).GetComponent<NumberTile>();
            }
            numbersLine1.SetActive(true);
            numbersLine2.SetActive(false);
            numbersLine3.SetActive(false);
            noteButton = noteButton1;
        }
        else
        {
            for (var i = 1; i <= 9; i++)
            {
                if (i <= 5)
                {
                    numbers[i - 1] = numbersLine2.transform.Find("Top/Number" + i).GetComponent<NumberTile>();
                }
                else
                {
                    numbers[i - 1] = numbersLine2.transform.Find("Bottom/Number" + i).GetComponent<NumberTile>();
                }
            }
            numbersLine1.SetActive(false);
            numbersLine2.SetActive(true);
            numbersLine3.SetActive(false);
            noteButton = noteButton2;
        }
    }

    /// <summary>
    /// 씬 진입시 호출됨.
    /// </summary>
    /// <param name="param">GameMode</param>
    public void OnEnterScene(object param)
    {
        touchCnt = 0;
        isTouchButton = false;
        isTouchHint = false;
        // These two calls must come first: the calls after them read the theme-bound fields and
        // numbers that they set.
        ChangeUI();
        InitNumberLine();
        // The parameter is expected to be a boxed GAME_MODE (a boxed int unboxes too); another
        // boxed type throws on the unbox.
        GAME_MODE mode = (GAME_MODE)param;
        // Computed from LiveDifficulty before a new game's state is saved. Only the NEW branch
        // uses it.
        int hintCount = GetHintCount();

        // Paired with the RemoveListener in OnLeaveScene; without that, entering the scene again
        // would register OnEscape twice.
        Messenger.AddListener("ESCAPE", OnEscape);

        inputState = INPUT_STATE.SELECT;
        ResetNote();
        UpdateHintButton();
        UpdateNoteButton();
        ChangeInputUI();

        DWATTHelper.logEvent("stage", "start", Sudoku.LiveDifficulty.ToString());
        Sudoku.IsComplete = false;

        // A new game resets the wallet to the difficulty's allowance by gaining the difference.
        // With 1 hint left and an allowance of 3, Gain adds -1 + 3 = 2, which leaves 3.
        if (mode == GAME_MODE.NEW)
        {
            Sudoku.SaveGame();
            difficultyNumber = (int)Sudoku.LiveDifficulty;
            hintKey = "hint" + difficultyNumber.ToString();
            PriveLio.Wallet.Gain(hintKey, -PriveLio.Wallet.GetItemCount(hintKey) + hintCount);
            PriveLio.Wallet.Save();

            // In Reverse mode the hint button is usable whenever a hint remains. In Normal mode it
            // is refreshed later by UpdateHintButton, which needs a selected cell.
            if (PlayerPrefs.GetString("InputMode", "Normal").Equals("Reverse") && PriveLio.Wallet.GetItemCount(hintKey) >= 1)
            {
                SetHintActive(true);
            }
            else
            {
                SetHintActive(false);
            }

            ArrangePuzzleAndMemo();
            // true allows the start tip popup on FLASH and EASY.
            ShowStartAnimation(true);

            FlurrySudoku.SendLog("Play_Level", new String[] { "LevelNum", Sudoku.LiveDifficulty.ToString() });

            ReadyToStartProcess();
        }
        else if (mode == GAME_MODE.RESUME)
        {
            // The saved game must load before LiveDifficulty is read for hintKey. A resumed game
            // keeps its wallet count.
            Sudoku.LoadSavedGame();
            difficultyNumber = (int)Sudoku.LiveDifficulty;
            hintKey = "hint" + difficultyNumber.ToString();
            FlurrySudoku.SendLog("Play_Level", new String[] { "Resume", Sudoku.LiveDifficulty.ToString() });
            ArrangePuzzleAndMemo();
            ShowStartAnimation();
            ReadyToStartProcess();
        }

        // A puzzle with no empty cells goes straight to the completion flow after 2 s, with the
        // clock stopped.
        if (IsCompleteGame())
        {
            this._nowPlaying = false;
            Invoke("OnGameComplete", 2.0f);
        }

        // Seeding lastTimerTime stops the first tick from counting intervals that passed before
        // this session. The clock text is written now instead of waiting for that tick. For
        // example, 3725 s shows as 01:02:05; TimeSpan.Hours wraps at 24, so whole days are not
        // shown.
        lastTimerTime = Sudoku.PlayTime;
        TimeSpan t = TimeSpan.FromSeconds(Sudoku.PlayTime);
        string answer = string.Format("{0:D2}:{1:D2}:{2:D2}",
            t.Hours,
            t.Minutes,
            t.Seconds);

        this.timer.text = answer;
        this.timer.Commit();
    }



    /// <summary>
    /// Returns the hint allowance by the difficulty's enum name: 3 for FLASH and EASY, 2 for NORMAL
    /// and HARD, 1 for EXPERT, and 3 for any other name.
    /// </summary>
    public int GetHintCount()
    {
        int hintCount = 0;
        if (Sudoku.LiveDifficulty.ToString().Equals("FLASH") || Sudoku.LiveDifficulty.ToString().Equals("EASY"))
        {
            hintCount = 3;
        }
        else if (Sudoku.LiveDifficulty.ToString().Equals("NORMAL") || Sudoku.LiveDifficulty.ToString().Equals("HARD"))
        {
            hintCount = 2;
        }
        else if (Sudoku.LiveDifficulty.ToString().Equals("EXPERT"))
        {
            hintCount = 1;
        }
        else
        {
            hintCount = 3;
        }
        return hintCount;
    }


    /// <summary>
    /// Rebuilds the UI that depends on the board, then restarts the one-second clock tick. Both
    /// OnEnterScene and ChangeTheme end here.
    /// </summary>
    public void ReadyToStartProcess()
    {
        // Hides the number buttons for digits already placed on the board.
        UpdateNumbers();
        UpdateScore();
        UpdateHintCount();
        UpdateMissCount(false);

        ResetInputMode();
        // Ticks once a second after a half-second delay; OnLeaveScene cancels it. A theme change
        // comes here again, so the running tick is cancelled first and never doubles.
        CancelInvoke("UpdateTimer");
        InvokeRepeating("UpdateTimer", 0.5f, 1.0f);
    }

    /// <summary>
    /// Returns input to a neutral state: SELECT state, no selected cell, no picked digit, no armed
    /// hint and no highlight. The note button and hint button are then set for the current mode.
    /// </summary>
    public void ResetInputMode()
    {
        ResetNumbers();
        String inputMode = PlayerPrefs.GetString("InputMode", "Normal");
        if (inputMode.Equals("Normal"))
        {
            // In Normal mode the note button starts disabled until a cell is selected. The new
            // theme dims it with alpha 0.5, and the old theme tints it grey.
            noteButton.collider.enabled = false;
            if (theme == newTheme)
            {
                noteButton.color = new Color(1, 1, 1, 0.5f);
            }
            else
            {
                noteButton.color = new Color(0.424f, 0.424f, 0.424f);
            }
        }
        else
        {
            noteButton.collider.enabled = true;
            noteButton.color = Color.white;
        }
        inputState = INPUT_STATE.SELECT;
        isTouchHint = false;
        hintBtnActive = false;
        ResetReverseModeInputNumber();
        inputCellNumber = 0;
        clickNumber = 0;
        DeselectTileBG();
        HighlightTileGroup(0);
        // An armed hint enlarges the button to 1.3×; this puts it back.
        hintButton.transform.localScale = Vector3.one;

        if (inputMode.Equals("Reverse") && PriveLio.Wallet.GetItemCount(hintKey) >= 1)
        {
            SetHintActive(true);
        }
        else
        {
            SetHintActive(false);
        }
    }

    /// <summary>
    /// Re-applies note highlighting for the last tapped digit after the HighlightNotes option
    /// changes. 0 is the value callers use for no selection.
    /// </summary>
    public void RefreshHighlightNotes()
    {
        if (Option.HighlightNotes)
            HighlightNoteGroup(clickNumber);
        else
            HighlightNoteGroup(0);
    }

    /// <summary>
    /// Spends one hint and saves the wallet at once. Callers check that the count is at least 1
    /// before calling.
    /// </summary>
    public void UseHint()
    {
        PriveLio.Wallet.Gain(hintKey, -1);
        PriveLio.Wallet.Save();
    }

    /// <summary>
    /// Fades all nine number buttons in over 0.3 s, whatever inputMode is.
    /// </summary>
    public void SetInputNumberButton(String inputMode)
    {
        for (int i = 0; i < numbers.Length; i++)
        {
            numbers[i].FadeIn(0.3f);
        }
    }

    /// <summary>
    /// In Reverse mode this enables the hint button without looking at the count. In Normal mode it
    /// disables the button until UpdateHintButton decides otherwise.
    /// </summary>
    public void SetHintButtonSprite()
    {
        String inputMode = PlayerPrefs.GetString("InputMode", "Normal");
        if (inputMode.Equals("Reverse"))
        {
            SetHintActive(true);
        }
        else
        {
            SetHintActive(false);
        }
    }

    /// <summary>
    /// Turning off the collider blocks taps. The new theme shows the disabled state by dimming the
    /// button, count and background to alpha 0.5, and the old theme by showing a foreground
    /// overlay.
    /// </summary>
    private void SetHintActive(bool active)
    {
        if (active)
        {
            hintButton.collider.enabled = true;
            if (theme == newTheme)
            {
                hintButton.GetComponent<tk2dSprite>().color = Color.white;
                hintNewCount.color = Color.white;
                hintNewCountBG.color = Color.white;
            }
            else
            {
                hintOldCountFG.SetActive(false);
            }
        }
        else
        {
            hintButton.collider.enabled = false;
            if (theme == newTheme)
            {
                hintButton.GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 0.5f);
                hintNewCount.color = new Color(1, 1, 1, 0.5f);
                hintNewCountBG.color = new Color(1, 1, 1, 0.5f);
            }
            else
            {
                hintOldCountFG.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Toggles the saved InputMode between Normal and Reverse after clearing the selection, the
    /// picked digit and the marks. Methods read the mode from PlayerPrefs each time, so the change
    /// takes effect at once and persists.
    /// </summary>
    public void ChangeInputMode()
    {
        ResetReverseModeInputNumber();
        inputCellNumber = 0;
        DeselectTileBG();
        HideMark();
        HighlightTileGroup(0);
        String inputMode = PlayerPrefs.GetString("InputMode", "Normal");
        if (inputMode.Equals("Normal"))
        {
            PlayerPrefs.SetString("InputMode", "Reverse");
        }
        else
        {
            // Leaving Reverse mode disarms the hint and shrinks the button back.
            hintBtnActive = false;
            hintButton.transform.localScale = Vector3.one;
            PlayerPrefs.SetString("InputMode", "Normal");
        }
        SetHintButtonSprite();
        SetInputNumberButton(PlayerPrefs.GetString("InputMode", "Normal"));
    }

    public void ShowStartAnimation(bool showTip = false)
    {
        // A string value such as "GO" takes ShowScoreEffect's non-integer branch, which gives a
        // larger, slower text.
        ShowScoreEffect(new Vector3(0, 50, -2), "GO", 2, true, true);
        // The clock stops while the start animation plays.
        _nowPlaying = false;
        // Only tiles that are showing, meaning cells already filled, flip over.
        for (int i = 0; i < tileSet.Count; i++)
        {
            if (tileSet[i].gameObject.activeSelf) tileSet[i].TurnCircle();
        }
        // The tip path does not set the playing flag itself; OnCloseTipPopup does that when the
        // popup closes, or ShowTipPopup when another popup keeps the tip from showing.
        if (showTip && (Sudoku.Difficulty.ToString().Equals("FLASH") || Sudoku.Difficulty.ToString().Equals("EASY")))
        {
            // The tip appears after 0.8 s.
            Invoke("ShowTipPopup", 0.8f);
        }
        else
        {
            // Play resumes 2.5 s later, once the start animation has finished.
            Invoke("FlagNowPlaying", 2.5f);
        }
    }

    /// <summary>
    /// If another popup is open the tip is skipped and play starts at once, so the clock is not
    /// left frozen.
    /// </summary>
    private void ShowTipPopup()
    {
        if (Scene.IsPopupOpen())
        {
            FlagNowPlaying();
            return;
        }

        Scene.ShowPopup("TipPopup", TIP_CASE.ON_START, OnCloseTipPopup);
    }

    private void FlagNowPlaying()
    {
        this._nowPlaying = true;
    }

    /// <summary>
    /// Cancels each named Invoke that would otherwise fire after the scene is left, including the
    /// repeating timer tick.
    /// </summary>
    public void OnLeaveScene()
    {
        CancelInvoke("OnGameComplete");
        CancelInvoke("ShowResult");
        CancelInvoke("ShowTipPopup");
        CancelInvoke("UpdateTimer");
        DeselectTileBG();
        Recycler.Instance.TrashAll();

        Messenger.RemoveListener("ESCAPE", OnEscape);
    }

    /// <summary>
    /// Datas the exchange.
    /// </summary>
    public void DoDataExchange()
    {
    }

    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // PlayTime advances by each frame's delta only while playing, so popups and animations
        // pause the clock.
        if (_nowPlaying)
        {
            Sudoku.PlayTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// With two presses down, touchCnt is 2. The first release leaves 1; the second clears
    /// isTouchButton and sets touchCnt to 0.
    /// </summary>
    private void TouchButtonDown()
    {
        if (!isTouchButton)
        {
            isTouchButton = true;
            touchCnt = 1;
        }
        else
        {
            touchCnt++;
        }
    }

    private void TouchButtonUp()
    {
        if (touchCnt > 1)
        {
            touchCnt--;
        }
        else
        {
            isTouchButton = false;
            touchCnt = 0;
        }
    }

    /// <summary>
    /// Dispatches by object name. "TileBG" is checked before "Tile" because every "TileBG" name
    /// also contains "Tile". A name with "Number" but no "Tile" passes the outer test and reaches
    /// neither branch.
    /// </summary>
    private void DragProcess(tk2dUIItem button)
    {
        if (button.name.Contains("Tile") || button.name.Contains("Number"))
        {
            if (button.name.Contains("TileBG"))
            {
                OnClickTileBG(button.gameObject);
            }
            else if (button.name.Contains("Tile"))
            {
                OnClickTile(button.gameObject);
            }
        }
    }

    /// <summary>
    /// Saves when the app goes to the background; nothing happens on resume.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
            Sudoku.SaveGame();
        else
        {

        }
    }

    void OnApplicationQuit()
    {
        Sudoku.SaveGame();
    }

    #region AUTO SOLVING

    /// <summary>
    /// Fills the board one empty cell at a time: it selects each empty cell and feeds its solution
    /// digit through OnClickNumber, waiting 0.6 s so that each match animation can play.
    /// </summary>
    private IEnumerator Solve()
    {
        for (int i = 0; i < Sudoku.Puzzle.Length; i++)
        {
            if (Sudoku.Puzzle[i] == 0)
            {
                selectedTileBG = tileBGSet[i];
                OnClickNumber(transform.Find("Form/PlayMenus/Numbers/Number" + Sudoku.Solution[i]).gameObject.GetComponent<tk2dUIItem>());
                yield return new WaitForSeconds(0.6f);
            }
        }
    }
    #endregion

    #region MESSENGER CALLBACK
    /// <summary>
    /// Registered under "ESCAPE" in OnEnterScene; it behaves like the back button.
    /// </summary>
    private void OnEscape()
    {
        OnClickBack();
    }

    /// <summary>
    /// Handles a tap on a placed tile. Tapping the same digit twice toggles its highlight off. In
    /// Reverse mode, tapping a digit that still has copies to place also picks it as the input
    /// digit.
    /// </summary>
    private void OnClickTile(GameObject button)
    {
        SoundSwitch(false);
        DeselectTileBG();
        HideMark();
        Tile tile = button.GetComponent<Tile>();
        // selectTileName holds the digit as a string here, so a second tap on any tile with the
        // same digit counts as the same selection.
        if (selectTileName.Equals(tile.Number.ToString()))
        {
            selectTileName = string.Empty;
            HighlightTileGroup(0);
        }
        else
        {
            selectTileName = tile.Number.ToString();
            HighlightTileGroup(tile.Number);
            UpdateHintButton();
        }
        if (inputState == INPUT_STATE.NOTE)
        {
            DeMarkNumber();
        }

        if (PlayerPrefs.GetString("InputMode", "Normal") == "Reverse")
        {
            hintBtnActive = false;
            hintButton.transform.localScale = Vector3.one;
            // A digit placed nine times cannot be picked, so the pick is cleared and only the
            // highlight is kept.
            if (!IsClearedNumber(tile.Number))
            {
                inputCellNumber = tile.Number;
                SelectInputNumber();
            }
            else
            {
                inputCellNumber = 0;
                ResetReverseModeInputNumber();
                HighlightTileGroup(tile.Number);
            }
        }
        // Recorded even when the highlight was toggled off.
        clickNumber = tile.Number;
    }

    /// <summary>
    /// Handles a tap on a cell. In Normal mode it selects or deselects the cell. In Reverse mode it
    /// spends an armed hint, shows the tip if nothing is picked, toggles a note for the picked
    /// digit, or checks the picked digit against the cell.
    /// </summary>
    private void OnClickTileBG(GameObject button)
    {
        String inputMode = PlayerPrefs.GetString("InputMode", "Normal");
        SoundSwitch(true);
        // The previous cell is always deselected first, so a second tap on the same cell (matching
        // selectTileName) leaves nothing selected.
        DeselectTileBG();
        HighlightTileGroup(0);

        if (inputMode.Equals("Normal"))
        {
            if (selectTileName.Equals(button.name))
            {
                selectTileName = string.Empty;
            }
            else
            {
                selectTileName = button.name;
                TileBG tileBG = button.GetComponent<TileBG>();
                // The hint mark stays visible only when the same cell is tapped again.
                if (tileBG != selectedTileBG)
                {
                    HideMark();
                }
                selectedTileBG = tileBG;
                selectedTileBG.HighlightSelection();
                // Highlights every placed tile in the cell's row and column.
                HighlightLine(selectedTileBG);
            }

            UpdateHintButton();
            UpdateNoteButton();
            ChangeInputUI();
        }
        else
        {
            if (inputCellNumber == 0)
            {
                if (hintBtnActive)
                {
                    // An armed hint with none left is simply disarmed.
                    if (PriveLio.Wallet.GetItemCount(hintKey) <= 0)
                    {
                        hintBtnActive = false;
                        hintButton.transform.localScale = Vector3.one;
                    }
                    else
                    {
                        Sound.Play("18-hintAlarm", 0.5f, 1f, false);
                        isTouchHint = true;
                        UseHint();
                        // Spending the last hint disables the button straight away.
                        if (PriveLio.Wallet.GetItemCount(hintKey) <= 0)
                        {
                            hintButton.transform.localScale = Vector3.one;
                            SetHintActive(false);
                        }

                        TileBG tileBG = button.GetComponent<TileBG>();
                        selectedTileBG = tileBG;
                        int tileIndex = selectedTileBG.Index;
                        // The solution is written into Puzzle before GetPoint runs, so the
                        // completed-line bonus counts this cell.
                        if (Sudoku.Puzzle[tileIndex] == 0)
                        {
                            Sudoku.Puzzle[tileIndex] = Sudoku.Solution[tileIndex];
                            int gainPoint = GetPoint(selectedTileBG.Index, Sudoku.Solution[tileIndex]);
                            GainScore(gainPoint);

                            // Finds the number button whose sprite child is named after the
                            // solution digit, and flies that button to the cell.
                            for (int j = 0; j < numbers.Length; j++)
                            {
                                string name = numbers[j].transform.GetChild(0).name;
                                if (name.Equals(Sudoku.Solution[tileIndex].ToString()))
                                {
                                    ShowTileMatchAnimation(numbers[j].transform.GetChild(0).gameObject, selectedTileBG, true, gainPoint);
                                }
                            }
                        }
                        UpdateHintCount();
                        UpdateHintButton();
                    }
                }
                else
                {
                    // TIP
                    if (Scene.IsPopupOpen()) return;
                    Scene.ShowPopup("TipPopup");
                    return;
                }
            }
            else if (inputState == INPUT_STATE.NOTE)
            {
                // Toggles the picked digit as a note in the tapped cell, then stores the cell's
                // note string in Sudoku.Memos so that it survives save and reload.
                TileBG tBG = tileBGSet[button.GetComponent<TileBG>().Index];
                if (tBG.HasNote(inputCellNumber))
                {
                    tBG.RemoveMemo(inputCellNumber);
                }
                else
                {
                    tBG.AddMemo(inputCellNumber);
                }
                Sudoku.Memos[tBG.Index] = tBG.MemoToString();
                // Keeps the picked digit highlighted after the note changes.
                HighlightTileGroup(inputCellNumber);
            }
            else
            {
                TileBG tileBG = button.GetComponent<TileBG>();
                selectedTileBG = tileBG;
                CheckNumber(inputCellNumber);
            }
        }
    }

    private void OnClickCheat()
    {

    }

    /// <summary>
    /// Checks digit tileNumber (1..9) against the selected cell, which must be set first. The digit
    /// maps to numbers[tileNumber - 1], whose first child is the sprite that flies. An empty cell
    /// gains the digit and a score when it is right, or a miss and a time-bonus drop when it is
    /// wrong. A filled cell only changes the highlight.
    /// </summary>
    private void CheckNumber(int tileNumber)
    {
        GameObject numberButton = numbers[tileNumber - 1].transform.GetChild(0).gameObject;

        int tileIndex = selectedTileBG.Index;
        if (Sudoku.Puzzle[tileIndex] == 0)
        {
            if (Sudoku.Solution[tileIndex] == tileNumber)
            {
                Sudoku.Puzzle[tileIndex] = Sudoku.Solution[tileIndex];
                int gainPoint = GetPoint(selectedTileBG.Index, tileNumber);

                GainScore(gainPoint);
                ShowTileMatchAnimation(numberButton, selectedTileBG, true, gainPoint);
            }
            else
            {
                IncreaseMissCount();
                DecreaseTimeBonus();

                ShowTileMatchAnimation(numberButton, selectedTileBG, false);
            }
        }
        HighlightTileGroup(tileNumber);
    }

    /// <summary>
    /// Resets every button, then raises the picked one by moving it to z = -10 and scaling it 1.3×,
    /// the same look that ResetNumbers keeps for the pick.
    /// </summary>
    private void SelectInputNumber()
    {
        ResetReverseModeInputNumber();

        if (inputCellNumber > 0)
        {
            selectTileName = inputCellNumber.ToString();
            GameObject button = numbers[inputCellNumber - 1].gameObject;

            Vector3 newPosition = button.transform.localPosition;
            newPosition.z = -10;
            button.transform.localPosition = newPosition;
            button.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
            HighlightTileGroup(inputCellNumber);
        }
        else
        {
            selectTileName = string.Empty;
            HighlightTileGroup(0);
        }
    }

    /// <summary>
    /// Arming the hint clears any picked digit, so that the next tap on a cell spends the hint and
    /// does not check a digit.
    /// </summary>
    private void SelectHintButton()
    {
        selectTileName = string.Empty;
        HighlightTileGroup(0);
        inputCellNumber = 0;
        ResetReverseModeInputNumber();
        if (hintBtnActive)
        {
            hintButton.transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
        }
        else
        {
            hintButton.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Restores each button's original z and unit scale while keeping its x and y. This undoes the
    /// raised look of a pick.
    /// </summary>
    private void ResetReverseModeInputNumber()
    {
        for (int i = 0; i < numbers.Length; i++)
        {
            Vector3 newPosition = numbers[i].transform.localPosition;
            newPosition.z = numbers[i].orgPosition.z;
            numbers[i].FadeIn(0.3f);
            numbers[i].transform.localPosition = newPosition;
            numbers[i].transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// The button's object name is parsed as the digit, so number button objects must be named
    /// "1".."9"; int.Parse throws on any other name. In Reverse mode, tapping the picked digit
    /// again clears the pick.
    /// </summary>
    private void OnClickNumber(tk2dUIItem button)
    {
        Sound.Play("05-block");
        int tileNumber = int.Parse(button.name);
        clickNumber = tileNumber;
        String inputMode = PlayerPrefs.GetString("InputMode", "Normal");
        if (inputMode.Equals("Normal"))
        {
            inputCellNumber = 0;
        }
        else
        {
            if (inputCellNumber == tileNumber)
            {
                inputCellNumber = 0;
            }
            else
            {
                inputCellNumber = tileNumber;
            }
        }
        if (inputMode.Equals("Reverse"))
        {
            hintBtnActive = false;
            hintButton.transform.localScale = Vector3.one;

            SelectInputNumber();
        }
        else
        {
            // In Normal mode, SELECT state checks the digit against the selected empty cell, and
            // NOTE state toggles it as a note in that cell. With no cell selected, both only
            // highlight the digit.
            button.transform.localScale = Vector3.one;
            HideMark();
            switch (inputState)
            {
                case INPUT_STATE.SELECT:
                    if (selectedTileBG == null)
                    {
                        DeselectTileBG();
                        HighlightTileGroup(tileNumber);
                        return;
                    }

                    int tileIndex = selectedTileBG.Index;
                    if (Sudoku.Puzzle[tileIndex] == 0)
                    {
                        if (Sudoku.Solution[tileIndex] == tileNumber)
                        {
                            Sudoku.Puzzle[tileIndex] = Sudoku.Solution[tileIndex];
                            int gainPoint = GetPoint(selectedTileBG.Index, tileNumber);

                            GainScore(gainPoint);
                            ShowTileMatchAnimation(button.gameObject, selectedTileBG, true, gainPoint);
                        }
                        else
                        {
                            IncreaseMissCount();
                            DecreaseTimeBonus();
                            ShowTileMatchAnimation(button.gameObject, selectedTileBG, false);
                        }
                    }
                    break;
                case INPUT_STATE.NOTE:
                    if (selectedTileBG == null)
                    {
                        DeselectTileBG();
                        HighlightTileGroup(tileNumber);
                    }
                    else
                    {
                        TileBG tBG = tileBGSet[selectedTileBG.Index];
                        if (tBG.HasNote(tileNumber))
                        {
                            tBG.RemoveMemo(tileNumber);
                        }
                        else
                        {
                            tBG.AddMemo(tileNumber);
                        }
                        Sudoku.Memos[tBG.Index] = tBG.MemoToString();
                    }
                    ChangeInputUI();
                    break;
            }
        }
    }

    /// <summary>
    /// Saves before changing scenes so that the game can be resumed.
    /// </summary>
    public void OnClickBack()
    {
        Sound.Play("01-menu");
        Sudoku.SaveGame();
        Scene.ChangeTo("IntroScene");
    }

    /// <summary>
    /// Stops the clock while the settings popup is open; its close callback starts it again.
    /// </summary>
    private void OnClickMenu()
    {
        _nowPlaying = false;
        Sound.Play("15-pause");
        Scene.ShowPopup("SettingPopup", "PuzzlePlayScene", delegate (object close) { _nowPlaying = true; });
    }

    /// <summary>
    /// Switches to the theme saved in PlayerPrefs and rebuilds the board from Sudoku's state
    /// without changing the game. ResetNote clears the notes on the newly bound cells before
    /// ArrangePuzzleAndMemo loads them again.
    /// </summary>
    private void ChangeTheme()
    {
        BMThemeHelper.ThemeName = PlayerPrefs.GetString("themeName", "01");
        ChangeUI();
        InitNumberLine();
        ResetNote();
        UpdateHintButton();
        UpdateNoteButton();

        ArrangePuzzleAndMemo();
        ReadyToStartProcess();
    }

    /// <summary>
    /// In Reverse mode a tap toggles the armed state. In Normal mode it needs a selected empty cell
    /// and no hint already showing. It then spends a hint and marks the number button that holds
    /// the cell's solution digit, without filling the cell.
    /// </summary>
    private void OnClickHint(tk2dUIItem button)
    {
        Sound.Play("13-hint");
        // With no hints left the button is disabled and nothing else happens.
        if (PriveLio.Wallet.GetItemCount(hintKey) <= 0)
        {
            hintButton.transform.localScale = Vector3.one;
            SetHintActive(false);
        }
        else
        {
            if (PlayerPrefs.GetString("InputMode", "Normal").Equals("Reverse"))
            {
                if (hintBtnActive)
                {
                    hintBtnActive = false;
                }
                else
                {
                    hintBtnActive = true;
                }

                SelectHintButton();
            }
            else
            {
                if (selectedTileBG == null) return;

                int tileIndex = selectedTileBG.Index;
                if (Sudoku.Puzzle[tileIndex] != 0) return;
                if (isTouchHint) return;
                isTouchHint = true;
                UseHint();
                // For example, with 2 hints this spends one and leaves 1, so the button stays
                // enabled; spending the last one disables it.
                if (PriveLio.Wallet.GetItemCount(hintKey) <= 0)
                {
                    hintButton.transform.localScale = Vector3.one;
                    SetHintActive(false);
                }

                int tileNumber = Sudoku.Solution[tileIndex];
                GameObject numberButton = numbers[tileNumber - 1].gameObject;
                markedNumberTile = numberButton.GetComponent<NumberTile>();
                UpdateHintCount();
                UpdateHintButton();

                // The button spins for 1 s, and ShowMark is invoked at 1.01 s so that the mark
                // appears just after the spin ends.
                markedNumberTile.gameObject.Round(1, 1f, true);
                markedNumberTile.Invoke("ShowMark", 1.01f);
                Sound.Play("18-hintAlarm", 0.5f, 1f, false);
            }
        }
    }

    /// <summary>
    /// Toggles between placing digits and taking notes. Entering NOTE swaps the number sprites to
    /// their note versions, and leaving rebuilds them through ResetNumbers, which also restores the
    /// note button sprite.
    /// </summary>
    private void OnClickNote(tk2dUIItem button)
    {
        Sound.Play("09-memoBtn");
        switch (inputState)
        {
            case INPUT_STATE.SELECT:
                this.inputState = INPUT_STATE.NOTE;
                ChangeNoteButton();
                break;
            case INPUT_STATE.NOTE:
                this.inputState = INPUT_STATE.SELECT;
                ResetNumbers();
                break;
        }

        // In Reverse mode the button states are left unchanged.
        if (PlayerPrefs.GetString("InputMode", "Normal").Equals("Normal"))
        {
            UpdateHintButton();
            UpdateNoteButton();
            ChangeInputUI();
        }
        else
        {
        }
    }

    /// <summary>
    /// Ends the hint lock so that the hint button can be enabled again.
    /// </summary>
    private void FinishHintAnimation()
    {
        isTouchHint = false;
        UpdateHintButton();
    }

    #endregion

    #region PRIVATE LOGIC CALLBACK
    /// <summary>
    /// Builds the index-to-cell and index-to-tile dictionaries for both themes. Each index comes
    /// from the first two characters of the child's name, so "07..." becomes 7. Children without a
    /// TileBG are skipped. Two cells with the same index make Add throw. Each cell's "Tile" child
    /// receives the same index.
    /// </summary>
    private void InitTileBGSet()
    {
        for (int i = 0; i < tileOldBGParent.transform.childCount; i++)
        {
            TileBG tileBG = tileOldBGParent.transform.GetChild(i).gameObject.GetComponent<TileBG>();
            if (tileBG != null)
            {
                tileBG.Index = int.Parse(tileBG.gameObject.name.Substring(0, 2));
                tileOldBGSet.Add(tileBG.Index, tileBG);

                Tile tile = tileBG.transform.Find("Tile").gameObject.GetComponent<Tile>();
                if (tile != null)
                {
                    tile.Index = tileBG.Index;
                    tileOldSet.Add(tileBG.Index, tile);
                }
            }
        }

        for (int i = 0; i < tileNewBGParent.transform.childCount; i++)
        {
            TileBG tileBG = tileNewBGParent.transform.GetChild(i).gameObject.GetComponent<TileBG>();
            if (tileBG != null)
            {
                tileBG.Index = int.Parse(tileBG.gameObject.name.Substring(0, 2));
                tileNewBGSet.Add(tileBG.Index, tileBG);

                Tile tile = tileBG.transform.Find("Tile").gameObject.GetComponent<Tile>();
                if (tile != null)
                {
                    tile.Index = tileBG.Index;
                    tileNewSet.Add(tileBG.Index, tile);
                }
            }
        }
    }

    /// <summary>
    /// Swaps every theme-bound reference together, so the rest of the class works on whichever
    /// theme is active. Both branches must assign the same set of fields; otherwise one theme would
    /// keep using the other theme's objects. The score text is not swapped here, because
    /// UpdateScore chooses it by theme.
    /// </summary>
    private void ChangeUI()
    {
        if (BMThemeHelper.ThemeName != "00")
        {
            theme = newTheme;
            newTheme.SetActive(true);
            oldTheme.SetActive(false);
            tileBGSet = tileNewBGSet;
            tileSet = tileNewSet;
            timer = newTimer;
            miss = newMiss;
            missText = newMissText;
            timeBonus = newTimeBonus;
            hintButton = hintNewButton;
            hintCount = hintNewCount;
            timeBonusEffect = timeBonusNewEffect;
        }
        else
        {
            theme = oldTheme;
            newTheme.SetActive(false);
            oldTheme.SetActive(true);
            tileBGSet = tileOldBGSet;
            tileSet = tileOldSet;
            timer = oldTimer;
            miss = oldMiss;
            missText = oldMissText;
            timeBonus = oldTimeBonus;
            hintButton = hintOldButton;
            hintCount = hintOldCount;
            timeBonusEffect = timeBonusOldEffect;

        }
    }

    /// <summary>
    /// Clears the notes and note colouring on every cell of the active theme.
    /// </summary>
    private void ResetNote()
    {
        for (int i = 0; i < tileBGSet.Count; i++)
        {
            tileBGSet[i].StringToMemo(string.Empty);
            tileBGSet[i].SetNoteColor(false);
        }
    }

    /// <summary>
    /// Shows number buttons only for digits that still have copies to place, resets them, keeps the
    /// Reverse-mode pick raised, and restores the normal note button sprite.
    /// </summary>
    private void ResetNumbers()
    {
        this.HideMark();
        for (int i = 0; i < numbers.Length; i++)
        {
            if (this.IsClearedNumber(numbers[i].Number))
            {
                numbers[i].gameObject.SetActive(false);
            }
            else
            {
                numbers[i].gameObject.SetActive(true);
                numbers[i].Reset();

                if (inputCellNumber == numbers[i].Number)
                {
                    Vector3 newPosition = numbers[i].transform.localPosition;
                    newPosition.z = -10;
                    numbers[i].transform.localPosition = newPosition;
                    numbers[i].transform.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                }
            }
        }
        noteButton.SetSprite("btn_memo_01");
    }

    /// <summary>
    /// Hides the buttons for digits placed nine times and drops the pick if it was one of them. It
    /// is also called by Invoke after a correct placement, which ignores the return value.
    /// </summary>
    private bool UpdateNumbers()
    {
        bool isNumberWouldHide = false;
        for (int i = 0; i < this.numbers.Length; i++)
        {
            if (this.IsClearedNumber(numbers[i].Number))
            {
                if (numbers[i].Number == this.inputCellNumber)
                {
                    inputCellNumber = 0;
                }
                numbers[i].gameObject.SetActive(false);
                isNumberWouldHide = true;
            }
        }
        return isNumberWouldHide;
    }

    /// <summary>
    /// Reports whether any digit is fully placed; OnCorrectTileMatch uses this to choose its delay.
    /// </summary>
    private bool CheckIsNumberWouldHide()
    {
        bool isNumberWouldHide = false;
        for (int i = 0; i < this.numbers.Length; i++)
        {
            if (this.IsClearedNumber(numbers[i].Number))
            {
                isNumberWouldHide = true;
            }
        }
        return isNumberWouldHide;
    }

    /// <summary>
    /// Draws the board from Sudoku. A cell with 0 in Puzzle hides its tile and loads its saved
    /// notes; any other cell shows its tile with that digit.
    /// </summary>
    private void ArrangePuzzleAndMemo()
    {
        for (int i = 0; i < Sudoku.PuzzleSize; i++)
        {
            TileBG tileBG = tileBGSet[i];
            tileBG.Reset();
            if (Sudoku.Puzzle[i] == 0)
            {
                tileSet[tileBG.Index].gameObject.SetActive(false);
                tileBG.StringToMemo(Sudoku.Memos[i]);
            }
            else
            {
                tileSet[tileBG.Index].gameObject.SetActive(true);
                tileSet[tileBG.Index].Reset(Sudoku.Puzzle[i]);
            }
        }
    }

    /// <summary>
    /// "#,##0" adds group separators, so 12345 shows as "12,345". The new theme shows the
    /// multiplier with "X" on two text meshes, and the old theme with "x" on one.
    /// </summary>
    private void UpdateScore()
    {
        if (theme == newTheme)
        {
            newScore.text = Sudoku.Score.ToString("#,##0");
            // tk2dTextMesh needs Commit before a text change shows.
            newScore.Commit();
            timeBonus.text = string.Format("X{0}", Sudoku.TimeBonus);
            newTimeBonus2.text = string.Format("X{0}", Sudoku.TimeBonus);
        }
        else
        {
            oldScore.text = Sudoku.Score.ToString("#,##0");
            timeBonus.text = string.Format("x{0}", Sudoku.TimeBonus);
        }
    }

    /// <summary>
    /// Safe to call with nothing selected.
    /// </summary>
    private void DeselectTileBG()
    {
        if (selectedTileBG != null)
        {
            selectedTileBG.DeactiveSelection();
            selectedTileBG = null;
        }
    }

    private void DeMarkNumber()
    {
        for (int i = 0; i < 9; i++)
        {
            numbers[i].DeMarkHighlight();
        }
    }

    private void HideMark()
    {
        for (int i = 0; i < 9; i++)
        {
            numbers[i].MarkHint(false);
        }
    }

    /// <summary>
    /// Highlights every placed tile whose digit equals selectedNumber and unhighlights the rest.
    /// Hidden, empty cells are skipped. Callers pass 0 to clear the highlight.
    /// </summary>
    private void HighlightTileGroup(int selectedNumber)
    {
        for (int i = 0; i < tileSet.Count; i++)
        {
            Tile tile = tileSet[i];
            if (!tile.gameObject.activeSelf)
            {
                continue;
            }

            if (tile.Number == selectedNumber)
            {
                tile.HighlightGroup();
            }
            else
            {
                tile.DeactiveHighlight();
            }
        }

        if (Option.HighlightNotes)
            HighlightNoteGroup(selectedNumber);
    }

    /// <summary>
    /// Colours the notes of every cell that holds selectedNumber as a note.
    /// </summary>
    private void HighlightNoteGroup(int selectedNumber)
    {
        for (int i = 0; i < tileBGSet.Count; i++)
        {
            TileBG tileBG = tileBGSet[i];
            if (tileBG.HasNote(selectedNumber))
            {
                tileBG.SetNoteColor(true);
            }
            else
            {
                tileBG.SetNoteColor(false);
            }
        }
    }

    /// <summary>
    /// Highlights the placed tiles that share the cell's row or column; other tiles lose their
    /// highlight.
    /// </summary>
    private void HighlightLine(TileBG tileBG)
    {
        if (tileBG == null) return;
        for (int i = 0; i < tileSet.Count; i++)
        {
            Tile tile = tileSet[i];
            if (!tile.gameObject.activeSelf)
            {
                continue;
            }

            if (tile.RowIndex == tileBG.RowIndex || tile.ColIndex == tileBG.ColIndex)
            {
                tile.HighlightLine();
            }
            else
            {
                tile.DeactiveHighlight();
            }
        }
    }

    /// <summary>
    /// Score for placing tileNumber at tileIndex. Callers write the digit into Puzzle first, so a
    /// line it completes counts. For example, digit 7 with TimeBonus 3 that completes a row and a
    /// box scores 7 × 3 + 2 × 255 = 531.
    /// </summary>
    private int GetPoint(int tileIndex, int tileNumber)
    {
        TileFamily family = new TileFamily(tileIndex);
        List<int> completeTiles = family.GetCompleteTiles(Sudoku.Puzzle);
        // A tile shared by two finished families is listed once, so each row, column and box whose
        // nine tiles are all listed is counted instead.
        int completedFamilyCount = new[] { family.row, family.col, family.cube }.Count(group => group.All(completeTiles.Contains));
        int completeBonus = completedFamilyCount * 255;

        return (tileNumber * Sudoku.TimeBonus) + completeBonus;
    }

    /// <summary>
    /// The score is clamped at 0 after a negative increment.
    /// </summary>
    private void GainScore(int increment)
    {
        Sudoku.Score += increment;
        Sudoku.Score = Mathf.Max(Sudoku.Score, 0);
        UpdateScore();
    }

    /// <summary>
    /// Spawns a floating text under the current theme. An integer shows as "+N", rising 1.4 and
    /// fading over 0.5 s. Any other value is shown as is, with both figures scaled by 1.3, and the
    /// last Animate argument is true when the text contains a line break. islocal chooses whether
    /// displayPos is local to the theme or in world space.
    /// </summary>
    private void ShowScoreEffect(Vector3 displayPos, object point, float interval = 0.0f, bool fade = false, bool islocal = false)
    {
        GameObject effectObj = Instantiate(scoreEffect, displayPos, Quaternion.identity) as GameObject;
        effectObj.transform.parent = theme.transform;
        float yAmount = 1.4f;
        float fadeTime = 0.5f;
        effectObj.SetActive(true);
        // Only the position set next uses z = -7; Instantiate already used the original z.
        displayPos.z = -7;
        if (!islocal)
            effectObj.transform.position = displayPos;
        else
            effectObj.transform.localPosition = displayPos;

        effectObj.transform.localScale = Vector3.one;
        TextMesh tm = effectObj.GetComponent<TextMesh>();

        Color color = tm.color;
        color.a = 1;
        tm.color = color;

        if (point.GetType() == typeof(int))
        {
            tm.text = string.Format("+{0}", point);
            effectObj.GetComponent<TextEffect>().Animate(interval, yAmount, fadeTime, fade, false);
        }
        else
        {
            tm.text = string.Format("{0}", point);

            yAmount *= 1.3f;
            fadeTime *= 1.3f;
            effectObj.GetComponent<TextEffect>().Animate(interval, yAmount, fadeTime, fade, point.ToString().Contains("\n"));
        }
    }

    /// <summary>
    /// Flies the tapped number button (the sprite's parent) onto the cell, 5 units closer in z,
    /// then pauses, tilts it, and sends it back. A right digit snaps back instantly and triggers
    /// the line-complete wobble. A wrong digit glides back and then untilts.
    /// </summary>
    private void ShowTileMatchAnimation(GameObject numberButton, TileBG tileBG, bool isCorrectNumber, int gainPoint = 0)
    {
        Vector3 tilePos = tileBG.transform.position;
        tilePos.z -= 5;
        float numberTileRotationZ = numberButton.transform.parent.localEulerAngles.z;
#region TILEMATCH TWEEN
        Tile sameIndexTile = null;
        NumberTile numberTile = numberButton.transform.parent.GetComponent<NumberTile>();
        Sequence numberScaleSeq = new Sequence();
        if (isCorrectNumber)
        {
            // The tile receives its digit before the tween plays, and ActiveLater is called on it
            // first.
            sameIndexTile = this.tileSet[tileBG.Index];
            sameIndexTile.ActiveLater();
            sameIndexTile.Reset(int.Parse(numberButton.name));
        }
        numberScaleSeq.Append(HOTween.To(numberButton.transform.parent, 0.30f, "position", tilePos));
        numberScaleSeq.AppendInterval(0.10f);
        numberScaleSeq.Append(HOTween.To(numberButton.transform.parent, 0.10f, "rotation", Vector3.back * 40.0f));
        // The straightening step is added only when the button's starting angle is below 100
        // degrees.
        if (numberTileRotationZ < 100.0f)
        {
            numberScaleSeq.Append(HOTween.To(numberButton.transform.parent, 0.1f, "rotation", Vector3.zero));
        }
        Vector3 tilePosition = numberTile.orgPosition;
        // While a digit is picked, or in Reverse mode, the button returns at z = -10 so that it
        // keeps its raised look.
        if (inputCellNumber > 0 || PlayerPrefs.GetString("InputMode", "Normal").Equals("Reverse"))
        {
            tilePosition.z = -10;                    
        }
        if (isCorrectNumber)
        {
            numberScaleSeq.Append(HOTween.To(numberButton.transform.parent, 0.1f, "localEulerAngles", numberTile.orgAngle));
            numberScaleSeq.Append(HOTween.To(numberButton.transform.parent, 0.0f, "localPosition", tilePosition));
            numberScaleSeq.AppendInterval(0.10f);
            // Called as the sequence is built, so its sound, score popup, highlight and completion
            // check run on their own timers, not at the end of the tween.
            this.OnCorrectTileMatch(sameIndexTile, numberButton, tileBG, gainPoint);
            List<int> completeTiles = new TileFamily(tileBG.Index).GetCompleteTiles(Sudoku.Puzzle);

            // Adds the wobble for every tile in a row, column or box that this placement
            // completed.
            numberScaleSeq = InsertCompleteTileTweens(numberScaleSeq, completeTiles);
        }
        else
        {
            numberScaleSeq.Append(HOTween.To(numberButton.transform.parent, 0.1f, "localPosition", tilePosition));
            numberScaleSeq.AppendInterval(0.10f);
            numberScaleSeq.Append(HOTween.To(numberButton.transform.parent, 0.1f, "localEulerAngles", numberTile.orgAngle));
            this.OnWrongTileMatch(numberButton);
        }
        numberScaleSeq.Play();

#endregion
    }

    /// <summary>
    /// Side effects of a right digit: the sound after 0.5 s, a score popup, an optional auto-select
    /// of the new tile, optional removal of that digit from notes in its row, column and box,
    /// clearing the cell's own notes, the completion check, and the number-button refresh.
    /// </summary>
    private void OnCorrectTileMatch(Tile tile, GameObject numberButton, TileBG tileBG, int gainPoint)
    {
        Invoke("SoundRight", 0.5f);
        numberButton.GetComponent<tk2dUIItem>().enabled = true;
        ShowScoreEffect(tileBG.gameObject.transform.position, gainPoint, 0.5f);
        if (Option.AutoSelectBlock)
        {
            OnClickTile(tile.gameObject);
        }
        else
        {
            HighlightTileGroup(0);
        }

        if (Option.AutoRemoveNotes)
        {
            AutoDeleteNoteNumber(tile);
        }

        tileBG.RemoveNote();

        // Completing the board stops the clock, logs the play time, and starts the result flow
        // after 2 s.
        if (IsCompleteGame())
        {
            this._nowPlaying = false;
            Invoke("OnGameComplete", 2.0f);
            FlurrySudoku.SendPlayTime(Sudoku.Difficulty, Sudoku.PlayTime);
        }

        // If any digit is already fully placed, the refresh runs after 0.6 s instead of 1.1 s.
        Invoke("UpdateNumbers", CheckIsNumberWouldHide() ? 0.60f : 1.1f);

    }

    private void OnWrongTileMatch(GameObject numberButton)
    {
        SoundWrong();
        numberButton.GetComponent<tk2dUIItem>().enabled = true;
    }

    /// <summary>
    /// Counts a miss, shows the wrong-entry effect, and shakes the multiplier text. Once there are
    /// more than 3 misses, the broken-run text shakes as well.
    /// </summary>
    private void IncreaseMissCount()
    {
        Sudoku.MissCount++;

        Vector3 displayPos = new Vector3(0, 150, -20);
        GameObject effectObj = Instantiate(wrongEffect, displayPos, Quaternion.identity) as GameObject;
        effectObj.transform.parent = theme.transform;
        effectObj.transform.localPosition = displayPos;
        effectObj.transform.localScale = Vector3.one;
        effectObj.GetComponent<TextEffect>().Animate(0, 1, 1, false, true);                
        timeBonus.gameObject.transform.localScale = Vector3.one;
        HOTween.Shake(timeBonus.gameObject.transform, 2, "localScale", Vector3.one * 1.2f, 0.1f, 0.12f);

        if (Sudoku.MissCount > 3)
        {
            // Completing any running tween and resetting the scale stops repeated shakes from
            // drifting from the base size.
            HOTween.Complete(missText.transform);
            missText.transform.localScale = Vector3.one;
            HOTween.Shake(missText.transform, 2, "localScale", Vector3.one * 1.1f, 0.1f, 0.12f);
        }
        UpdateMissCount(true);
    }

    /// <summary>
    /// Above 3 misses the icons hide and the broken-run text shows. The new theme shows icon i when
    /// MissCount &gt; i, so 2 misses show icons 0 and 1. The old theme always shows three icons,
    /// with one "on" per miss, and the newest pops in from 2×.
    /// </summary>
    private void UpdateMissCount(bool isEffect)
    {
        if (Sudoku.MissCount > 3)
        {
            miss[0].gameObject.SetActive(false);
            miss[1].gameObject.SetActive(false);
            miss[2].gameObject.SetActive(false);
            missText.SetActive(true);
        }
        else if (theme == newTheme)
        {
            for (int i = 0; i < 3; i++)
            {
                miss[i].gameObject.SetActive(Sudoku.MissCount > i);
                miss[i].transform.Find("Miss").gameObject.SetActive(false);
            }
            missText.SetActive(false);

            if (isEffect)
            {
                // isEffect is passed only after a miss is counted, so MissCount is at least 1 and
                // picks the newest icon.
                tk2dSprite effectMiss = miss[Sudoku.MissCount - 1].transform.Find("Miss").GetComponent<tk2dSprite>();
                effectMiss.transform.localScale = new Vector3(0.5f, 0.5f, 1);
                effectMiss.color = new Color(1, 1, 1, 0.0f);
                effectMiss.gameObject.SetActive(true);
                // The pop overlay grows to 1.5× and fades in over 0.8 s, fades out from 1.0 s, and
                // hides when the sequence completes.
                Sequence beginFadeSeq = new Sequence(new SequenceParms().OnComplete(delegate
                {
                    effectMiss.gameObject.SetActive(false);
                }));
                beginFadeSeq.Append(HOTween.To(effectMiss.transform, 0.8f, "localScale", Vector3.one * 1.5f));
                beginFadeSeq.Insert(0.0f, HOTween.To(effectMiss, 0.8f, "color", new Color(1, 1, 1, 1.0f)));
                beginFadeSeq.Insert(1.0f, HOTween.To(effectMiss, 0.3f, "color", new Color(1, 1, 1, 0.0f)));
                beginFadeSeq.Play();
            }

        }
        else
        {
            miss[0].gameObject.SetActive(true);
            miss[1].gameObject.SetActive(true);
            miss[2].gameObject.SetActive(true);
            missText.SetActive(false);
            if (Sudoku.MissCount == 3)
            {
                miss[0].SetSprite("icon_broken_on");
                miss[1].SetSprite("icon_broken_on");
                miss[2].SetSprite("icon_broken_on");
                HOTween.From(miss[2].transform, 0.5f,
                    new TweenParms().Prop("localScale", Vector3.one * 2, false));
            }
            else if (Sudoku.MissCount == 2)
            {
                miss[0].SetSprite("icon_broken_on");
                miss[1].SetSprite("icon_broken_on");
                miss[2].SetSprite("icon_broken_off");
                HOTween.From(miss[1].transform, 0.5f,
                    new TweenParms().Prop("localScale", Vector3.one * 2, false));
            }
            else if (Sudoku.MissCount == 1)
            {
                miss[0].SetSprite("icon_broken_on");
                miss[1].SetSprite("icon_broken_off");
                miss[2].SetSprite("icon_broken_off");
                HOTween.From(miss[0].transform, 0.5f,
                    new TweenParms().Prop("localScale", Vector3.one * 2, false));
            }
            else
            {
                miss[0].SetSprite("icon_broken_off");
                miss[1].SetSprite("icon_broken_off");
                miss[2].SetSprite("icon_broken_off");
            }
        }
    }

    /// <summary>
    /// Nothing happens once the multiplier is 1 or less; otherwise it steps down, flashes, and
    /// updates the score panel.
    /// </summary>
    private void DecreaseTimeBonus()
    {
        if (Sudoku.TimeBonus <= 1)
        {
            return;
        }
        Sudoku.DecreaseTimeBonus();
        ShowTimeBonusEffect(Sudoku.TimeBonus);
        UpdateScore();
    }


    /// <summary>
    /// Shows the new multiplier, which grows to 3× over 1 s while it fades out.
    /// </summary>
    private void ShowTimeBonusEffect(int point)
    {
        this.timeBonusEffect.SetActive(true);
        timeBonusEffect.transform.localScale = Vector3.one;
        tk2dTextMesh tm = timeBonusEffect.GetComponent<tk2dTextMesh>();
        Color color = tm.color;
        color.a = 1;
        tm.color = color;
        tm.text = string.Format("{0}", point);
        tm.Commit();

        HOTween.To(timeBonusEffect.transform, 1, "localScale", Vector3.one * 3);

        KHUtil.Fade(timeBonusEffect.GetComponent<tk2dTextMesh>(), false, 1.0f, true);
    }

    /// <summary>
    /// Inserts tweens at fixed times from the start of the sequence, so they overlap the earlier
    /// steps. At 1.0 s each completed tile grows to 1.1× and spins, and at 1.7 s it shrinks back.
    /// The line sound is timed to the same 1.0 s. Indices missing from tileSet are skipped.
    /// </summary>
    private Sequence InsertCompleteTileTweens(Sequence seq, List<int> completeTiles)
    {
        if (completeTiles != null && completeTiles.Count > 0)
        {
            Invoke("SoundNotify", 1.0f);
            foreach (int otherTileIndex in completeTiles)
            {
                if (tileSet.ContainsKey(otherTileIndex))
                {
                    Tile otherTile = tileSet[otherTileIndex];
                    Vector3 orgScale = otherTile._orgScale;
                    Transform tr = otherTile.transform;
                    seq.Insert(1.0f, HOTween.To(tr, 0.2f, "localScale", orgScale * 1.1f));
                    seq.Insert(1.0f, otherTile.gameObject.Round(1, 0.6f, true));
                    seq.Insert(1.7f, HOTween.To(tr, 0.2f, "localScale", orgScale));
                }
            }
        }
        return seq;

    }

    /// <summary>
    /// A digit counts as cleared once it appears SectionSize times in Puzzle, for example 9 on a
    /// 9×9 board.
    /// </summary>
    private bool IsClearedNumber(int number)
    {
        int matchNumbers = 0;
        for (int i = 0; i < Sudoku.Puzzle.Length; i++)
        {
            if (Sudoku.Puzzle[i] == number)
            {
                matchNumbers++;
            }
        }
        return matchNumbers >= Sudoku.SectionSize;
    }

    /// <summary>
    /// Removes the placed digit from the notes of every cell in the tile's family, saving each
    /// change to Sudoku.Memos.
    /// </summary>
    private void AutoDeleteNoteNumber(Tile tile)
    {
        List<int> familyTiles = new TileFamily(tile.Index).GetFamily();
        foreach (int otherTileIndex in familyTiles)
        {
            TileBG otherTileBG = tileBGSet[otherTileIndex];
            if (otherTileBG.HasNote(tile.Number))
            {
                otherTileBG.RemoveMemo(tile.Number);
                Sudoku.Memos[otherTileBG.Index] = otherTileBG.MemoToString();
            }
        }
    }

    /// <summary>
    /// The board is complete when no cell in Puzzle is 0.
    /// </summary>
    private bool IsCompleteGame()
    {
        for (int i = 0; i < Sudoku.Puzzle.Length; i++)
        {
            if (Sudoku.Puzzle[i] == 0)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Plays the fail sound when there are more than 3 misses, or the clear sound otherwise, flips
    /// every tile, and shows the result 1 s later.
    /// </summary>
    private void OnGameComplete()
    {
        if (Sudoku.MissCount > 3)
        {
            Sound.Play("12-fail");
        }
        else
        {
            Sound.Play("11-clear");
        }
        for (int i = 0; i < tileSet.Count; i++)
        {
            tileSet[i].TurnCircle();
        }
        Invoke("ShowResult", 1);
    }

    /// <summary>
    /// The record is updated before the result popup reads it.
    /// </summary>
    private void ShowResult()
    {
        Sudoku.UpdateRecord();
        Scene.ShowPopup("ResultPopup");
    }

    /// <summary>
    /// Runs every second through InvokeRepeating. While paused it returns early, so lastTimerTime
    /// is not updated either.
    /// </summary>
    private void UpdateTimer()
    {
        if (!this._nowPlaying) return;
        TimeSpan t = TimeSpan.FromSeconds(Sudoku.PlayTime);
        string answer = string.Format("{0:D2}:{1:D2}:{2:D2}",
                                      t.Hours,
                                      t.Minutes,
                                      t.Seconds);

        this.timer.text = answer;
        this.timer.Commit();

        // Fires when PlayTime has passed a multiple of 34s since the last tick, so the multiplier
        // drops once at 34s, 68s, 102s and so on, however the 1.0s ticks fall against PlayTime,
        // which advances by frame deltas and stands still while play is paused.
        if ((int)Sudoku.PlayTime / DECREASE_TIME_BONUS_INTERVAL > (int)lastTimerTime / DECREASE_TIME_BONUS_INTERVAL)
        {
            DecreaseTimeBonus();
        }
        lastTimerTime = Sudoku.PlayTime;
    }

    /// <summary>
    /// In Reverse mode the note button is always usable. In Normal mode it is usable in NOTE state,
    /// or in SELECT state once a cell is selected; otherwise it is dimmed by theme.
    /// </summary>
    private void UpdateNoteButton()
    {
        String inputMode = PlayerPrefs.GetString("InputMode", "Normal");
        if (inputMode.Equals("Reverse"))
        {
            noteButton.collider.enabled = true;
            noteButton.color = Color.white;
        }
        else
        {
            switch (inputState)
            {
                case INPUT_STATE.NOTE:
                    noteButton.collider.enabled = true;
                    noteButton.color = Color.white;
                    break;
                case INPUT_STATE.SELECT:
                    bool tileChecked = selectedTileBG != null && inputState == INPUT_STATE.SELECT;
                    if (tileChecked)
                    {
                        noteButton.collider.enabled = true;
                        noteButton.color = Color.white;
                    }
                    else
                    {
                        noteButton.collider.enabled = false;
                        if (theme == newTheme)
                        {
                            noteButton.color = new Color(1, 1, 1, 0.5f);
                        }
                        else
                        {
                            noteButton.color = new Color(0.424f, 0.424f, 0.424f);
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Reverse mode manages the hint button itself. In Normal mode the button is enabled only with
    /// a selected cell, SELECT state, no hint showing, and at least 1 hint left.
    /// </summary>
    private void UpdateHintButton()
    {
        if (PlayerPrefs.GetString("InputMode", "Normal").Equals("Reverse")) return;

        bool isActive = selectedTileBG != null && inputState == INPUT_STATE.SELECT && (!isTouchHint) && !(PriveLio.Wallet.GetItemCount(hintKey) < 1);
        SetHintActive(isActive);
    }

    private void UpdateHintCount()
    {
        hintCount.text = PriveLio.Wallet.GetItemCount(hintKey).ToString();
    }

    /// <summary>
    /// In NOTE state the number buttons mark the digits that the selected cell already holds as
    /// notes; with no cell selected, or in SELECT state, all marks clear.
    /// </summary>
    private void ChangeInputUI()
    {
        switch (inputState)
        {
            case INPUT_STATE.SELECT:
                DeMarkNumber();
                break;
            case INPUT_STATE.NOTE:
                for (int i = 0; i < numbers.Length; i++)
                {
                    if (selectedTileBG == null)
                    {
                        numbers[i].DeMarkHighlight();
                    }
                    else
                    {
                        if (selectedTileBG.HasNote(numbers[i].Number))
                        {
                            numbers[i].MarkHighlight();
                        }
                        else
                        {
                            numbers[i].DeMarkHighlight();
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Sprite names are built from each sprite child's name, which holds the digit, as
    /// "big_tile_memo_" + digit.
    /// </summary>
    private void ChangeNoteButton()
    {
        for (int i = 0; i < numbers.Length; i++)
        {
            String number = numbers[i].transform.GetChild(0).name;
            numbers[i].transform.GetChild(0).GetComponent<tk2dSprite>().SetSprite("big_tile_memo_" + number);
        }
        noteButton.SetSprite("btn_memo_02");
    }
    //------------------------------------------------
    private void OnCloseTipPopup(object param)
    {
        this._nowPlaying = true;

    }
    /// <summary>
    /// Sound is limited to one play per 0.1s so a drag across cells does not stack sounds;
    /// ButtonSoundOn re-enables it.
    /// </summary>
    private void SoundSwitch(bool isTileBG)
    {
        if (buttonSound)
        {
            buttonSound = false;
            if (inputState == INPUT_STATE.NOTE && isTileBG)
                Sound.Play("10-memo");
            else
                Sound.Play("05-block");
            Invoke("ButtonSoundOn", 0.1f);
        }
        else
        {
        }
    }
    private void ButtonSoundOn()
    {
        this.buttonSound = true;
    }
    /// <summary>
    /// SoundNotify, SoundRight and SoundWrong are parameterless so that Invoke can call them by
    /// name after a delay that matches the animations.
    /// </summary>
    private void SoundNotify()
    {
        Sound.Play("08-line");
    }
    private void SoundRight()
    {
        Sound.Play("06-right");
    }
    private void SoundWrong()
    {
        Sound.Play("07-wrong");
    }
    #endregion
}

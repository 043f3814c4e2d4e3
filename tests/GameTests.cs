/*
 * These tests drive the game through text commands given to Game.Execute: taps on named objects,
 * waits in seconds, the back key, pause, resume, quit and show. They check the text that show
 * returns, together with the static Sudoku state, PlayerPrefs and the engine's log. Play gives
 * each test a fresh game on its own temporary prefs file, and calling Start again rebuilds the
 * game on that same file, which is how a restart is imitated. Helpers find empty cells in
 * Sudoku.Puzzle, where 0 marks an empty cell, and enter either the answer from Sudoku.Solution or
 * a wrong digit. The test that swaps the shared scene transition puts the fade transition back
 * when it ends.
 */
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>
/// Plays the game through the host as a player types it, on a PlayerPrefs file of its own.
/// </summary>
public abstract class Play : IDisposable
{
    protected readonly string prefs = Path.GetTempFileName();
    protected Game game;

    protected Play()
    {
        // Path.GetTempFileName leaves an empty file behind. Deleting it means the first prefs read
        // finds no file and starts from empty stores, instead of failing to parse empty text.
        File.Delete(prefs);
        Start();
    }

    /// <summary>
    /// Start is called again mid-test to imitate a restart. The new Game gets the same prefs path,
    /// so values written to that file by an earlier game are read again.
    /// </summary>
    protected void Start()
    {
        Fresh.Forget();
        game = new Game(prefs, 9f / 16f);
    }

    public void Dispose()
    {
        File.Delete(prefs);
    }

    /// <summary>
    /// Runs the commands; none may print anything or log an error.
    /// </summary>
    protected void Do(params string[] commands)
    {
        // On failure, the assertion message names the command and the text it printed.
        foreach (var command in commands)
        {
            var output = game.Execute(command);
            Assert.True(output == "", command + ": " + output);
        }
    }

    /// <summary>
    /// Each read runs show afresh. Tests that check several lines of one state copy it into a local
    /// first.
    /// </summary>
    protected string Screen
    {
        get { return game.Execute("show"); }
    }

    /// <summary>
    /// The name is a two-digit index followed by TileBG, so index 5 gives 05TileBG and index 80
    /// gives 80TileBG.
    /// </summary>
    protected static string Cell(int index)
    {
        return index.ToString("00") + "TileBG";
    }

    /// <summary>
    /// Indices run row by row from 0 to 80, and nth counts empty cells from the top left, so
    /// Empty(1) is the second empty cell. ElementAt throws when there are no more than nth empty
    /// cells.
    /// </summary>
    protected static int Empty(int nth = 0)
    {
        return Enumerable.Range(0, 81).Where(i => Sudoku.Puzzle[i] == 0).ElementAt(nth);
    }

    /// <summary>
    /// A digit other than the cell's solution whose button still shows: fewer than nine of it stand on the board.
    /// </summary>
    protected static int Wrong(int index)
    {
        // Digits are tried from 1 upward. If the answer is 1 and only eight 2s are placed, 2 is
        // returned; if all nine 2s are placed, 3 is tried next.
        return Enumerable.Range(1, 9).First(n => n != Sudoku.Solution[index] && Sudoku.Puzzle.Count(p => p == n) < 9);
    }

    /// <summary>
    /// level is the button prefix, as in Flash or Easy.
    /// </summary>
    protected void NewGame(string level)
    {
        Do("tap " + level + "BTN");
        CloseTip();
    }

    /// <summary>
    /// The tip is closed only if it is showing after one second. Either way, the puzzle scene must
    /// be current afterwards.
    /// </summary>
    protected void CloseTip()
    {
        Do("wait 1");
        if (Screen.Contains("popup: TipPopup"))
            Do("tap CloseBTN");
        Assert.StartsWith("scene: PuzzlePlayScene\n", Screen);
    }

    /// <summary>
    /// The cell is selected first and then its answer is tapped, which relies on normal input mode.
    /// </summary>
    protected void Fill(int index)
    {
        Do("tap " + Cell(index), "tap Number" + Sudoku.Solution[index]);
    }

    /// <summary>
    /// Makes the given number of misses, fills every empty cell and waits for the result screen.
    /// </summary>
    protected void Finish(int misses = 0)
    {
        // A wrong digit leaves its cell at 0, so Empty(i) still points at the i-th empty cell and
        // each miss lands on a different cell. misses must not exceed the number of empty cells.
        for (int i = 0; i < misses; i++)
            Do("tap " + Cell(Empty(i)), "tap Number" + Wrong(Empty(i)), "tap " + Cell(Empty(i)));
        // Fill changes Puzzle, so Empty() is looked up again on every pass until no 0 remains.
        while (Sudoku.Puzzle.Contains(0))
            Fill(Empty());
        Do("wait 6");
        Assert.Contains("popup: ResultPopup", Screen);
    }
}

public class MenuJobs : Play
{
    [Fact]
    public void TheGameStartsOnTheMenuWithFlashAndEasyOpen()
    {
        var screen = Screen;
        Assert.StartsWith("scene: IntroScene\n", screen);
        Assert.Contains("FlashBTN(flash)", screen);
        Assert.Contains("EasyBTN(easy)", screen);
        Assert.Contains("NormalBTN(lock normal_dimd)", screen);
        Assert.Contains("ExpertBTN(lock expert_dimd)", screen);
    }

    [Fact]
    public void ALockedLevelShowsTheLockPopupAndStartsNoGame()
    {
        Do("tap HardBTN");
        var screen = Screen;
        Assert.Contains("popup: LockPopup", screen);
        Assert.Contains("in the HARD mode.", screen);
        Do("tap OkBTN");
        Assert.StartsWith("scene: IntroScene\n", Screen);
        Assert.False(Sudoku.HasSavedGame);
    }

    [Fact]
    public void EveryUnlockedLevelStartsANewGameWithItsGivensAndBonus()
    {
        PlayerPrefs.SetString("EXPERT", "True|0|0|0|0");
        // The record is saved to the file before the restart, so the rebuilt game finds it there
        // even if prefs are reloaded.
        PlayerPrefs.Save();
        Start();
        // Starting Flash first means each later level finds a saved game of another level and asks
        // through the resume popup, which the loop answers Yes.
        NewGame("Flash");
        foreach (var (level, givens, bonus) in new[] { ("Easy", 38, "X28"), ("Normal", 30, "X56"), ("Hard", 27, "X112"), ("Expert", 25, "X156") })
        {
            Do("tap BackBTN", "tap " + level + "BTN");
            Assert.Contains("popup: ResumePopup", Screen);
            Do("tap YesBTN");
            CloseTip();
            Assert.Equal(level.ToUpperInvariant(), Sudoku.Difficulty.ToString());
            // 81 minus the empty cells gives the number of givens, which must reach the level's
            // minimum, for example at least 38 for Easy.
            Assert.True(81 - Sudoku.Puzzle.Count(n => n == 0) >= givens);
            Assert.Contains("TimeBonus: " + bonus, Screen);
        }
    }

    [Fact]
    public void TheSameLevelResumesAndAnotherAsksFirst()
    {
        NewGame("Easy");
        int cell = Empty();
        Fill(cell);
        // A snapshot is taken so that later changes to the same array cannot affect the
        // comparisons below.
        var puzzle = (int[])Sudoku.Puzzle.Clone();
        Do("tap BackBTN");
        Assert.Contains("EasyBTN(pause easy)", Screen);

        // Flash is not the saved Easy level, so the game asks first; No keeps the saved game and
        // stays on the menu.
        Do("tap FlashBTN");
        Assert.Contains("popup: ResumePopup", Screen);
        Do("tap NoBTN");
        Assert.StartsWith("scene: IntroScene\n", Screen);

        // Tapping the saved level opens it straight away with the board unchanged.
        Do("tap EasyBTN");
        Assert.StartsWith("scene: PuzzlePlayScene\n", Screen);
        Assert.Equal(puzzle, Sudoku.Puzzle);

        // Yes here replaces the saved Easy game with a new Flash puzzle.
        Do("tap BackBTN", "tap FlashBTN", "tap YesBTN");
        Assert.Equal(QQWing.SudokuBoard.DIFFICULTY.FLASH, Sudoku.Difficulty);
        Assert.NotEqual(puzzle, Sudoku.Puzzle);
    }

    [Fact]
    public void EveryTransitionLeavesOneSceneAndEntersTheNext()
    {
        try
        {
            foreach (var transition in new ITransition[] { new DelayTransition(), new SpotlightTransition() })
            {
                // Scene.Transition is shared by every test, so the finally block restores the fade
                // transition.
                Scene.Transition = transition;
                // The Delay transition takes no lock: a late puzzle can put the tip 2.8 s after the tap.
                Do("tap FlashBTN", "wait 0.5");
                CloseTip();
                Do("tap BackBTN");
                Assert.StartsWith("scene: IntroScene\n", Screen);
                // Only one scene root may remain, which shows the transition removed the scene it
                // left.
                Assert.Single(Engine.RootObjects, r => r.name == "PuzzlePlayScene" || r.name == "IntroScene");
            }
        }
        finally
        {
            Scene.Transition = new FadeTransition();
        }
    }

    [Fact]
    public void TheExitPopupClosesOnNoAndQuitsOnYes()
    {
        // On the menu, back opens the exit popup and back again closes it; No closes it as well.
        Do("back");
        Assert.Contains("popup: ExitPopup", Screen);
        Do("back");
        Assert.DoesNotContain("popup:", Screen);
        Do("back", "tap NoBTN");
        Assert.DoesNotContain("popup:", Screen);
        Do("back");
        // Yes is the one command here expected to print, and it ends the game.
        Assert.Equal("the game has quit", game.Execute("tap YesBTN"));
        Assert.True(game.Ended);
    }

    [Fact]
    public void AChosenThemeSurvivesARestart()
    {
        // The new theme starts selected. After picking the old theme and restarting, the bonus
        // shows as x20 in lower case and ThemeName is 00.
        Do("tap ChangeLookBTN");
        Assert.Contains("ThemeNewBTN(selected)", Screen);
        Do("tap ThemeOldBTN");
        Start();
        NewGame("Flash");
        Assert.Contains("TimeBonus: x20", Screen);
        Assert.Equal("00", BMThemeHelper.ThemeName);
    }

    [Fact]
    public void StatsShowNoneForAnUnplayedLevelAndTheBestOfAFinishedOne()
    {
        NewGame("Easy");
        Finish();
        Do("tap MainBTN");
        Do("tap StatsBTN");
        var screen = Screen;
        Assert.Contains("popup: StatsPopup", screen);
        var record = new Record(QQWing.SudokuBoard.DIFFICULTY.EASY);
        var easy = screen.Split('\n').Where(l => l.Contains("EASY/")).ToList();
        Assert.Contains(easy, l => l.EndsWith("BestScore/Value: " + record.TopScore.ToString("#,##0")));
        Assert.Contains(easy, l => l.EndsWith("BestRun/Value: 1"));
        // The time is shown as hours, minutes and seconds, so 125 seconds reads 00:02:05.
        Assert.Contains(easy, l => l.EndsWith("BestTime/Value: " + TimeSpan.FromSeconds(record.BestTime).ToString(@"hh\:mm\:ss")));
        // A level that has not been played shows NONE as its best score.
        Assert.Contains(screen.Split('\n'), l => l.Contains("NORMAL/") && l.EndsWith("BestScore/Value: NONE"));
        Do("back");
        Assert.DoesNotContain("popup:", Screen);
    }
}

public class PlayJobs : Play
{
    /// <summary>
    /// This returns the first screen line that starts with start or contains /start, so nested
    /// names like ScorePanel/TimeBonus are found. First throws when no line matches.
    /// </summary>
    string Line(string start)
    {
        return Screen.Split('\n').First(l => l.StartsWith(start) || l.Contains("/" + start));
    }

    [Fact]
    public void ARightDigitScoresAndAWrongOneCountsAMissAndLowersTheBonus()
    {
        NewGame("Easy");
        int cell = Empty(), number = Sudoku.Solution[cell];
        // The wrong digit leaves the cell at 0, adds one miss and lowers Easy's bonus from 28 to
        // 27.
        Do("tap " + Cell(cell), "tap Number" + Wrong(cell));
        Assert.Equal(0, Sudoku.Puzzle[cell]);
        Assert.Equal("misses: 1", Line("misses"));
        Assert.Equal("ScorePanel/TimeBonus: X27", Line("ScorePanel/TimeBonus"));

        Do("tap Number" + number);
        Assert.Equal(number, Sudoku.Puzzle[cell]);
        // The score must be at least the digit times the lowered bonus; digit 4, for example,
        // gives at least 108.
        Assert.True(Sudoku.Score >= number * 27);
        Assert.EndsWith("Score: " + Sudoku.Score.ToString("#,##0"), Line("ScorePanel/Score"));
        Assert.Contains(number + "*", Screen.Split('\n')[3 + cell / 9 + cell / 27]);

        // A wrong digit on a cell that is already filled adds no miss, so the count stays at 1.
        Do("tap " + Cell(cell), "tap Number" + Wrong(cell));
        Assert.Equal("misses: 1", Line("misses"));
    }

    [Fact]
    public void APlacementScoresItsDigitTimesTheBonusAnd255ForEachRowColumnAndBoxItCompletes()
    {
        NewGame("Easy");
        // Fills the other empty cells of the groups, then the cell itself, which completes them all.
        void Last(int cell, params int[][] groups)
        {
            foreach (int i in groups.SelectMany(g => g).Distinct().Where(i => i != cell && Sudoku.Puzzle[i] == 0).ToList())
                Fill(i);
            Do("tap " + Cell(cell));
            int score = Sudoku.Score, bonus = Sudoku.TimeBonus;
            Do("tap Number" + Sudoku.Solution[cell]);
            // For example, digit 6 with bonus 28 that completes a row and a box adds 6 * 28 + 2 *
            // 255 = 678.
            Assert.Equal(score + Sudoku.Solution[cell] * bonus + groups.Length * 255, Sudoku.Score);
        }

        // The first target needs another empty cell in its column outside its own band. Completing
        // its row and box therefore leaves the column open, and that other cell becomes the second
        // target, which completes row, column and box together.
        int first = Enumerable.Range(0, 81).First(i => Sudoku.Puzzle[i] == 0
            && new TileFamily(i).col.Any(j => Sudoku.Puzzle[j] == 0 && j / 27 != i / 27));
        var family = new TileFamily(first);
        Last(first, family.row, family.cube);
        int second = family.col.First(j => Sudoku.Puzzle[j] == 0);
        family = new TileFamily(second);
        Last(second, family.row, family.col, family.cube);
    }

    [Fact]
    public void NotesAreToggledOnAnEmptyCellAndClearedWhenItIsFilled()
    {
        NewGame("Easy");
        int cell = Empty();
        Do("tap " + Cell(cell), "tap ZNoteBTN");
        Assert.Contains("note input: on", Screen);
        // Wrong, then right, then the same wrong digit again: the repeat toggles the wrong note
        // off, leaving only the answer as a note.
        Do("tap Number" + Wrong(cell), "tap Number" + Sudoku.Solution[cell], "tap Number" + Wrong(cell));
        Assert.Equal(Sudoku.Solution[cell].ToString(), Sudoku.Memos[cell]);
        Assert.Contains("notes: " + Cell(cell) + " " + Sudoku.Solution[cell], Screen);
        // With note input off, placing the answer clears the cell's notes.
        Do("tap ZNoteBTN", "tap Number" + Sudoku.Solution[cell]);
        Assert.DoesNotContain("notes:", Screen);
    }

    [Fact]
    public void AHintInNormalModeMarksTheRightDigitAndCostsOne()
    {
        NewGame("Easy");
        int cell = Empty();
        Do("tap " + Cell(cell), "tap ZHintBTN");
        Assert.Contains("Number" + Sudoku.Solution[cell] + "(hint)", Screen);
        Assert.EndsWith("Count: 2", Line("Hint/ZHintBTN/Count"));
        // One hint1 item is spent, leaving 2 in the wallet.
        Assert.Equal(2, Wallet.GetItemCount("hint1"));
    }

    [Fact]
    public void ReverseModeFillsCellsWithTheChosenDigitAndItsHintFillsACell()
    {
        NewGame("Easy");
        // InputModeBTN in the game menu switches to reverse mode, where a digit is chosen first
        // and cells are tapped after it.
        Do("tap MenuBTN", "tap InputModeBTN", "tap CloseBTN");
        int cell = Empty(), number = Sudoku.Solution[cell];
        Do("tap Number" + number);
        Assert.Contains("Number" + number + "(raised)", Screen);
        Do("tap " + Cell(cell));
        Assert.Equal(number, Sudoku.Puzzle[cell]);

        cell = Empty();
        // With a digit raised, tapping the hint button and then a cell fills that cell with its
        // answer.
        Do("tap Number" + number, "tap ZHintBTN", "tap " + Cell(cell));
        Assert.Equal(Sudoku.Solution[cell], Sudoku.Puzzle[cell]);
        Assert.Equal(2, Wallet.GetItemCount("hint1"));
    }

    [Fact]
    public void TheTimeBonusFallsEveryThirtyFourSeconds()
    {
        NewGame("Flash");
        Do("wait 30");
        Assert.Equal("ScorePanel/TimeBonus: X20", Line("ScorePanel/TimeBonus"));
        // Flash starts at 20. After 70 seconds, two full 34-second steps have passed, so the bonus
        // is 18.
        Do("wait 40");
        Assert.Equal(18, Sudoku.TimeBonus);
        Assert.Equal("ScorePanel/TimeBonus: X18", Line("ScorePanel/TimeBonus"));
    }

    [Fact]
    public void BackPauseAndQuitSaveTheGameAndARestartResumesIt()
    {
        NewGame("Easy");
        Do("tap " + Cell(Empty()), "tap ZHintBTN");
        Fill(Empty());
        // pause saves the puzzle, and the saved string has one character other than 0 for each
        // filled cell.
        Do("pause");
        Assert.Equal(Sudoku.Puzzle.Count(n => n != 0), PlayerPrefs.GetString("puzzle").Count(c => c != '0'));
        // pause also logs a line that carries the ACRAGUID value stored in PlayerPrefs.
        Assert.Contains("ACRA error report for GUID " + PlayerPrefs.GetString("ACRAGUID"), Engine.Log);
        Do("resume");
        int cell = Empty();
        Do("tap " + Cell(cell), "tap Number" + Wrong(cell));
        Fill(cell);
        Do("wait 3");
        var puzzle = (int[])Sudoku.Puzzle.Clone();
        float time = Sudoku.PlayTime;
        Do("quit");

        // Restart on the same prefs file: the menu marks Easy as paused, and resuming it must
        // bring back the board, the one miss, the clock and the hint count.
        Start();
        Assert.Contains("EasyBTN(pause easy)", Screen);
        Do("tap EasyBTN");
        Assert.Equal(puzzle, Sudoku.Puzzle);
        Assert.Equal(1, Sudoku.MissCount);
        Assert.True(Sudoku.PlayTime >= time);
        Assert.EndsWith("Count: 2", Line("Hint/ZHintBTN/Count"));
    }
}

public class ResultJobs : Play
{
    [Fact]
    public void FinishedPuzzlesAreRecordedAndTwoCleanWinsUnlockNormal()
    {
        NewGame("Easy");
        Finish();
        var screen = Screen;
        Assert.Contains("ResultPopup: Mistakes: 0", screen);
        Assert.Contains("ResultPopup: Run: 1", screen);
        Assert.Contains("ResultPopup: NewBestScore: NEW BEST", screen);
        Assert.False(Sudoku.HasSavedGame);

        var first = (int[])Sudoku.Puzzle.Clone();
        // Restart must give a different puzzle that still has empty cells.
        Do("tap RestartBTN");
        CloseTip();
        Assert.NotEqual(first, Sudoku.Puzzle);
        Assert.Contains(0, Sudoku.Puzzle);
        // A second win with one miss still raises the run to 2; afterwards Normal shows open and
        // Hard stays locked.
        Finish(1);
        Assert.Contains("ResultPopup: Mistakes: 1", Screen);
        Assert.Contains("ResultPopup: Run: 2", Screen);
        Do("tap MainBTN");
        // The rate popup may appear at this point, and it is closed if it does.
        if (Screen.Contains("popup: RatePopup"))
            Do("tap CloseBTN");
        Assert.StartsWith("scene: IntroScene\n", Screen);
        Assert.Contains("NormalBTN(normal", Screen);
        Assert.Contains("HardBTN(lock", Screen);
    }

    [Fact]
    public void MoreThanThreeMissesFailAndBreakTheRun()
    {
        // Starting from a FLASH record whose run shows as 3, four misses keep Run: 3 on the result
        // screen, give no new best and reset the stored run count to 0.
        PlayerPrefs.SetString("FLASH", "False|900|3|3|50");
        NewGame("Flash");
        Finish(4);
        var screen = Screen;
        Assert.Contains("ResultPopup: Mistakes: 4", screen);
        Assert.Contains("ResultPopup: Run: 3", screen);
        Assert.DoesNotContain("NEW BEST", screen);
        Assert.Equal(0, new Record(QQWing.SudokuBoard.DIFFICULTY.FLASH).RunCount);
        Do("tap MainBTN");
        Assert.StartsWith("scene: IntroScene\n", Screen);
    }

    [Fact]
    public void TheRatePopupShowsAfterABestSecondWinOnceADayUntilRated()
    {
        // The next game made or resumed is a best score on a second clean win in a row.
        void Best()
        {
            PlayerPrefs.SetString("EASY", "True|0|1|1|1000");
        }

        Best();
        NewGame("Easy");
        Finish();
        Do("tap MainBTN");
        Assert.Contains("popup: RatePopup", Screen);
        Do("tap CloseBTN");
        Assert.StartsWith("scene: IntroScene\n", Screen);

        // A second qualifying win on the same day shows no popup.
        Best();
        NewGame("Easy");
        Finish();
        Do("tap MainBTN");
        Assert.DoesNotContain("RatePopup", Screen);

        // Moving the stored date two days back lets the popup show again, this time after Restart;
        // the date is written as year/month/day with a 24-hour time.
        Option.ShowRatePopupDate = DateTime.Now.AddDays(-2).ToString("yyyy/MM/dd HH:mm:ss");
        Best();
        NewGame("Easy");
        Finish();
        Do("tap RestartBTN");
        Assert.Contains("popup: RatePopup", Screen);
        // RateBTN opens the market page for the bundle identifier, which the engine records in
        // OpenedUrls.
        Do("tap RateBTN");
        Assert.Contains("market://details?id=" + NativeInterface.GetBundleIdentifier(), Engine.OpenedUrls);
        CloseTip();

        // With the date set to none, the popup stays away.
        Option.ShowRatePopupDate = "none";
        Best();
        // Back and then Easy resume the game that Restart began, so the record set just before
        // applies to it.
        Do("tap BackBTN", "tap EasyBTN");
        Finish();
        Do("tap MainBTN");
        Assert.DoesNotContain("RatePopup", Screen);
    }

    [Fact]
    public void TheResultAdShowsBeforeTheButtonsAnswerAndNotForAPlayerWhoRemovedAds()
    {
        NewGame("Flash");
        while (Sudoku.Puzzle.Contains(0))
            Fill(Empty());
        // At 4.5 seconds the interstitial is showing and the result buttons are still empty; two
        // seconds later they appear.
        Do("wait 4.5");
        var screen = Screen;
        Assert.Contains("popup: ResultPopup", screen);
        Assert.Contains("ad: OD(AL-INTER/Show) ADN(AppLovin) ADT(Interstitial) RLFS(1,1,0,1)", screen);
        Assert.Contains("buttons: \n", screen);
        Do("wait 2");
        var appLovin = Context.BADManager.Orders.First(o => o.adNetwork == "AppLovin");
        Assert.EndsWith(",1)", appLovin.ToString());
        Assert.Contains("buttons: MainBTN, RestartBTN, RemoveAdsBTN", Screen);

        // Without approval, the purchase logs adfree unpaid and the buttons stay as they were.
        Do("tap RemoveAdsBTN");
        Assert.Contains(Engine.Log, l => l.Contains("adfree unpaid"));
        Assert.False(PriveLio.Store.UncleBill.IsRich);
        Assert.Contains("buttons: MainBTN, RestartBTN, RemoveAdsBTN", Screen);

        // The next purchase is approved, after which the player counts as rich and the button
        // becomes AdfreeBTN.
        BillingPlugin.ApproveNextPurchaseForTest();
        Do("tap RemoveAdsBTN");
        Assert.True(PriveLio.Store.UncleBill.IsRich);
        Assert.Contains("AdfreeBTN", Screen);
        Do("tap RestartBTN");
        CloseTip();
        Finish();
        // The AppLovin order's text still ends in ,1) after the ad-free game.
        Assert.EndsWith(",1)", appLovin.ToString());
        Assert.Contains("buttons: MainBTN, RestartBTN, AdfreeBTN", Screen);
    }
}

public class PopupJobs : Play
{
    [Fact]
    public void SettingsFlippedInTheMenuHoldInTheNextGameAndAfterARestart()
    {
        // In the menu's settings, both taps switch their options off, while HighlightNotesBTN
        // stays ON.
        Do("tap SettingBTN", "tap AutoSelectBlockBTN", "tap AutoRemoveNotesBTN");
        var screen = Screen;
        Assert.Contains("AutoSelectBlockBTN: OFF", screen);
        Assert.Contains("HighlightNotesBTN: ON", screen);
        Do("back");
        Assert.DoesNotContain("popup:", Screen);
        // After the restart, AutoRemoveNotes is still off.
        Start();
        Do("tap SettingBTN");
        Assert.Contains("AutoRemoveNotesBTN: OFF", Screen);
        Do("tap CloseBTN");

        NewGame("Easy");
        int cell = Empty();
        // Notes 1, 2 and 2 leave only 1, and with auto-remove off, placing the answer keeps that
        // note.
        Do("tap " + Cell(cell), "tap ZNoteBTN", "tap Number1", "tap Number2", "tap Number2", "tap ZNoteBTN", "tap Number" + Sudoku.Solution[cell]);
        Assert.Equal("1", Sudoku.Memos[cell]);
        // No star may appear in the screen text between notes): and misses.
        Assert.DoesNotContain("*", Screen.Split("notes):")[1].Split("misses")[0]);
    }

    [Fact]
    public void InAGameSettingsSwitchTheInputModeAndTheTheme()
    {
        NewGame("Easy");
        Do("tap MenuBTN", "tap InputModeBTN");
        Assert.Contains("InputModeBTN: REVERSE", Screen);
        Do("tap ThemeBTN");
        Assert.Contains("popup: SelectTheme", Screen);
        Do("tap ThemeOldBTN");
        Assert.Contains("popup: SettingPopup", Screen);
        Do("back");
        Assert.StartsWith("scene: PuzzlePlayScene\n", Screen);
        // The old theme shows a lower-case x; Easy starts at 28 and falls to 27 after 34 seconds.
        Assert.Contains("TimeBonus: x28", Screen);
        Do("wait 34");
        Assert.Contains("TimeBonus: x27", Screen);
    }

    [Fact]
    public void TheTipPopupPagesAndTheClockStartsOnlyOnceItIsClosed()
    {
        Do("tap EasyBTN");
        Assert.Contains("popup: TipPopup", Screen);
        Do("wait 5");
        // PlayTime stays at 0 while the tip popup is open.
        Assert.Equal(0f, Sudoku.PlayTime);
        Assert.Contains("buttons: NextBTN, CloseBTN", Screen);
        Do("tap NextBTN");
        Assert.Contains("PrevBTN", Screen);
        Assert.Contains("Tips/2Page", Screen);
        Assert.DoesNotContain("Tips/1Page", Screen);
        Do("tap CloseBTN", "wait 2");
        Assert.True(Sudoku.PlayTime >= 2);
    }

    [Fact]
    public void ThePopupOnTopAloneTakesTheBackKey()
    {
        NewGame("Flash");
        // back closes only the theme popup on top and leaves the settings popup open.
        Do("tap MenuBTN", "tap ThemeBTN", "back");
        Assert.Contains("popup: SettingPopup", Screen);
        Do("back");
        Assert.StartsWith("scene: PuzzlePlayScene\n", Screen);
        Assert.DoesNotContain("popup:", Screen);
        Do("back");
        Assert.StartsWith("scene: IntroScene\n", Screen);
        Assert.Contains("FlashBTN(pause flash)", Screen);
    }
}

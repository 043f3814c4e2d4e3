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
        File.Delete(prefs);
        Start();
    }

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
        foreach (var command in commands)
            Assert.Equal("", game.Execute(command));
    }

    protected string Screen
    {
        get { return game.Execute("show"); }
    }

    protected static string Cell(int index)
    {
        return index.ToString("00") + "TileBG";
    }

    protected static int Empty(int nth = 0)
    {
        return Enumerable.Range(0, 81).Where(i => Sudoku.Puzzle[i] == 0).ElementAt(nth);
    }

    protected static int Wrong(int index)
    {
        return Sudoku.Solution[index] % 9 + 1;
    }

    protected void NewGame(string level)
    {
        Do("tap " + level + "BTN");
        if (Screen.Contains("popup: TipPopup"))
            Do("tap CloseBTN");
        Assert.StartsWith("scene: PuzzlePlayScene\n", Screen);
    }

    protected void Fill(int index)
    {
        Do("tap " + Cell(index), "tap Number" + Sudoku.Solution[index]);
    }

    /// <summary>
    /// Makes the given number of misses, fills every empty cell and waits for the result screen.
    /// </summary>
    protected void Finish(int misses = 0)
    {
        for (int i = 0; i < misses; i++)
            Do("tap " + Cell(Empty(i)), "tap Number" + Wrong(Empty(i)), "tap " + Cell(Empty(i)));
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
        PlayerPrefs.Save();
        Start();
        NewGame("Flash");
        foreach (var (level, givens, bonus) in new[] { ("Easy", 38, "X28"), ("Normal", 30, "X56"), ("Hard", 27, "X112"), ("Expert", 25, "X156") })
        {
            Do("tap BackBTN", "tap " + level + "BTN");
            Assert.Contains("popup: ResumePopup", Screen);
            Do("tap YesBTN");
            if (Screen.Contains("popup: TipPopup"))
                Do("tap CloseBTN");
            Assert.Equal(level.ToUpperInvariant(), Sudoku.Difficulty.ToString());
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
        var puzzle = (int[])Sudoku.Puzzle.Clone();
        Do("tap BackBTN");
        Assert.Contains("EasyBTN(pause easy)", Screen);

        Do("tap FlashBTN");
        Assert.Contains("popup: ResumePopup", Screen);
        Do("tap NoBTN");
        Assert.StartsWith("scene: IntroScene\n", Screen);

        Do("tap EasyBTN");
        Assert.StartsWith("scene: PuzzlePlayScene\n", Screen);
        Assert.Equal(puzzle, Sudoku.Puzzle);

        Do("tap BackBTN", "tap FlashBTN", "tap YesBTN");
        Assert.Equal(QQWing.SudokuBoard.DIFFICULTY.FLASH, Sudoku.Difficulty);
        Assert.NotEqual(puzzle, Sudoku.Puzzle);
    }

    [Fact]
    public void TheExitPopupClosesOnNoAndQuitsOnYes()
    {
        Do("back");
        Assert.Contains("popup: ExitPopup", Screen);
        Do("back");
        Assert.DoesNotContain("popup:", Screen);
        Do("back", "tap NoBTN");
        Assert.DoesNotContain("popup:", Screen);
        Do("back");
        Assert.Equal("the game has quit", game.Execute("tap YesBTN"));
        Assert.True(game.Ended);
    }

    [Fact]
    public void AChosenThemeSurvivesARestart()
    {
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
        Assert.Contains(easy, l => l.EndsWith("BestTime/Value: " + TimeSpan.FromSeconds(record.BestTime).ToString(@"hh\:mm\:ss")));
        Assert.Contains(screen.Split('\n'), l => l.Contains("NORMAL/") && l.EndsWith("BestScore/Value: NONE"));
        Do("back");
        Assert.DoesNotContain("popup:", Screen);
    }
}

public class PlayJobs : Play
{
    string Line(string start)
    {
        return Screen.Split('\n').First(l => l.StartsWith(start) || l.Contains("/" + start));
    }

    [Fact]
    public void ARightDigitScoresAndAWrongOneCountsAMissAndLowersTheBonus()
    {
        NewGame("Easy");
        int cell = Empty(), number = Sudoku.Solution[cell];
        Do("tap " + Cell(cell), "tap Number" + Wrong(cell));
        Assert.Equal(0, Sudoku.Puzzle[cell]);
        Assert.Equal("misses: 1", Line("misses"));
        Assert.Equal("ScorePanel/TimeBonus: X27", Line("ScorePanel/TimeBonus"));

        Do("tap Number" + number);
        Assert.Equal(number, Sudoku.Puzzle[cell]);
        Assert.True(Sudoku.Score >= number * 27);
        Assert.EndsWith("Score: " + Sudoku.Score.ToString("#,##0"), Line("ScorePanel/Score"));
        Assert.Contains(number + "*", Screen.Split('\n')[3 + cell / 9 + cell / 27]);

        Do("tap " + Cell(cell), "tap Number" + Wrong(cell));
        Assert.Equal("misses: 1", Line("misses"));
    }

    [Fact]
    public void NotesAreToggledOnAnEmptyCellAndClearedWhenItIsFilled()
    {
        NewGame("Easy");
        int cell = Empty();
        Do("tap " + Cell(cell), "tap ZNoteBTN");
        Assert.Contains("note input: on", Screen);
        Do("tap Number" + Wrong(cell), "tap Number" + Sudoku.Solution[cell], "tap Number" + Wrong(cell));
        Assert.Equal(Sudoku.Solution[cell].ToString(), Sudoku.Memos[cell]);
        Assert.Contains("notes: " + Cell(cell) + " " + Sudoku.Solution[cell], Screen);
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
        Assert.Equal(2, Wallet.GetItemCount("hint1"));
    }

    [Fact]
    public void ReverseModeFillsCellsWithTheChosenDigitAndItsHintFillsACell()
    {
        Do("tap SettingBTN", "tap InputModeBTN", "tap CloseBTN");
        NewGame("Easy");
        int cell = Empty(), number = Sudoku.Solution[cell];
        Do("tap Number" + number);
        Assert.Contains("Number" + number + "(raised)", Screen);
        Do("tap " + Cell(cell));
        Assert.Equal(number, Sudoku.Puzzle[cell]);

        cell = Empty();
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
        Do("pause");
        Assert.Equal(Sudoku.Puzzle.Count(n => n != 0), PlayerPrefs.GetString("puzzle").Count(c => c != '0'));
        Do("resume");
        int cell = Empty();
        Do("tap " + Cell(cell), "tap Number" + Wrong(cell));
        Fill(cell);
        Do("wait 3");
        var puzzle = (int[])Sudoku.Puzzle.Clone();
        float time = Sudoku.PlayTime;
        Do("quit");

        Start();
        Assert.Contains("EasyBTN(pause easy)", Screen);
        Do("tap EasyBTN");
        Assert.Equal(puzzle, Sudoku.Puzzle);
        Assert.Equal(1, Sudoku.MissCount);
        Assert.True(Sudoku.PlayTime >= time);
        Assert.EndsWith("Count: 2", Line("Hint/ZHintBTN/Count"));
    }
}

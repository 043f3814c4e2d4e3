/*
 * xUnit tests that run the game's engine in-process against a temporary PlayerPrefs file and check
 * the gameplay rules through their observable results: records and unlocking, puzzle generation
 * and saved games, the wallet, store purchases and restores, ad orders, and analytics events. Each
 * test class derives from Fresh, whose constructor rebuilds the static engine, catalogue and
 * current wallet before every test. Engine, Sudoku, Wallet.current and PlayerPrefs are shared
 * static state, so the assembly attribute turns off parallel runs. Tests advance simulated time
 * with Engine.Run and read Engine.Log to see what the code reported.
 */
using PriveLio;
using QQWing;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh engine on an empty PlayerPrefs file, with the catalogue loaded and a wallet made current, as Boot does.
/// </summary>
public abstract class Fresh : IDisposable
{
    /// <summary>
    /// GetTempFileName only supplies a unique path; the constructor and Dispose delete the file, so
    /// each test starts with no stored keys.
    /// </summary>
    protected readonly string prefs = Path.GetTempFileName();

    protected Fresh()
    {
        File.Delete(prefs);
        // The reset comes before PrefsPath is set, so nothing still alive from the previous test
        // can write into this test's file.
        Forget();
        Engine.PrefsPath = prefs;
        // The catalogue has to be loaded first, because the wallet is built from
        // Context.UncleBill.
        Context.UncleBill = UncleBillContext.Load();
        Context.BMPlatform = PlatformContext.Load();
        var wallet = new WalletInstance(Context.UncleBill);
        wallet.Load();
        Wallet.current = wallet;
    }

    /// <summary>
    /// Drops the engine and the last test's wallet without letting it save into the next test's PlayerPrefs.
    /// </summary>
    public static void Forget()
    {
        Engine.PrefsPath = null;
        Engine.Reset();
        Wallet.current = null;
    }

    public void Dispose()
    {
        // Only the file is removed here; the engine is reset by the next test's constructor
        // through Forget.
        File.Delete(prefs);
    }

    /// <summary>
    /// Generation finishes in the background, so this polls Sudoku.Generated every millisecond for
    /// up to 20 seconds and fails the test if the board never arrives.
    /// </summary>
    protected static void Generate(SudokuBoard.DIFFICULTY difficulty)
    {
        Sudoku.Generate(difficulty);
        Sudoku.IsComplete = false;
        var until = DateTime.Now.AddSeconds(20);
        while (!Sudoku.Generated && DateTime.Now < until)
            Thread.Sleep(1);
        Assert.True(Sudoku.Generated);
    }

    protected static int Givens()
    {
        // A zero marks an empty cell, so this counts the given digits.
        return Sudoku.Puzzle.Count(n => n != 0);
    }
}

public class RecordRules : Fresh
{
    /// <summary>
    /// The results are set after Generate and just before UpdateRecord, so the record sees this
    /// game's misses, score and time.
    /// </summary>
    static void Finish(SudokuBoard.DIFFICULTY difficulty, int misses, int score, float time)
    {
        Generate(difficulty);
        Sudoku.MissCount = misses;
        Sudoku.Score = score;
        Sudoku.PlayTime = time;
        Sudoku.UpdateRecord();
    }

    /// <summary>
    /// Trace: a 3-miss win counts and starts a run of 1 with score 500 and time 90; a 4-miss win
    /// resets the run to 0 (PrevRunCount keeps the 1) and leaves 900 and 30 unrecorded. Wins with 0
    /// and 1 misses give a run of 2, which unlocks NORMAL but not HARD.
    /// </summary>
    [Fact]
    public void TwoCleanWinsInARowUnlockTheNextLevelAndAFailBreaksTheRun()
    {
        Assert.True(new Record(SudokuBoard.DIFFICULTY.FLASH).Unlocked);
        Assert.True(new Record(SudokuBoard.DIFFICULTY.EASY).Unlocked);
        Assert.False(new Record(SudokuBoard.DIFFICULTY.NORMAL).Unlocked);

        Finish(SudokuBoard.DIFFICULTY.EASY, 3, 500, 90);
        Finish(SudokuBoard.DIFFICULTY.EASY, 4, 900, 30);
        var record = new Record(SudokuBoard.DIFFICULTY.EASY);
        Assert.Equal(0, record.RunCount);
        Assert.Equal(1, Sudoku.PrevRunCount);
        Assert.Equal(500, record.TopScore);
        Assert.Equal(90f, record.BestTime);
        Assert.False(new Record(SudokuBoard.DIFFICULTY.NORMAL).Unlocked);

        Finish(SudokuBoard.DIFFICULTY.EASY, 0, 400, 120);
        Finish(SudokuBoard.DIFFICULTY.EASY, 1, 700, 60);
        record = new Record(SudokuBoard.DIFFICULTY.EASY);
        Assert.Equal(2, record.BestRunCount);
        Assert.Equal(700, record.TopScore);
        Assert.Equal(60f, record.BestTime);
        Assert.True(new Record(SudokuBoard.DIFFICULTY.NORMAL).Unlocked);
        Assert.False(new Record(SudokuBoard.DIFFICULTY.HARD).Unlocked);
    }

    [Fact]
    public void AShortOrMissingRecordReadsAsZeros()
    {
        // A record is a pipe-separated string stored under the difficulty's name; "True|1200"
        // gives Unlocked and TopScore, and the absent time field reads as 0.
        PlayerPrefs.SetString("HARD", "True|1200");
        var record = new Record(SudokuBoard.DIFFICULTY.HARD);
        Assert.True(record.Unlocked);
        Assert.Equal(1200, record.TopScore);
        Assert.Equal(0f, record.BestTime);
        Assert.Equal(0, new Record(SudokuBoard.DIFFICULTY.EXPERT).TopScore);
    }
}

public class PuzzleRules : Fresh
{
    /// <summary>
    /// Each row gives the minimum number of givens and the exact starting time bonus for a level.
    /// </summary>
    [Theory]
    [InlineData(SudokuBoard.DIFFICULTY.FLASH, 48, 20)]
    [InlineData(SudokuBoard.DIFFICULTY.EASY, 38, 28)]
    [InlineData(SudokuBoard.DIFFICULTY.EXPERT, 25, 156)]
    public void EachLevelGetsItsGivensAndTimeBonusAndAValidSolution(SudokuBoard.DIFFICULTY difficulty, int givens, int bonus)
    {
        Generate(difficulty);
        Assert.True(Givens() >= givens);
        Assert.Equal(bonus, Sudoku.TimeBonus);
        // For every cell, a given must match the solution, and the cell's row, column and box in
        // the solution must hold 1 to 9 exactly once.
        for (int i = 0; i < 81; i++)
        {
            Assert.True(Sudoku.Puzzle[i] == 0 || Sudoku.Puzzle[i] == Sudoku.Solution[i]);
            var family = new TileFamily(i);
            foreach (var group in new[] { family.row, family.col, family.cube })
                Assert.Equal(Enumerable.Range(1, 9), group.Select(j => Sudoku.Solution[j]).OrderBy(n => n));
        }
    }

    /// <summary>
    /// A held combo adds 5 to EASY's bonus of 28, giving 33, and is used up, so the next game is
    /// back to 28.
    /// </summary>
    [Fact]
    public void AComboItemIsSpentForFiveMoreTimeBonus()
    {
        Wallet.Gain("combo", 1);
        Generate(SudokuBoard.DIFFICULTY.EASY);
        Assert.Equal(33, Sudoku.TimeBonus);
        Assert.Equal(0, Wallet.GetItemCount("combo"));
        Generate(SudokuBoard.DIFFICULTY.EASY);
        Assert.Equal(28, Sudoku.TimeBonus);
    }

    /// <summary>
    /// The FLASH game generated after saving shows that loading overwrites a different current
    /// game.
    /// </summary>
    [Fact]
    public void ASavedGameLoadsBackAndADeletedOrBrokenOneDoesNot()
    {
        Generate(SudokuBoard.DIFFICULTY.NORMAL);
        Sudoku.Score = 321;
        Sudoku.MissCount = 2;
        Sudoku.PlayTime = 42.5f;
        Sudoku.Memos[3] = "17";
        var puzzle = (int[])Sudoku.Puzzle.Clone();
        Sudoku.SaveGame();
        Assert.True(Sudoku.HasSavedGame);
        Assert.Equal(SudokuBoard.DIFFICULTY.NORMAL, Sudoku.SavedGameDifficulty);

        Generate(SudokuBoard.DIFFICULTY.FLASH);
        Assert.True(Sudoku.LoadSavedGame());
        Assert.Equal(puzzle, Sudoku.Puzzle);
        Assert.Equal(SudokuBoard.DIFFICULTY.NORMAL, Sudoku.Difficulty);
        Assert.Equal((321, 2, 42.5f, "17"), (Sudoku.Score, Sudoku.MissCount, Sudoku.PlayTime, Sudoku.Memos[3]));

        // A memo list with 2 entries instead of 81 makes loading fail, while 81 "EMPTY" entries
        // load.
        PlayerPrefs.SetString("memo", "1|2");
        Assert.False(Sudoku.LoadSavedGame());
        PlayerPrefs.SetString("memo", string.Join("|", Enumerable.Repeat("EMPTY", 81)));
        Assert.True(Sudoku.LoadSavedGame());

        Sudoku.DeleteSavedGame();
        Assert.False(Sudoku.HasSavedGame);
        // Deleting clears the stored keys as well as the flag, including "mistakes".
        Assert.False(PlayerPrefs.HasKey("mistakes"));
        Assert.False(Sudoku.LoadSavedGame());
    }

    [Fact]
    public void TheTimeBonusNeverFallsBelowOne()
    {
        Generate(SudokuBoard.DIFFICULTY.FLASH);
        for (int i = 0; i < 30; i++)
            Sudoku.DecreaseTimeBonus();
        Assert.Equal(1, Sudoku.TimeBonus);
    }

    [Fact]
    public void AFamilyIsItsRowColumnAndBoxAndOnlyFullGroupsAreComplete()
    {
        // Cell 40 is the centre. Its family is 9 row cells, 8 more in the column and the 4 box
        // cells on neither line: 21.
        var family = new TileFamily(40);
        Assert.Equal(new[] { 30, 31, 32, 39, 40, 41, 48, 49, 50 }, family.cube);
        Assert.Equal(21, family.GetFamily().Count);

        var puzzle = new int[81];
        foreach (int i in family.row)
            puzzle[i] = 1;
        // With only row 4 filled, just the row is complete. Filling the centre box adds its 6
        // cells off that row: 15. Cell 0's row, column and box are still empty.
        Assert.Equal(family.row, new TileFamily(40).GetCompleteTiles(puzzle));
        foreach (int i in family.cube)
            puzzle[i] = 1;
        Assert.Equal(15, new TileFamily(40).GetCompleteTiles(puzzle).Count);
        Assert.Empty(new TileFamily(0).GetCompleteTiles(puzzle));
    }

    [Fact]
    public void TheLevelGeneratorLogsItsBoardsAsJson()
    {
        // gen writes its result as a JSON array after "result : " in the log; the last such line
        // is parsed.
        Sudoku.gen();
        string json = Engine.Log.Last(l => l.Contains("result : ")).Split("result : ")[1];
        var boards = System.Text.Json.JsonDocument.Parse(json).RootElement;
        Assert.Equal(365, boards.GetArrayLength());
        foreach (var board in boards.EnumerateArray())
        {
            string problem = board.GetProperty("problem").GetString(), solution = board.GetProperty("solution").GetString();
            Assert.Equal(81, solution.Length);
            Assert.DoesNotContain('0', solution);
            // Every logged board has a full solution with no zeros, at least 25 givens, and givens
            // that agree with the solution.
            Assert.True(problem.Count(c => c != '0') >= 25);
            Assert.All(Enumerable.Range(0, 81), i => Assert.True(problem[i] == '0' || problem[i] == solution[i]));
        }
    }
}

public class WalletRules : Fresh
{
    [Fact]
    public void UseAndRefundFloorAtZeroAndInfiniteItemsStay()
    {
        // A new wallet holds 3 hints. Using 5 still succeeds and floors the count at 0; using from
        // 0, or an unknown id, fails.
        Assert.Equal(3, Wallet.GetItemCount("hint"));
        Assert.True(Wallet.Use("hint", 5));
        Assert.Equal(0, Wallet.GetItemCount("hint"));
        Assert.False(Wallet.Use("hint"));
        Assert.False(Wallet.Use("nothing"));

        var pack = Context.UncleBill.GetShopItemByID("hint_pack");
        // hint_pack grants 5 hints. After the -4 leaves 1, refunding the pack's 5 floors at 0
        // rather than -4.
        Wallet.Gain(pack);
        Assert.Equal(5, Wallet.GetItemCount("hint"));
        Wallet.Gain("hint", -4);
        Wallet.Refund(pack);
        Assert.Equal(0, Wallet.GetItemCount("hint"));

        // A count of int.MaxValue marks an item as infinite, and neither Use nor Gain moves it off
        // that value.
        Wallet.Get("combo").count = int.MaxValue;
        Assert.True(Wallet.Use("combo", 3));
        Wallet.Gain("combo", 1);
        Assert.True(Wallet.Get("combo").IsInfinite);
    }

    [Fact]
    public void AWalletIsKeptAcrossARestartAndThroughTheCloud()
    {
        // hint2 starts at 2, so the saved count is 1.
        Wallet.GainGameMoney(250);
        Wallet.Gain("hint2", -1);
        Wallet.Save();
        // Renaming "combo" in the stored inventory JSON checks that an unknown item id is logged
        // and dropped on load instead of being kept.
        PlayerPrefs.SetString("wallet_inventory", PlayerPrefs.GetString("wallet_inventory").Replace("\"combo\"", "\"gone\""));

        var restarted = new WalletInstance(Context.UncleBill);
        restarted.Load();
        Assert.Equal(250, restarted.balance);
        Assert.Equal(1, restarted.GetItemCount("hint2"));
        Assert.Null(restarted.Get("gone"));
        Assert.Contains(Engine.Log, l => l.Contains("ItemID Not Found : gone"));

        restarted.SaveToPlaytomic();
        var fromCloud = new WalletInstance(Context.UncleBill);
        fromCloud.Load();
        // Zeroing the local balance shows that the 250 that comes back after LoadFromPlaytomic is
        // the copy saved to the cloud.
        fromCloud.GainGameMoney(-250, null);
        fromCloud.LoadFromPlaytomic();
        Assert.Equal(250, fromCloud.balance);
        Assert.Equal(1, fromCloud.GetItemCount("hint2"));
    }

    [Fact]
    public void WithNoCurrentWalletCallsAnswerZeroAndLogAnError()
    {
        Wallet.current = null;
        Assert.Equal(0, Wallet.GetItemCount("hint"));
        Assert.False(Wallet.Use("hint"));
        Assert.Contains(Engine.Log, l => l.Contains("Wallet.current is null"));
    }
}

public class StoreRules : Fresh
{
    /// <summary>
    /// The callback must not fire during the call itself; the purchase completes only after 0.2
    /// seconds of engine time, and null means it never answered.
    /// </summary>
    static bool? Buy(string id)
    {
        bool? result = null;
        StoreService.ProcessBuyItem(Context.UncleBill.GetShopItemByID(id), ok => result = ok);
        Assert.Null(result);
        Engine.Run(0.2f);
        return result;
    }

    [Fact]
    public void ACoinPurchaseNeedsEnoughCoinsAndGrantsItsRewards()
    {
        // hint_pack costs 100 coins. With 99 the buy fails, an alert with the no-money message
        // opens, and the hints stay at 3. One more coin buys it, leaving 0 coins and 3 + 5 = 8
        // hints.
        Wallet.GainGameMoney(99);
        Assert.False(Buy("hint_pack"));
        Assert.True(NativeAlert.IsOpen);
        Assert.Equal(Locale("purchase_fail_nogamemoney"), NativeAlert.Message);
        NativeAlert.Answer(true);
        Assert.Equal(3, Wallet.GetItemCount("hint"));

        Wallet.GainGameMoney(1);
        Assert.True(Buy("hint_pack"));
        Assert.Equal(0, Wallet.balance);
        Assert.Equal(8, Wallet.GetItemCount("hint"));
    }

    static string Locale(string key)
    {
        return PriveLio.Localization.Locale.GetString(key);
    }

    [Fact]
    public void ACashPurchaseIsUnpaidUnlessTheBillingServiceApprovesIt()
    {
        // Both StoreService and an ItemIAP component fail a cash item until BillingPlugin approves
        // the next purchase, and only the approved one sets IsRich.
        Assert.False(Buy("adfree"));
        Assert.Equal(0, Wallet.GetItemCount("adfree"));
        Assert.False(PriveLio.Store.UncleBill.IsRich);

        bool? result = null;
        var iap = new GameObject("iap").AddComponent<ItemIAP>();
        iap.itemID = "adfree";
        iap.Buy(ok => result = ok);
        Engine.Run(0.2f);
        Assert.False(result);
        Assert.False(PriveLio.Store.UncleBill.IsRich);

        BillingPlugin.ApproveNextPurchaseForTest();
        iap.Buy(ok => result = ok);
        Engine.Run(0.2f);
        Assert.True(result);
        Assert.True(PriveLio.Store.UncleBill.IsRich);
    }

    [Fact]
    public void RestoringAsksFirstAndGrantsOnlyOwnedNonConsumablesNotYetHeld()
    {
        // The result starts as true so that the false from declining is visible. Declining also
        // leaves the Restored flag unset.
        bool? result = true;
        StoreService.ProcessRestoreAllPurchases(ok => result = ok);
        Assert.Equal(Locale("restore_message"), NativeAlert.Message);
        NativeAlert.Answer(false);
        Engine.Run(0.2f);
        Assert.False(result);
        Assert.False(PlayerPrefs.HasKey("PriveLioPlatform.UncleBill.Restored"));

        BillingPlugin.ApproveNextPurchaseForTest();
        Assert.True(Buy("adfree"));
        Wallet.Get("adfree").count = 0;
        Wallet.Save();
        // Restoring twice after adfree was zeroed still gives 1, not 2, so an item is not granted
        // again once held. The flag and the item survive a restart.
        for (int i = 0; i < 2; i++)
        {
            StoreService.ProcessRestoreAllPurchases(ok => result = ok);
            NativeAlert.Answer(true);
            Engine.Run(0.2f);
            Assert.True(result);
            Assert.Equal(1, Wallet.GetItemCount("adfree"));
        }
        Assert.Equal(1, PlayerPrefs.GetInt("PriveLioPlatform.UncleBill.Restored"));
        var restarted = new WalletInstance(Context.UncleBill);
        restarted.Load();
        Assert.Equal(1, restarted.GetItemCount("adfree"));
    }
}

public class AdRules : Fresh
{
    [Fact]
    public void EveryNetworkOrderLoadsShowsClosesAndLoadsAgainUntilAdsAreRemoved()
    {
        // A Boot object with an AdControl and an AdManager is built, and one second lets the
        // orders load before a zone is shown.
        Engine.Build(() =>
        {
            var boot = new GameObject("Boot");
            Context.BADControl = new PriveLio.Promotion.AdControl();
            Context.BADManager = boot.AddComponent<PriveLio.Promotion.AdManager>();
        });
        Engine.Run(1);
        Assert.True(PriveLio.Promotion.AdManager.GetBannerHeightInPixel() > 0);
        var results = new List<bool>();
        for (int i = 0; i < 3; i++)
        {
            // Three shows of "YTIME" are accepted; with those three in progress a fourth is not
            // possible. After 4 seconds every callback reports true and each non-banner order is
            // loaded again.
            Assert.True(Context.BADManager.IsPossibleToShowAd("YTIME"));
            Context.BADManager.ShowAd("YTIME", true, results.Add);
        }
        Assert.False(Context.BADManager.IsPossibleToShowAd("YTIME"));
        Engine.Run(4);
        Assert.Equal(new[] { true, true, true }, results);
        Assert.All(Context.BADManager.Orders.Where(o => o.adType != PriveLio.Promotion.AdManager.AdType.Banner),
            o => Assert.EndsWith("/Loaded) ADN(" + o.adNetwork + ") ADT(" + o.adType + ") RLFS(2,2,0,1)", o.ToString()));

        // Once adfree is held the zone cannot show and the callback answers false. An unknown zone
        // still answers, so all 5 calls report back.
        Wallet.Gain("adfree", 1);
        Assert.False(Context.BADManager.IsPossibleToShowAd("YTIME"));
        Context.BADManager.ShowAd("YTIME", true, results.Add);
        Assert.False(results.Last());
        Context.BADManager.ShowAd("NOWHERE", true, results.Add);
        Assert.Equal(5, results.Count);
    }

    [Fact]
    public void OnlyAVideoThatPlaysToTheEndCountsAsWatched()
    {
        Context.BADControl = new PriveLio.Promotion.AdControl();
        var zone = new PriveLio.Promotion.Zone();
        var results = new List<bool>();
        // Two UnityAds videos are created with empty ids. The second is expected to fail and
        // report first, so its false comes before the completed one's true.
        var played = PriveLio.Promotion.VideoAd.Create("UnityAds", "", "");
        var failed = PriveLio.Promotion.VideoAd.Create("UnityAds", "", "");
        played.Show(zone, results.Add);
        failed.Show(zone, results.Add);
        Engine.Run(2);
        Assert.Equal(new[] { false, true }, results);
        Assert.Equal(PriveLio.Promotion.VideoAd.State.Wrong, failed.GetState());
        Assert.Equal(PriveLio.Promotion.VideoAd.State.Completed, played.GetState());
    }
}

public class AnalyticsRules : Fresh
{
    [Fact]
    public void PlayTimesAreSentInTheirBucketsAndOddDataIsRefused()
    {
        // 45 seconds falls in 40~60, 20 in 0~20 and 2000 in the open 1800~ bucket. A zero time is
        // only logged. A log call with an odd number of arguments is refused, so exactly three
        // Flurry events are expected.
        FlurrySudoku.SendPlayTime(SudokuBoard.DIFFICULTY.EASY, 45);
        FlurrySudoku.SendPlayTime(SudokuBoard.DIFFICULTY.HARD, 20);
        FlurrySudoku.SendPlayTime(SudokuBoard.DIFFICULTY.EXPERT, 2000);
        FlurrySudoku.SendPlayTime(SudokuBoard.DIFFICULTY.EASY, 0);
        FlurrySudoku.SendLog("Odd", "key");
        Assert.Equal(new[]
        {
            "Flurry event Play_EASY_AvgTime {PlayTimeAvg=40~60sec}",
            "Flurry event Play_HARD_AvgTime {PlayTimeAvg=0~20sec}",
            "Flurry event Play_EXPERT_AvgTime {PlayTimeAvg=1800~sec}",
        }, Engine.Log.Where(l => l.StartsWith("Flurry")));
        Assert.Contains(Engine.Log, l => l.Contains("PlayTime is zero."));
        Assert.Contains(Engine.Log, l => l.Contains("must have pair values"));
    }
}

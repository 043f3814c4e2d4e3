/*
 * Static facade over the SudokuManager singleton: most members forward straight to
 * SudokuManager.Instance, and grid constants come from SudokuBoard. Saved-game checks and deletion
 * read and remove the PlayerPrefs keys that SudokuManager.SaveGame writes. Run-count resets work
 * on a freshly loaded Record, so they change stored data rather than the record held for the game
 * in progress.
 */
using System.Xml.Serialization;
using UnityEngine;

using QQWing;

public static class Sudoku {
   public static void gen(){
      SudokuManager.Instance.gen();
   }

   public static bool Generated {
      get { return SudokuManager.Instance.Generated; }
   }

   //whether there is saved game
   public static bool HasSavedGame {
      // A save counts only if a difficulty is stored and the stored puzzle string parses and has
      // at least one filled cell; parsing writes the saved digits into the manager's live puzzle
      // array.
      get {
         SudokuBoard.DIFFICULTY difficulty = SavedGameDifficulty;
         if (difficulty != SudokuBoard.DIFFICULTY.UNKNOWN) {
            string puzzleString = PlayerPrefs.GetString("puzzle", null);
            return SudokuManager.Instance.IsSavePuzzle(puzzleString);
         }
         return false;
      }
   }

   public static SudokuBoard.DIFFICULTY SavedGameDifficulty {
      // Falls back to UNKNOWN when no game has been paused, which HasSavedGame and LoadSavedGame
      // treat as no save.
      get { return (SudokuBoard.DIFFICULTY)PlayerPrefs.GetInt("paused_difficulty", (int)SudokuBoard.DIFFICULTY.UNKNOWN); }
   }

   public static float PlayTime {
      get { return SudokuManager.Instance.PlayTime; }
      set { SudokuManager.Instance.PlayTime = value; }
   }

   public static float BestTime {
      get { return SudokuManager.Instance.BestTime; }
   }

   public static int Score {
      get { return SudokuManager.Instance.Score; }
      set { SudokuManager.Instance.Score = value; }
   }

   public static int TimeBonus {
      get { return SudokuManager.Instance.TimeBonus; }
   }

   public static int MissCount {
      get { return SudokuManager.Instance.MissCount; }
      set { SudokuManager.Instance.MissCount = value; }
   }

   public static int HintCount {
      get { return SudokuManager.Instance.HintCount; }
   }

   public static int TopScore {
      get { return SudokuManager.Instance.TopScore; }
   }

   public static int PrevRunCount {
      get { return SudokuManager.Instance.PrevRunCount; }
   }

   public static int RunCount {
      get { return SudokuManager.Instance.RunCount; }
   }

   public static int BestRunCount {
      get { return SudokuManager.Instance.BestRunCount; }
   }

   public static SudokuBoard.DIFFICULTY Difficulty {
      get { return SudokuManager.Instance.Difficulty; }
   }

   public static SudokuBoard.DIFFICULTY LiveDifficulty {
      get { return SudokuManager.Instance.LiveDifficulty; }
      set {
         SudokuManager.Instance.LiveDifficulty = value;
      }
   }

   /// <summary>
   /// Board dimensions come straight from SudokuBoard's constants; Tile and TileBG derive row and
   /// column from RowLength.
   /// </summary>
   public static int GridSize {
      get { return SudokuBoard.GRID_SIZE; }
   }

   public static int SectionSize {
      get { return SudokuBoard.SEC_SIZE; }
   }

   public static int RowLength {
      get { return SudokuBoard.ROW_LENGTH; }
   }

   public static int ColHeight {
      get { return SudokuBoard.COL_HEIGHT; }
   }

   public static int PuzzleSize {
      get { return SudokuBoard.BOARD_SIZE; }
   }

   /// <summary>
   /// Returns the board's live arrays rather than copies, so writes by callers change the game
   /// state that SaveGame stores.
   /// </summary>
   public static int[] Puzzle {
      get { return SudokuManager.Instance.Puzzle; }
   }

   public static int[] Solution {
      get { return SudokuManager.Instance.Solution; }
   }

   /// <summary>
   /// Same array the manager saves: one entry per cell, "EMPTY" when a cell has no notes.
   /// </summary>
   public static string[] Memos {
      get { return SudokuManager.Instance.Memos; }
   }

   public static bool IsComplete {
      get { return SudokuManager.Instance.IsComplete; }
      set { SudokuManager.Instance.IsComplete = value; }
   }

   public static void SaveGame() {
      SudokuManager.Instance.SaveGame();
   }

   public static bool IsValidPuzzle() {
      return SudokuManager.Instance.IsValidPuzzle();
   }

   public static void ResetRunCount(SudokuBoard.DIFFICULTY difficulty) {
      // Loads the stored record for the given difficulty, zeroes its streak and saves it at once.
      Record record = new Record(difficulty);
      record.ResetRunCount();
   }

   public static bool LoadSavedGame() {
      return SudokuManager.Instance.LoadSavedGame();
   }

   /// <summary>
   /// Returns before the puzzle exists: generation runs on a background thread, and Generated turns
   /// true when it finishes.
   /// </summary>
   public static void Generate(SudokuBoard.DIFFICULTY difficulty) {
      SudokuManager.Instance.Generate(difficulty);
   }

   public static void RestoreHint() {
      SudokuManager.Instance.RestoreHint();
   }

   public static void UseHint() {
      SudokuManager.Instance.UseHint();
   }

   public static void DecreaseTimeBonus() {
      SudokuManager.Instance.DecreaseTimeBonus();
   }

   public static void UpdateRecord() {
      SudokuManager.Instance.UpdateRecord();
   }

   public static void DeleteSavedGame() {
      // Removes the keys of the paused game; once "paused_difficulty" is gone, SavedGameDifficulty
      // reports UNKNOWN.
      PlayerPrefs.DeleteKey("paused_difficulty");
      PlayerPrefs.DeleteKey("puzzle");
      PlayerPrefs.DeleteKey("solution");
      PlayerPrefs.DeleteKey("memo");
      PlayerPrefs.DeleteKey("playTime");
      PlayerPrefs.DeleteKey("timeBonus");
      PlayerPrefs.DeleteKey("score");
      PlayerPrefs.DeleteKey("mistakes");
      PlayerPrefs.Save();
   }
}

/*
 * Holds the game in progress: the QQWing board with its puzzle and solution, per-game counters,
 * cell memos, and the Record for the current difficulty. Generate resets the counters and applies
 * the difficulty's time bonus plus any combo item. It then fills the board on a background thread
 * that sets Generated when done. SaveGame and LoadSavedGame move this state to and from
 * PlayerPrefs, storing boards as digit strings and memos as a pipe-joined list. UpdateRecord folds
 * the finished game into the Record.
 */
using System;
using System.Threading;
using System.Linq;
using System.Text;
using UnityEngine;

using PriveLio;
using JsonFx.Json;
using QQWing;

// 게임에서 사용하는 스도쿠정보를 관리하는 클래스
// 난이도별 진행상황, 퍼즐 생성 및 저장 불러오기
public class SudokuManager : Singleton<SudokuManager> {
   SudokuBoard sudokuBoard = new SudokuBoard();
   Record record;

   System.Random random = new System.Random();

   private SudokuBoard.DIFFICULTY _difficulty, _liveDifficulty;
   private bool _generated, _isLoadGame;
   private bool _isComplete;

   float _playTime;//초단위
   int _score;
   int _missCount;	//틀린 횟수
   int _hintCount;
   /// <summary>
   /// One memo string per cell; "EMPTY" means no notes, and the same value marks empty entries in
   /// saves.
   /// </summary>
   string[] _memos = new string[SudokuBoard.BOARD_SIZE];

   /// <summary>
   /// Starts at 1, the floor that DecreaseTimeBonus keeps; LoadSavedGame treats a stored 0 as no
   /// save.
   /// </summary>
   int _timeBonus = 1;


   private class levelsGen{
      public string problem;
      public string solution;
      public levelsGen(string _problem,string _solution){
         problem = _problem;
         solution = _solution;
      }
   }

   #region properties
   public bool Generated {
      get { return _generated; }
   }

   public float PlayTime {
      get { return _playTime; }
      set { _playTime = value; }
   }

   public float BestTime {
      get {
         if(record == null) return 0;
         else return record.BestTime;
      }
   }

   public int Score {
      get { return _score; }
      set { _score = value; }
   }

   public int TimeBonus {
      get { return _timeBonus; }
   }

   public int MissCount {
      get { return _missCount; }
      set { _missCount = value; }
   }

   public int HintCount {
      get { return _hintCount; }
   }

   public int TopScore {
      get {
         if(record == null) return 0;
         else return record.TopScore;
      }
   }

   public int PrevRunCount {
      get { return record.PrevRunCount; }
   }

   public int RunCount {
      get { return record.RunCount; }
   }

   public int BestRunCount {
      get { return record.BestRunCount; }
   }

   public bool IsComplete {
      get { return _isComplete; }
      set { _isComplete = value; }
   }

   public string[] Memos {
      get { return _memos; }
   }
      
   public SudokuBoard.DIFFICULTY Difficulty {
      get { return _difficulty; }
   }

   public SudokuBoard.DIFFICULTY LiveDifficulty {
      get { return _liveDifficulty; }
      set {
         _liveDifficulty = value;
      }
   }

   public int[] Puzzle {
      get { return sudokuBoard.puzzle; }
   }

   public int[] Solution {
      get { return sudokuBoard.solution; }
   }
   #endregion properties
   public string GetJsonArray(){

      return null;
   }

   /// <summary>
   /// Generates 365 EXPERT boards one after another on the caller's thread, logging each puzzle and
   /// solution and then the whole set as JSON. It reuses the live board, so the last generated
   /// puzzle stays loaded.
   /// </summary>
   public void gen(){//gen level
      int alldatacount = 365;
      levelsGen[]  genlevel = new levelsGen[alldatacount];
      for (int i = 0; i < alldatacount; i++) {
         SingleGameGenerate(SudokuBoard.DIFFICULTY.EXPERT);
         genlevel[i] = new levelsGen(SudokuManager.Instance.BoardToString (Sudoku.Puzzle),SudokuManager.Instance.BoardToString (Sudoku.Solution));
         Debug.Log(i+"saved level : "+SudokuManager.Instance.BoardToString (Sudoku.Puzzle));
         Debug.Log(i+"level solution : "+SudokuManager.Instance.BoardToString (Sudoku.Solution));
      }
      Debug.LogWarning("result : "+JsonWriter.Serialize(genlevel));
   }
   public void SaveGame() {
      // Finished games and boards with no solution yet are skipped, which leaves any earlier save
      // in place.
      if (_isComplete)
         return;

      if (!IsValidPuzzle())
         return;

      PlayerPrefs.SetInt("paused_difficulty", (int)Difficulty);
      PlayerPrefs.SetInt("hint", _hintCount);
      PlayerPrefs.SetString("puzzle", BoardToString(sudokuBoard.puzzle));
      PlayerPrefs.SetString("solution", BoardToString(sudokuBoard.solution));
      PlayerPrefs.SetString("memo", GetMemoString());
      PlayerPrefs.SetFloat("playTime", _playTime);
      PlayerPrefs.SetInt("timeBonus", _timeBonus);
      PlayerPrefs.SetInt("score", _score);
      PlayerPrefs.SetInt("mistakes", _missCount);
      PlayerPrefs.Save();
   }

   public bool IsValidPuzzle() {
      // A solved grid has no zero cells, so a 0 in the first cell means no solution has been
      // generated or loaded.
      if (sudokuBoard.solution[0] == 0) {
         return false;
      }
      return true;
   }

   public bool LoadSavedGame() {
      // Each key is read with an impossible default so that a missing key stops the load; fields
      // read before a failing check keep their new values.
      _difficulty = (SudokuBoard.DIFFICULTY)PlayerPrefs.GetInt("paused_difficulty", (int)SudokuBoard.DIFFICULTY.UNKNOWN);
      if (_difficulty == SudokuBoard.DIFFICULTY.UNKNOWN)
         return false;

      _liveDifficulty = _difficulty;

      string puzzleString = PlayerPrefs.GetString("puzzle", null);
      if (!StringToBoard(puzzleString, sudokuBoard.puzzle))
         return false;

      string solutionString = PlayerPrefs.GetString("solution", null);
      if (!StringToBoard(solutionString, sudokuBoard.solution))
         return false;

      string memoString = PlayerPrefs.GetString("memo", null);
      // The memo string must hold exactly BOARD_SIZE entries joined by '|'; any other count
      // rejects the save.
      _memos = memoString.Split(new char[]{'|'});
      if (_memos.Length != SudokuBoard.BOARD_SIZE)
         return false;

      _hintCount = PlayerPrefs.GetInt("hint", -1);
      if (_hintCount == -1)
         return false;

      _playTime = PlayerPrefs.GetFloat("playTime", -1.0f);
      if (_playTime < 0.0f)
         return false;
      
      _timeBonus = PlayerPrefs.GetInt("timeBonus", 0);
      if (_timeBonus == 0)
         return false;

      _score = PlayerPrefs.GetInt("score", -1);
      if (_score == -1)
         return false;

      _missCount = PlayerPrefs.GetInt("mistakes", -1);
      if (_missCount == -1)
         return false;
      
      record = new Record(_difficulty);

      _isLoadGame = true;
      return _isLoadGame;
   }

   public void RestoreHint() {
      _hintCount = Wallet.GetItemCount ("hint");
   }

   public void Generate(SudokuBoard.DIFFICULTY difficulty) {

      _isLoadGame = false;
      _generated = false;

      _playTime = 0.0f;
      _score = 0;
      _missCount = 0;
      _hintCount = Wallet.GetItemCount ("hint");
      ResetMemo();

      // Harder difficulties start with a larger bonus, from FLASH 20 up to EXPERT 156;
      // DecreaseTimeBonus lowers it by one per call, down to 1.
      switch (difficulty) {
      case SudokuBoard.DIFFICULTY.FLASH:	_timeBonus = 20;	break;
      case SudokuBoard.DIFFICULTY.EASY:		_timeBonus = 28;	break;
      case SudokuBoard.DIFFICULTY.NORMAL:	_timeBonus = 56;	break;
      case SudokuBoard.DIFFICULTY.HARD:		_timeBonus = 112;	break;
      case SudokuBoard.DIFFICULTY.EXPERT:	_timeBonus = 156;	break;
      }

      // Each generation uses up one combo item, if there is one, for +5; for example, NORMAL with
      // a combo starts at 61.
      if (Wallet.GetItemCount ("combo") > 0) {
         Wallet.Use ("combo", 1);
         _timeBonus += 5;
      }

      record = new Record(difficulty);

      // Generation runs off the main thread; callers poll Generated, which stays false until
      // SingleGameGenerate ends.
      Thread generateThread = new Thread(GenerateSudoku);
      generateThread.Start(difficulty);
   }

   public void UseHint() {
      if (_hintCount <= 0)
         return;

      // Both the per-game count and the wallet must have a hint left, and both drop by one.
      if (Wallet.GetItemCount ("hint") <= 0)
         return;

      _hintCount--;

      Wallet.Use("hint", 1);
   }

   public void DecreaseTimeBonus() {
      if (Sudoku.TimeBonus <= 1)
         return;

      _timeBonus--;
   }

   public void UpdateRecord() {
      if (record != null) {
         record.UpdateRecord(this);
      }
      else {
         Debug.LogError("record is null!!!");
      }
   }

   void GenerateSudoku(System.Object param) {
      SudokuBoard.DIFFICULTY difficulty = (SudokuBoard.DIFFICULTY)param;
      SingleGameGenerate(difficulty);
   }

   void SingleGameGenerate(SudokuBoard.DIFFICULTY difficulty) {
      try {
         // QQWing generates a puzzle and solves it so that solution holds the full grid;
         // exceptions are logged, and the board is used as it stands.
         sudokuBoard.SetRecordHistory(true);

         if (sudokuBoard.GeneratePuzzle()){
            sudokuBoard.Solve();
         }
      }
      catch(Exception e) {
         Debug.LogError(e);
      }

      _difficulty = difficulty;

      int targetPuzzleCount = 0;
      switch (difficulty) {
      case SudokuBoard.DIFFICULTY.FLASH:	targetPuzzleCount = 48; break;
      case SudokuBoard.DIFFICULTY.EASY:	targetPuzzleCount = 38; break;
      case SudokuBoard.DIFFICULTY.NORMAL:	targetPuzzleCount = 30; break;
      case SudokuBoard.DIFFICULTY.HARD:	targetPuzzleCount = 27; break;
      case SudokuBoard.DIFFICULTY.EXPERT:	targetPuzzleCount = 25; break;
      }

      // Reveals random empty cells from the solution until the puzzle reaches the target number of
      // givens. For example, EASY (target 38) with 24 givens reveals 14 cells; a result already at
      // or above the target reveals none.
      int addCount = targetPuzzleCount - sudokuBoard.GetGivenCount();
      while (addCount > 0) {
         int index = random.Next(SudokuBoard.BOARD_SIZE);

         if (sudokuBoard.puzzle[index] == 0) {
            sudokuBoard.puzzle[index] = sudokuBoard.solution[index];
            --addCount;
         }
      }

      // Set last, after the board is final, so code polling Generated sees a finished puzzle.
      _generated = true;
   }
   #region convert

   public string BoardToString(int[] board) {
      // One character per cell, since each value is a single digit from 0 to 9; empty cells appear
      // as '0'.
      StringBuilder boardString = new StringBuilder(SudokuBoard.BOARD_SIZE);
      for (int i = 0; i < SudokuBoard.BOARD_SIZE; ++i) {
         boardString.Append(board[i]);
      }

      return boardString.ToString();
   }
   #endregion convert
   /// <summary>
   /// Parses the string into the live puzzle array, then reports whether any cell is non-zero; an
   /// all-zero or malformed string counts as no save.
   /// </summary>
   public bool IsSavePuzzle(string puzzleString) {
      if (!StringToBoard(puzzleString, sudokuBoard.puzzle)) {
         return false;
      }
      for(int i =0; i<Puzzle.Length;i++){
         if (Puzzle[i] != 0) {
            return true;
         }
      }
      return false;
   }

   bool CopyToBoard(int[] levels,string type) {
      for (int i = 0; i < SudokuBoard.BOARD_SIZE; i++) {
         if(type.Contains("Puzzle")) Puzzle[i] = levels[i];
         else Solution[i] = levels[i];
      }
      return true;
   }

   bool StringToBoard(string boardString, int[] puzzle) {
      if (boardString == null) {
         return false;
      }

      // Each character maps to its byte minus 48 ('0'), so "5" gives 5; the length check rejects
      // strings that do not hold exactly one byte per cell.
      byte[] boardBytes = Encoding.Default.GetBytes(boardString);
      if (boardBytes.Length != SudokuBoard.BOARD_SIZE) {
         return false;
      }

      for (int i = 0; i < SudokuBoard.BOARD_SIZE; ++i) {
         puzzle[i] = boardBytes[i] - 48;
      }

      return true;
   }

   string GetMemoString() {
      // Joins the memos with '|', writing "EMPTY" for null or empty entries; for example, memos
      // "12", "" and "9" give "12|EMPTY|9".
      string memo = string.Empty;

      for (int i = 0; i < _memos.Length; ++i) {
         if (i != 0) {
            memo += "|";
         }
         
         if (string.IsNullOrEmpty(Memos[i])) {
            memo += "EMPTY";
         }
         else {
            memo += Memos[i];
         }
      }

      return memo;
   }

   void ResetMemo() {
      for (int i = 0; i < _memos.Length; ++i) {
         _memos[i] = "EMPTY";
      }
   }
}

/*
 * Holds one difficulty's clear record (unlock flag, top score, best and current streak, best time)
 * and keeps it in PlayerPrefs under the difficulty's name as a pipe-separated string. The
 * constructor loads that string. UpdateRecord folds a finished game from SudokuManager into it and
 * may unlock the next difficulty by loading and saving that difficulty's own Record. Each method
 * that changes the fields ends with Save, so the stored string stays in step with them.
 */
using System;
using UnityEngine;
using QQWing;

// 난이도별 클리어 기록을 관리하는 클래스
public class Record {
   public SudokuBoard.DIFFICULTY difficulty;
   private int topScore;
   private int bestRunCount;
   private int runCount;
   private float bestTime;
   /// <summary>
   /// Holds the streak as it was before the last reset; it is set on load and when a failed game
   /// zeroes runCount.
   /// </summary>
   private int prevRunCount;

   public bool unlocked;

   //내부에서 PlayerPrefs의 기록을 로드합니다(난이도 명)
   public Record(SudokuBoard.DIFFICULTY _difficulty) {
      string data = PlayerPrefs.GetString(_difficulty.ToString(), "0|0|0|0|0");

      string[] split = data.Split(new char[]{'|'});

      // Pads a short stored string with "0" fields; for example, length 3 gives resize 2, which
      // fills split[3] and split[4].
      if(split.Length < 5) {
         int resize = 5 - split.Length;
         Array.Resize(ref split, 5);
         for(int i=resize ; i> 0 ; i--) {
            split[5-i] = "0";
         }
      }

      difficulty = _difficulty;
      if(difficulty == default(SudokuBoard.DIFFICULTY) || difficulty == SudokuBoard.DIFFICULTY.EASY) {
         unlocked = true;
      }
      else {
         // Save writes bool.ToString, so a stored unlock reads back as "True".
         unlocked = split[0] == "True";
      }
 
      topScore = int.Parse(split[1]);
      bestRunCount = int.Parse(split[2]);
      runCount = int.Parse(split[3]);
      bestTime = float.Parse(split[4]);

      prevRunCount = runCount;
   }

   #region properties
   public SudokuBoard.DIFFICULTY Difficulty{
      get{ return difficulty; }
      set{ difficulty = value; }

   }

   public bool Unlocked{
      get{ return unlocked; }
   }

   public int TopScore{
      get{ return topScore; }
   }

   public int PrevRunCount{
      get{ return prevRunCount; }
   }

   public int RunCount {
      get { return runCount; }
   }

   public int BestRunCount {
      get { return bestRunCount; }
   }

   public float BestTime {
      get { return bestTime; }
   }
   #endregion properties

   public void Unlock(){
      unlocked = true;
      Save();
   }

   public void ResetRunCount() {
      runCount = 0;
      Save();
   }

   //현재 진행하는 스도쿠 판으로 난이도별 기록을 생성합니다
   public void UpdateRecord(SudokuManager currentPuzzle) {
      if(difficulty != currentPuzzle.Difficulty){
         return;
      }

      // More than three misses counts as a failed run: the streak is zeroed, and its old value is
      // kept in prevRunCount.
      if(currentPuzzle.MissCount > 3){
         prevRunCount = runCount;
         runCount=0;
      }
      else{
         runCount++;
         if(currentPuzzle.Score > topScore){
            topScore = currentPuzzle.Score;
         }
         // A bestTime of 0 means no clear has been recorded yet, so the first clear's time is
         // taken as is.
         if(bestTime > 0){
            if(currentPuzzle.PlayTime < bestTime) {
               bestTime = currentPuzzle.PlayTime;
            }
         }
         else {
            bestTime = currentPuzzle.PlayTime;
         }
      }

      if(runCount > bestRunCount) {
         bestRunCount = runCount;

            // A best streak of two unlocks the next tier: EASY opens NORMAL, NORMAL opens HARD,
            // HARD opens EXPERT, and each Unlock saves under that tier's own key.
            switch(difficulty) {
               case SudokuBoard.DIFFICULTY.EASY:
                  if(bestRunCount >= 2) {
                     new Record(SudokuBoard.DIFFICULTY.NORMAL).Unlock();
                  }
                  break;
               case SudokuBoard.DIFFICULTY.NORMAL:
                  if(bestRunCount >= 2) {
                     new Record(SudokuBoard.DIFFICULTY.HARD).Unlock();
                  }
                  break;
               case SudokuBoard.DIFFICULTY.HARD:
                  if(bestRunCount >= 2) {
                     new Record(SudokuBoard.DIFFICULTY.EXPERT).Unlock();
                  }
                  break;
            }
      }

      Save();

   }

   //로컬에 저장
   void Save() {
      string serialize = string.Format("{0}|{1}|{2}|{3}|{4}", unlocked, topScore, bestRunCount, runCount, bestTime);
      PlayerPrefs.SetString(difficulty.ToString(), serialize);
      PlayerPrefs.Save();
   }
}

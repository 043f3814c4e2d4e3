/*
 * The background of one board cell: it shows a selection marker and a note panel whose children
 * "1" to "9" display the digits kept in _memo. The memo list is kept sorted. It converts to and
 * from the digit string that SudokuManager saves per cell, with "EMPTY" for no notes. Every change
 * ends in UpdateMemo so the panel matches the list.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

// 플레이어가 선택한 타일에 메모 한 목록을 유지한다
public class TileBG : MonoBehaviour {
   int _index;
   int _rowIndex;
   int _colIndex;
   GameObject selection, note;
   List<int> _memo = new List<int>();

   public TileBG(){}

   void Awake() {
      selection = transform.Find ("Selection").gameObject;
      note = transform.Find ("Note").gameObject;
   }

   #region properties
   public int Index {
      get { return _index; }
      set {
         _index = value;
         _rowIndex = (_index / Sudoku.RowLength);
         _colIndex = _index % Sudoku.RowLength;
      }
   }

   public int RowIndex {
      get { return _rowIndex; }
   }

   public int ColIndex {
      get { return _colIndex; }
   }
   #endregion

   public void Reset() {
      selection.SetActive (false);
   }

   public void SetNoteColor(bool isOn) {
      note.transform.Find("NoteSelection").gameObject.SetActive(isOn);
   }

   public void HighlightSelection() {
      selection.SetActive (true);
   }

   public void DeactiveSelection() {
      selection.SetActive (false);
   }

   public void AddMemo(int number) {
      // Duplicates are ignored, and sorting keeps the digits in ascending order for display and
      // for MemoToString.
      if (HasNote (number))
         return;

      _memo.Add (number);
      _memo.Sort ();

      UpdateMemo ();
   }

   public void RemoveMemo(int number) {

      _memo.Remove (number);
      _memo.Sort ();

      UpdateMemo ();
   }

   public void RemoveNote() {

      for (int i = 1; i <= 9; ++i) {
         _memo.Remove (i);
      }
      
      UpdateMemo ();
   }

   public bool HasNote(int number) {
      return _memo.Contains (number);
   }

   public void StringToMemo(string memo) {

      _memo.Clear ();

      if (string.IsNullOrEmpty(memo)) {
         note.SetActive (false);
         return;
      }
      memo = memo.Trim ();

      // "EMPTY" is the saved marker for a cell without notes.
      if (memo.CompareTo ("EMPTY") == 0) {
         note.SetActive (false);
         return;
      }

      // Each character becomes one digit, so "358" loads 3, 5 and 8 in that order.
      for (int i = 0; i < memo.Length; ++i) {
         _memo.Add (int.Parse(Regex.Replace(memo[i].ToString(), "[^0-9]", string.Empty)));
      }

      UpdateMemo ();
   }

   public string MemoToString() {
      if (_memo.Count == 0) {
         return "EMPTY";
      }

      System.Text.StringBuilder builder = new System.Text.StringBuilder();
      // Digits are written without separators; for example, [2, 6, 9] gives "269".
      for (int i = 0; i < _memo.Count; ++i) {
         builder.Append(_memo[i]);
      }

      return builder.ToString();
   }

   void UpdateMemo() {
   
      if (_memo.Count > 0) {
         note.SetActive (true);
      }
      else {
         note.SetActive (false);
      }

      // All nine digits are hidden first, then only those in the list are shown.
      for (int n = 1; n <= 9; ++n) {
         note.transform.Find(n.ToString()).gameObject.SetActive(false);
      }

      for (int i = 0; i < _memo.Count; ++i) {
         string n = _memo[i].ToString();
         note.transform.Find(n).gameObject.SetActive(true);
      }
   }
}

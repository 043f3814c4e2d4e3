/*
 * A digit tile on the board. Awake caches its highlight children, sprite and original scale, and
 * Reset repaints the tile for a number and restores its transform so Recycler can reuse it. The
 * other methods change only its look or forward a click to the play scene.
 */
using System;
using UnityEngine;
using PriveLio;

public class Tile : MonoBehaviour {
   GameObject effectLine, effectGroup;
   tk2dSprite sprite;

   int _number;
   int _index;
   int _rowIndex;
   int _colIndex;

   [HideInInspector]
   public Vector3 _orgScale;

   public Tile(){}

   void Awake() {
      effectLine = transform.Find("EffectLine").gameObject;
      effectGroup = transform.Find("EffectGroup").gameObject;

      sprite = GetComponent<tk2dSprite>();
      _orgScale = transform.localScale;
   }

   #region properties
   public int Number {
      get { return _number; }
   }

   public int Index {
      get { return _index; }
      set {
         _index = value;
         // Row and column come from the flat index; for example, with a RowLength of 9, index 23
         // gives row 2, column 5.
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

   public void Reset(int number) {
      _number = number;
      transform.localPosition = Vector3.back;
      transform.localScale = _orgScale;
      transform.rotation = Quaternion.identity;

      // Sprite names are "tile_" plus the number, so each number needs a matching sprite.
      sprite.spriteName = "tile_" + _number;
   }

   public void HighlightLine() {
      // Line and group highlights are exclusive, so each one clears both first.
      DeactiveHighlight();
      effectLine.SetActive(true);
   }

   public void HighlightGroup() {
      DeactiveHighlight();
      effectGroup.SetActive(true);
   }

   public void DeactiveHighlight() {
      effectGroup.SetActive(false);
      effectLine.SetActive(false);
   }

   public void OnClickTile() {
      tk2dUIItem tkItem = this.gameObject.GetComponent<tk2dUIItem>();
      Scene.SendMessage<PuzzlePlaySceneHandler>("DragProcess", tkItem);
   }

   public void TurnCircle() {
      AnimationSequence().Play();
   }

   public Holoville.HOTween.Sequence AnimationSequence() {
      Holoville.HOTween.Sequence seq = new Holoville.HOTween.Sequence();
      // Grows the tile 10% over 0.2 s, plays Round, then shrinks it back to the saved scale.
      seq.Append(Holoville.HOTween.HOTween.To(transform, 0.2f, "localScale", _orgScale * 1.1f));
      seq.AppendInterval(0.1f);
      seq.Append(gameObject.Round(1, 0.6f, true));
      seq.AppendInterval(0.1f);
      seq.Append(Holoville.HOTween.HOTween.To(transform, 0.2f, "localScale", _orgScale));
      return seq;
   }

   public void ActiveLater() {
      gameObject.SetActive(true);
      // The tile becomes active at once but stays invisible; SetActive, invoked by name after 0.5
      // s, turns the renderer back on.
      gameObject.GetComponent<MeshRenderer>().enabled = false;
      Invoke("SetActive", 0.5f);
   }

   public void SetActive() {
      gameObject.GetComponent<MeshRenderer>().enabled = true;
   }
}

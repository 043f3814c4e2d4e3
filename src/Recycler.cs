/*
 * Pools tile GameObjects. GetTile reuses the first inactive pooled tile or instantiates tileMold
 * under tileSet, then resets it to a number and activates it. TrashAll deactivates every pooled
 * tile so later GetTile calls reuse them. Init must run first, as it creates the pool list.
 */
using System.Collections.Generic;
using UnityEngine;

public class Recycler : SingletonMonoBehaviour<Recycler> {

   public GameObject tileMold;
   public GameObject tileSet;
    
   List<GameObject> recycleItems;

   public override void Init() {
      recycleItems = new List<GameObject>();
   }

   void Start() {
   }

   public GameObject GetTile(int number) {
      GameObject item = GetRecycleItem();
      
      if (item == null) {
         item = Instantiate(tileMold) as GameObject;
         item.transform.parent = tileSet.transform;
         item.SetActive(true);
         recycleItems.Add(item);
      }

      Tile tile = item.GetComponent<Tile>();
      tile.Reset(number);

      item.SetActive(true);

      return item;
   }

   GameObject GetRecycleItem() {
      GameObject item = null;

      foreach (GameObject target in recycleItems) {
         if (!target.activeSelf) {
            item = target;
            break;
         }
      }

      return item;
   }

   public void TrashAll() {
      foreach (GameObject item in recycleItems) {
         Tile tile = item.GetComponent<Tile>();
         // Highlights are cleared so that reused tiles start unmarked.
         tile.DeactiveHighlight();

         item.SetActive(false);
      }
   }
}

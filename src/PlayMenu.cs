/*
 * Shows a Lock child and disables the tk2dButton while this difficulty's record is locked.
 */
using UnityEngine;

public class PlayMenu : MonoBehaviour
{
 	public QQWing.SudokuBoard.DIFFICULTY difficulty;
 	
 	public void UpdateMenu ()
 	{
 		var record = new Record(difficulty);
 		transform.Find("Lock").gameObject.SetActive(!record.Unlocked);
 		GetComponent<tk2dButton>().enabled = record.Unlocked;
 	}
 	
}

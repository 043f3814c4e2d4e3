/*
 * Shows the best score, best run and best time for one difficulty in three child TextMesh labels.
 * Awake caches the labels and the score label's starting colour. UpdateRecord then loads a Record
 * for difficulty and fills the labels, writing NONE when no difficulty is set.
 */
using UnityEngine;
using System;

public class RecordInfo : MonoBehaviour
{
	private TextMesh topScore;
	private TextMesh bestRun;
	private TextMesh bestTime;
	private Color topScoreColor;

    public QQWing.SudokuBoard.DIFFICULTY difficulty = QQWing.SudokuBoard.DIFFICULTY.UNKNOWN;

    void Awake()
    {
		topScore = transform.Find("BestScore/Value").GetComponent<TextMesh>();
		bestRun  = transform.Find("BestRun/Value").GetComponent<TextMesh>();
		bestTime = transform.Find("BestTime/Value").GetComponent<TextMesh>();
		topScoreColor = topScore.color;
    }

    public void UpdateRecord() 
    {
        if (difficulty == QQWing.SudokuBoard.DIFFICULTY.UNKNOWN)
        {
            topScore.text = "NONE";
            bestRun.text  = "NONE";
            bestTime.text = "NONE";
        }
        else
        {
            Record record = new Record(difficulty);

            // A BestTime of 0 counts as no record: the score shows NONE in red and the other two
            // labels are blanked.
            if (record.BestTime.ToString().Equals("0"))
            {
                topScore.text = "NONE";
                topScore.color = Color.red;
                bestRun.text  = string.Empty;
                bestTime.text = string.Empty;
            }
            else
            {
                // Restores the colour cached in Awake, undoing the red left by an earlier NONE.
                topScore.color = topScoreColor;
                topScore.text = record.TopScore.ToString("#,##0");
                bestRun.text  = record.BestRunCount.ToString();
                
                // For example, 3725 seconds gives 01:02:05; whole days are dropped, since only
                // Hours is shown.
                TimeSpan ts = TimeSpan.FromSeconds(record.BestTime);
                string result = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
                bestTime.text = result;
            }
        }
    }
}

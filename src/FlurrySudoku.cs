/*
 * Sends analytics events to Flurry. SendPlayTime sorts a play time into a fixed bucket of seconds
 * and passes it to SendLog. SendLog turns alternating key and value strings into a parameter
 * dictionary for FlurryHelper.logEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PriveLio.Diagnostics;


public static class FlurrySudoku 
{
	static DateTime captureStartTime;
	static TimeSpan capturedTime;


	// 각 시간 통계 단위 (초)
	static readonly int[] timeSteps = { 0, 20, 40, 60, 120, 180, 300, 420, 600, 1200, 1800 };

	public static void SendPlayTime(QQWing.SudokuBoard.DIFFICULTY difficulty, float playTime)
	{
		if (Mathf.Approximately(playTime, 0))
		{
			Debug.LogWarning("PlayTime is zero.");
			return;
		}

		string timeKey = null;

		// Buckets are open at the bottom and closed at the top: 150 gives 120~180sec, and exactly
		// 120 gives 60~120sec. Anything past 1800, or a negative time, falls through to the last
		// entry as 1800~sec.
		for (int stepIndex = 0; stepIndex < timeSteps.Length; stepIndex++ )
		{
			if (stepIndex >= timeSteps.Length - 1)
			{
				timeKey = string.Format("{0}~sec", timeSteps[stepIndex]);
				break;
			}

			if (timeSteps[stepIndex] < playTime && playTime <= timeSteps[stepIndex + 1])
			{
				timeKey = string.Format("{0}~{1}sec", timeSteps[stepIndex], timeSteps[stepIndex + 1]);
				break;
			}
		}

		string eventName = string.Format("Play_{0}_AvgTime", difficulty.ToString());

		SendLog(eventName, "PlayTimeAvg", timeKey);
	}

	public static void SendLog(string eventName, params string[] data)
	{
		Debugger.Assert(!string.IsNullOrEmpty(eventName));

		// Zero pairs is allowed and sends an empty parameter set; an odd number of strings drops
		// the event.
		if (data.Length != 0 && data.Length % 2 != 0)
		{
			Debug.LogError("Flurry Log data must have pair values");
			return;
		}

		Dictionary<string, string> parameters = new Dictionary<string, string>();

		for (int i = 0; i < data.Length; i += 2)
		{
			// Add throws on a repeated key, so each key may appear only once.
			parameters.Add(data[i], data[i + 1]);
		}

		FlurryHelper.logEvent(eventName, parameters, false);
	}
}

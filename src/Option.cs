/*
 * Keeps persistent settings and one-time flags as static properties backed by PlayerPrefs.
 * Booleans are stored as 1 or 0, and each setter calls PlayerPrefs.Save at once, so every change
 * is written immediately. IsFirstNormal, IsFirstHard and IsFirstExpert start out true.
 * IntroSceneHandler clears each one the first time that level is played, which stops its menu
 * glow.
 */
using UnityEngine;

public static class Option
{
	// long press tile action option
	public static bool AutoSelectBlock {
		get {
			// Any stored value other than 1 reads as false. An absent key falls back to the
			// default 1, so this option is on until it is turned off.
			return PlayerPrefs.GetInt ("autoSelectBlock", 1) == 1 ? true : false;
		}
		set {
			PlayerPrefs.SetInt ("autoSelectBlock", value ? 1 : 0);
      		PlayerPrefs.Save ();
		}
	}
	
	// remove candidate action option
	public static bool AutoRemoveNotes {
		get {
			return PlayerPrefs.GetInt (
				"autoRemoveNotes", 1) == 1 ? true : false;
		}
		set {
			PlayerPrefs.SetInt ("autoRemoveNotes", value ? 1 : 0);
      		PlayerPrefs.Save ();
		}
	}
	 
	// highlight note action option
	public static bool HighlightNotes {
		get {
			return PlayerPrefs.GetInt ("highlightNotes", 1) == 1 ? true : false;
		}
		set {
			PlayerPrefs.SetInt ("highlightNotes", value ? 1 : 0);
      		PlayerPrefs.Save ();
		}
	}
	
	// push notification setting
	public static bool Notification {
		get {
			return PlayerPrefs.GetInt ("notification", 1) == 1 ? true : false;
		}
		set {
			PlayerPrefs.SetInt ("notification", value ? 1 : 0);
      		PlayerPrefs.Save ();
		}
	}
	
	// is write review
	public static bool IsWriteReview {
		get {
			// Unlike the other flags, this one defaults to 0, so it reads false until it is set.
			return PlayerPrefs.GetInt ("isWriteReview", 0) == 1 ? true : false;
		}
		set { 
			PlayerPrefs.SetInt ("isWriteReview", value ? 1 : 0);
      		PlayerPrefs.Save ();
		}
	}
	
	// rate popup
	public static string ShowRatePopupDate {
		get {
			// An absent key returns "none" rather than an empty string.
			return PlayerPrefs.GetString ("showRatePopupDate", "none");
		}
		set { 
			PlayerPrefs.SetString ("showRatePopupDate", value);
      		PlayerPrefs.Save (); 
		}
	}
	
	public static string RateVersion {
		get {
			return PlayerPrefs.GetString ("rateVersion", "none");
		}
		set {  
			PlayerPrefs.SetString ("rateVersion", value);
      		PlayerPrefs.Save (); 
		}
	}
	
	// Tutorial
	public static bool IsFirstNormal {
		get {
			return PlayerPrefs.GetInt ("isFirstNormal", 1) == 1 ? true : false;	
		}
		set {
			PlayerPrefs.SetInt ("isFirstNormal", value ? 1 : 0);
			PlayerPrefs.Save ();
		}
	}
	
	public static bool IsFirstHard {
		get {
			return PlayerPrefs.GetInt ("isFirstHard", 1) == 1 ? true : false;	
		}
		set {
			PlayerPrefs.SetInt ("isFirstHard", value ? 1 : 0);
			PlayerPrefs.Save ();
		}
	}
	
	public static bool IsFirstExpert {
		get {
			return PlayerPrefs.GetInt ("isFirstExpert", 1) == 1 ? true : false;	
		}
		set {
			PlayerPrefs.SetInt ("isFirstExpert", value ? 1 : 0);
			PlayerPrefs.Save ();
		}
	}
} 

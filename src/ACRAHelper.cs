/*
 * Keeps a per-device identifier in PlayerPrefs, hands it to an Android plugin class at start-up,
 * and sends an error report through that plugin on each pause, but only until a finish date set
 * three days after the first launch.
 */
using UnityEngine;
using System;
using System.Globalization;
using PriveLio;

public class ACRAHelper : MonoBehaviour
{
	bool enableSendCRMLog;
	static string UUID;
	static string appID;
	DateTime crmDay;

	void Awake ()
	{
		if (PlayerPrefs.HasKey ("ACRAGUID")) {
			UUID = PlayerPrefs.GetString ("ACRAGUID");
		} else {
			UUID = EncodeWithKey (SystemInfo.deviceUniqueIdentifier, "privelio");
			PlayerPrefs.SetString ("ACRAGUID", UUID);
			PlayerPrefs.Save ();
		}

		using (AndroidJavaClass pluginClass = new AndroidJavaClass ("com.privelio.unityarca.acraext")) {
			pluginClass.CallStatic ("setGUID", UUID);
		}


		appID = NativeInterface.GetBundleIdentifier ();

		if (PlayerPrefs.HasKey ("CRMFinishDate")) {
			crmDay = DateTime.Parse (PlayerPrefs.GetString ("CRMFinishDate"), CultureInfo.InvariantCulture);
			var now = DateTime.Now;
			
			// Once the current time passes the stored date, reports stop on every later launch,
			// because nothing here moves the date later.
			if (DateTime.Compare (now, crmDay) > 0) {
				enableSendCRMLog = false;
			} else {
				enableSendCRMLog = true;
			}
		} else {
			enableSendCRMLog = true;
			// The date is written and read back in the invariant culture, so a change of the
			// device's language or region between launches reads it the same.
			crmDay = DateTime.Now.AddDays (3);
			PlayerPrefs.SetString ("CRMFinishDate", crmDay.ToString (CultureInfo.InvariantCulture));
		}
	

	}

	void Update ()
	{
	}
	
	void Start ()
	{
		
	}

	string EncodeWithKey(string text, string key)
	{
		Byte[] bytesToConvert = new Byte[text.Length];
		

		for (int i = 0; i < text.Length; i++) {
			// Each character is XORed with the key character at the same position modulo the key
			// length, so index 9 uses key[9 % 8], the second key character; the cast keeps only
			// the low byte.
			bytesToConvert [i] = (Byte)(text [i] ^ key [i % key.Length]);
		}
		
		return Convert.ToBase64String (bytesToConvert, 0, bytesToConvert.Length);
	}



	void OnApplicationPause (bool pause)
	{
		if (pause && enableSendCRMLog) {
			using (AndroidJavaClass pluginClass = new AndroidJavaClass ("com.privelio.unityarca.acraext")) {
				pluginClass.CallStatic ("errorReport", UUID);
				
			}
		}
	}
}

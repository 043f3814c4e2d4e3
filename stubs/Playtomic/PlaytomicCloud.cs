// Stand-in for Playtomic cloud storage (a local key store kept in PlayerPrefs, so it survives a restart)
using UnityEngine;

public static class PlaytomicCloud
{
    const string Prefix = "PlaytomicCloud.";

    public static bool IsLoaded
    {
        get { return true; }
    }

    public static int IntForKey(string key)
    {
        return PlayerPrefs.GetInt(Prefix + key);
    }

    // Values are stored as JSON arrays, the only kind the wallet keeps.
    public static object ObjectForKey(string key)
    {
        return PlayerPrefs.GetString(Prefix + key).arrayListFromJson();
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(Prefix + key, value);
    }

    public static void SetObject(string key, object value)
    {
        PlayerPrefs.SetString(Prefix + key, MiniJSON.jsonEncode(value));
    }
}

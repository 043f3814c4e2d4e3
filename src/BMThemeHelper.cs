using UnityEngine;

/// <summary>
/// The board theme: "00" is the old look, anything else the new one. Kept in PlayerPrefs
/// "themeName" so the choice survives a restart.
/// </summary>
public static class BMThemeHelper
{
    public static string ThemeName
    {
        get { return PlayerPrefs.GetString("themeName", "01"); }
        set { PlayerPrefs.SetString("themeName", value); }
    }
}

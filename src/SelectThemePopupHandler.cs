/*
 * Lets the player choose between theme "00" and "01". On open it shows the selectThemeOld or
 * selectThemeNew object that matches BMThemeHelper.ThemeName. A choice stores the name in
 * PlayerPrefs under themeName, updates BMThemeHelper, asks the current scene to ChangeTheme and
 * closes.
 */
using UnityEngine;

public class SelectThemePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    [SerializeField]
    Camera cam;
	[SerializeField]
	GameObject curtain;

    public GameObject selectThemeOld;
    public GameObject selectThemeNew;

    public void DoDataExchange() {}

//////////////////////////////////////////////////////////////////////////
// IPopup implements...
    public void OnEnterPopup(object param) 
    {
        // Any name other than "00" selects the new marker.
        if (BMThemeHelper.ThemeName == "00")
        {
            selectThemeOld.SetActive(true);
            selectThemeNew.SetActive(false);
        }
        else
        {
            selectThemeOld.SetActive(false);
            selectThemeNew.SetActive(true);
        }


        Sound.Play("14-popup");
    }

    public void OnLeavePopup() 
    {
        Sound.Play("14-popup");
    }

	void OnClickClose()
	{
        Sound.Play("01-menu");
		Scene.ClosePopup();
	}

    void OnClickChangeThemeOld(tk2dUIItem item)
    {
        Sound.Play("01-menu");
        PlayerPrefs.SetString("themeName", "00");
        // Save writes the preference to disk right away instead of waiting for the application to
        // quit.
        PlayerPrefs.Save();
        BMThemeHelper.ThemeName = "00";
        selectThemeOld.SetActive(true);
        selectThemeNew.SetActive(false);

        // DontRequireReceiver lets a scene without a ChangeTheme method ignore the message; it is
        // sent while the popup is still open.
        Scene.CurrentScene().SendMessage("ChangeTheme", null, SendMessageOptions.DontRequireReceiver);

        Scene.ClosePopup();
    }

    void OnClickChangeThemeNew(tk2dUIItem item)
    {
        Sound.Play("01-menu");
        PlayerPrefs.SetString("themeName", "01");
        PlayerPrefs.Save();
        BMThemeHelper.ThemeName = "01";
        selectThemeOld.SetActive(false);
        selectThemeNew.SetActive(true);

        Scene.CurrentScene().SendMessage("ChangeTheme", null, SendMessageOptions.DontRequireReceiver);

        Scene.ClosePopup();
    }

    void OnEscape() 
    {
        Sound.Play("01-menu");
        Scene.ClosePopup(); 
    }
	
}

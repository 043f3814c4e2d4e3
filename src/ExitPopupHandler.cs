/*
 * Quit confirmation popup: opening and closing play the popup sound, while Escape and No close it
 * with the menu sound, and Yes closes it and then calls Application.Quit.
 */
using UnityEngine;

public class ExitPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    public void DoDataExchange() {}

//////////////////////////////////////////////////////////////////////////
// IPopup implements...
    public void OnEnterPopup(object param) 
    {
        Sound.Play("14-popup");
    }

    public void OnLeavePopup() 
    {
        Sound.Play("14-popup");
    }

    void OnEscape() 
    {
        Sound.Play("01-menu");
        Scene.ClosePopup(); 
    }

//////////////////////////////////////////////////////////////////////////
// Callbacks

	void OnClick_Yes() 
    {
        Sound.Play("01-menu");
		Scene.ClosePopup();
        // Quit runs after ClosePopup, so the popup is dismissed first; inside the Unity editor
        // Application.Quit does nothing.
        Application.Quit();
	}

	void OnClick_No() 
    {
        Sound.Play("01-menu");
		Scene.ClosePopup();
	}


}

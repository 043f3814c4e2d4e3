/*
 * Popup asking whether to resume: Yes closes it with ClosePopup(true), while No and Escape close
 * it with false, each after the menu sound. Opening and closing play the popup sound.
 */
using UnityEngine;

public class ResumePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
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
        // The bool given to ClosePopup is what tells resume apart from decline.
        Scene.ClosePopup(false); 
    }

//////////////////////////////////////////////////////////////////////////
// Callbacks

	void OnClick_Yes() 
    {
        Sound.Play("01-menu");
		Scene.ClosePopup(true);
	}

	void OnClick_No() 
    {
        Sound.Play("01-menu");
		Scene.ClosePopup(false);
	}


}

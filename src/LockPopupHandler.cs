/*
 * Popup shown for a locked difficulty: on open it writes the unlock rule into displayMsg, using
 * the difficulty name passed as param, and OK or Escape close it with the menu sound.
 */
using UnityEngine;

public class LockPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;

    public TextMesh displayMsg;

    public void DoDataExchange() {}

//////////////////////////////////////////////////////////////////////////
// IPopup implements...
    public void OnEnterPopup(object param) 
    {
        Sound.Play("14-popup");
        // A null param throws here; a param whose ToString is "HARD" makes the message end "in the
        // HARD mode.".
        string difficulty = param.ToString();
        displayMsg.text = "If you succeed 2 times,\nunder 3 mistakes in\neach game, you can play\nin the " + difficulty + " mode.";
    }

    public void OnLeavePopup() 
    {
        Sound.Play("14-popup");
    }

	void OnClick_Ok()
	{
        Sound.Play("01-menu");
		Scene.ClosePopup();
	}

    void OnEscape() 
    {
        Sound.Play("01-menu");
        Scene.ClosePopup(); 
    }
}

using UnityEngine;

/// <summary>
/// Shows and flips the options and the input mode. The param names the scene it was opened from;
/// from "PuzzlePlayScene" the changes go through the game's handler and a theme button shows.
/// </summary>
public class SettingPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    public TextMesh autoSelectBlock;
    public TextMesh autoRemoveNotes;
    public TextMesh highlightNotes;
    public TextMesh notification;
    public TextMesh inputMode;
    public GameObject themeBTN;

    bool inGame;

    public void DoDataExchange() {}

//////////////////////////////////////////////////////////////////////////
// IPopup implements...
    public void OnEnterPopup(object param)
    {
        Sound.Play("14-popup");
        inGame = "PuzzlePlayScene".Equals(param);
        themeBTN.SetActive(inGame);
        UpdateUI();
    }

    public void OnLeavePopup()
    {
        Sound.Play("14-popup");
    }

    void OnEscape()
    {
        OnClickClose();
    }

    void UpdateUI()
    {
        autoSelectBlock.text = OnOff(Option.AutoSelectBlock);
        autoRemoveNotes.text = OnOff(Option.AutoRemoveNotes);
        highlightNotes.text = OnOff(Option.HighlightNotes);
        notification.text = OnOff(Option.Notification);
        inputMode.text = PlayerPrefs.GetString("InputMode", "Normal").ToUpper();
    }

    void Changed()
    {
        Sound.Play("01-menu");
        UpdateUI();
    }

    static string OnOff(bool on)
    {
        return on ? "ON" : "OFF";
    }

//////////////////////////////////////////////////////////////////////////
// Callbacks

    void OnClickAutoSelectBlock()
    {
        Option.AutoSelectBlock = !Option.AutoSelectBlock;
        Changed();
    }

    void OnClickAutoRemoveNotes()
    {
        Option.AutoRemoveNotes = !Option.AutoRemoveNotes;
        Changed();
    }

    void OnClickHighlightNotes()
    {
        Option.HighlightNotes = !Option.HighlightNotes;
        if (inGame)
            Scene.SendMessage<PuzzlePlaySceneHandler>("RefreshHighlightNotes");
        Changed();
    }

    void OnClickNotification()
    {
        Option.Notification = !Option.Notification;
        Changed();
    }

    /// <summary>
    /// In a game the handler switches the mode itself, so the board drops its Reverse-mode choice.
    /// </summary>
    void OnClickInputMode()
    {
        if (inGame)
            Scene.SendMessage<PuzzlePlaySceneHandler>("ChangeInputMode");
        else
            PlayerPrefs.SetString("InputMode", PlayerPrefs.GetString("InputMode", "Normal") == "Normal" ? "Reverse" : "Normal");
        PlayerPrefs.Save();
        Changed();
    }

    void OnClickTheme()
    {
        Sound.Play("01-menu");
        Scene.ShowPopup("SelectTheme");
    }

    void OnClickClose()
    {
        Sound.Play("01-menu");
        Scene.ClosePopup();
    }
}

using UnityEngine;

/// <summary>
/// Shows the records of the five difficulties, each read afresh when the popup opens.
/// </summary>
public class StatsPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    public RecordInfo flash;
    public RecordInfo easy;
    public RecordInfo normal;
    public RecordInfo hard;
    public RecordInfo expert;

    public void DoDataExchange() {}

//////////////////////////////////////////////////////////////////////////
// IPopup implements...
    public void OnEnterPopup(object param)
    {
        Sound.Play("14-popup");
        flash.UpdateRecord();
        easy.UpdateRecord();
        normal.UpdateRecord();
        hard.UpdateRecord();
        expert.UpdateRecord();
    }

    public void OnLeavePopup()
    {
        Sound.Play("14-popup");
    }

    void OnEscape()
    {
        OnClickClose();
    }

//////////////////////////////////////////////////////////////////////////
// Callbacks

    void OnClickClose()
    {
        Sound.Play("01-menu");
        Scene.ClosePopup();
    }
}

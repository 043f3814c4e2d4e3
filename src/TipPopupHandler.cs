using UnityEngine;

/// <summary>
/// Pages through the tips of its ToolTipsControl. Opened at the start of a game (TIP_CASE.ON_START)
/// it starts at the first page; opened with no param, from a Reverse-mode tap, at the last page,
/// which tells of that mode. Closing goes through Scene.ClosePopup, so the caller's callback runs.
/// </summary>
public class TipPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    public ToolTipsControl tips;
    public GameObject nextBTN;
    public GameObject prevBTN;

    int page;

    public void DoDataExchange() {}

//////////////////////////////////////////////////////////////////////////
// IPopup implements...
    public void OnEnterPopup(object param)
    {
        Sound.Play("14-popup");

        // The popup is reused, so whatever page was left open is hidden first.
        int count = 0;
        for (; tips.Page(count) != null; count++)
        {
            tips.Page(count).gameObject.SetActive(false);
        }
        page = param == null ? count - 1 : 0;
        tips.ShowToolTip(page);
        UpdateButtons();
    }

    public void OnLeavePopup()
    {
        Sound.Play("14-popup");
    }

    void OnEscape()
    {
        OnClickClose();
    }

    /// <summary>
    /// ToolTipsControl.ToggleNext has no bound check, so a turn is offered only where a page is.
    /// </summary>
    void Turn(bool forward)
    {
        if (tips.Page(forward ? page + 1 : page - 1) == null)
            return;

        Sound.Play("01-menu");
        tips.ToggleNext(forward);
        page += forward ? 1 : -1;
        UpdateButtons();
    }

    void UpdateButtons()
    {
        nextBTN.SetActive(tips.Page(page + 1) != null);
        prevBTN.SetActive(page > 0);
    }

//////////////////////////////////////////////////////////////////////////
// Callbacks

    void OnClickNext()
    {
        Turn(true);
    }

    void OnClickPrev()
    {
        Turn(false);
    }

    void OnClickClose()
    {
        Sound.Play("01-menu");
        Scene.ClosePopup();
    }
}
